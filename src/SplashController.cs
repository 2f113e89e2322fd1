/*
 * Persistent splash screen kept across scene loads and reached through the static instance; it
 * sets its localized label once and switches its background's aspect source between width and
 * height as its own OrientationController reports landscape or portrait.
 */
using System;
using UnityEngine;

public class SplashController : MonoBehaviour
{
	[SerializeField]
	private UILabel label;

	[SerializeField]
	private OrientationController orientationController;

	[SerializeField]
	protected UITexture orientableBackground;

	public static SplashController instance
	{
		get;
		private set;
	}

	private void Awake()
	{
		// A later Awake replaces this static reference.
		instance = this;
		DontDestroyOnLoad(gameObject);
		label.text = LocaleManager.instance.GetItem("splash-label");
		orientationController.ToLandscapeEvent += OnChangeOrientationToLandscape;
		orientationController.ToPortraitEvent += OnChangeOrientationToPortrait;
	}

	private void OnChangeOrientationToLandscape(object sender, EventArgs e)
	{
		SetBackgroundForLandscape();
	}

	private void OnChangeOrientationToPortrait(object sender, EventArgs e)
	{
		SetBackgroundForPortrait();
	}

	private void SetBackgroundForLandscape()
	{
		orientableBackground.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
	}

	private void SetBackgroundForPortrait()
	{
		orientableBackground.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
	}
}
