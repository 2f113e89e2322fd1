/*
 * Switches a window between its landscape and portrait roots by polling the screen orientation
 * every frame, and adjusts the background's aspect source to match. After the first switch, each
 * later change hides the window for a second and shows it again, unless another window is hiding
 * it.
 */
using UnityEngine;
using System.Collections;

public class OrientableWindowController : WindowController {
	
	[SerializeField]
	protected UITexture orientableBackground;

	[SerializeField]
	protected GameObject uiLandscape;
	[SerializeField]
	protected GameObject uiPortrait;
	
	protected ScreenOrientation orientationCurrent;
	private bool isAlreadyOpened;
	
	protected override void Start() {
		base.Start();
		// Any real orientation then differs, so the first update activates a layout; if the screen
		// itself reports Unknown, nothing is switched until it changes.
		orientationCurrent = ScreenOrientation.Unknown; //меняем значение, чтобы при старте окна все правильно инициализировалось
		UpdateOrientation();
	}

	private void Update() {
		UpdateOrientation();
	}
	
	protected virtual void OnOrientationChanged() {
		if(isAlreadyOpened && !isHideByAnotherWindow) {
			StartCoroutine(HideForOneSecondCoroutine());
		} else {
			isAlreadyOpened = true;
		}
	}

	protected virtual IEnumerator HideForOneSecondCoroutine() {
		Hide();
		yield return new WaitForSeconds(1f);
		Show();
	}
	
	private void UpdateOrientation() {
		ScreenOrientation currentOrientation = Screen.orientation;
		if(orientationCurrent == currentOrientation) return; //если ориентация не изменилась
		
		orientationCurrent = currentOrientation;
		switch(currentOrientation) {
			// Unknown and AutoRotation fall in with the landscape layout; other orientations use
			// portrait.
			case ScreenOrientation.Unknown:
			case ScreenOrientation.LandscapeLeft:
			case ScreenOrientation.LandscapeRight:
			case ScreenOrientation.AutoRotation:
				uiLandscape.SetActive(true);
				uiPortrait.SetActive(false);
				SetBackgroundForLandscape();
				break;
			default:
				uiLandscape.SetActive(false);
				uiPortrait.SetActive(true);
				SetBackgroundForPortrait();
				break;
		}
		OnOrientationChanged();
		Reposition();
	}
	
	private void SetBackgroundForLandscape() {
		if(orientableBackground != null) {
			orientableBackground.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
		}
	}
	
	private void SetBackgroundForPortrait() {
		if(orientableBackground != null) {
			orientableBackground.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
		}
	}
}
