/*
 * Base for panel windows that animate their contents with position tweens. On an orientation
 * change it hides the panel, waits for the splash duration, replays the tweens and shows the panel
 * again. AnimateForExit turns orientation checks off, plays the tweens backwards and closes after
 * 0.25 seconds, and Close turns the checks back on.
 */
using System;
using System.Collections;

using UnityEngine;

public class PanelWindowController : OrientableWindowController
{
	private const float ANIMATION_DURATION = 0.25f;
	[SerializeField]
	protected TweenPosition[] animatorsList;
	[SerializeField]
	protected UIPanel changebaleObjectsPanel;

	protected override void OnOrientationChanged()
	{
		base.OnOrientationChanged();
		StartCoroutine(AnimateForChangeOrientationCoroutine());
	}

	public override void Close(bool forced = false, bool needHide = true)
	{
		OrientationController.SetNeedToCheckOrientation(true);
		base.Close(forced, needHide);
	}

	protected IEnumerator AnimateForChangeOrientationCoroutine()
	{
		changebaleObjectsPanel.alpha = 0f;
		yield return new WaitForSeconds(GlobalSceneManager.splashDuration);
		Array.ForEach(animatorsList, f => f.Restart());
		changebaleObjectsPanel.alpha = 1f;
	}

	public void AnimateForExit()
	{
		OrientationController.SetNeedToCheckOrientation(false);
		Array.ForEach(animatorsList, f => f.PlayReverse());
		StartCoroutine(ExitCoroutine());
	}

	private IEnumerator ExitCoroutine()
	{
		yield return new WaitForSeconds(0.25f);
		WindowsManager.instance.HideLoading();
		Close();
	}
}
