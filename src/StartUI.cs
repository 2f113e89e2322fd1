/*
 * Drives the start screen on top of BaseUI. Awake shows either the loading panel or the start
 * panel, depending on GlobalSceneManager.isLoad. It also wires the play, social and settings
 * buttons and fills the button labels from the stored isSynchronized setting. Start swaps the
 * level music for the looping map theme, hides the splash and applies the current orientation,
 * which reaches the landscape and portrait overrides that change how the background keeps its
 * aspect. ShowStartUI is the public step after loading. It quits during technical works, opens the
 * map at once for a synchronized user, and otherwise plays the progress tween in reverse before
 * revealing the start panel.
 */
using System;
using System.Collections;
using UnityEngine;

public class StartUI : BaseUI
{
	[SerializeField]
	protected UITexture orientableBackground;
	[SerializeField]
	private UITexture title;
	[SerializeField]
	private GameObject loadUI;
	[SerializeField]
	private GameObject startUI;
	[SerializeField]
	private TweenPosition progressTween;
	[SerializeField]
	private UILabel progressLabel;
	[SerializeField]
	private GameObject playBtn;
	[SerializeField]
	private UILabel playBtnLabel;
	[SerializeField]
	private GameObject socialBtn;
	[SerializeField]
	private UILabel socialBtnLabel;
	[SerializeField]
	private GameObject settingsBtn;
	[SerializeField]
	private GameObject vkBonusPanel;
	[SerializeField]
	private UIAnchor centerAnchor;
	[SerializeField]
	private UIAnchor rightAnchor;
	[SerializeField]
	private UITexture icon;
	/// <summary>
	/// Lets ShowSplashCoroutine skip showing the splash on its first run and show it on every later
	/// run.
	/// </summary>
	private bool isAlreadyOpened;

	protected override void Awake()
	{
		base.Awake();
		// Exactly one of the two panels is active after these two lines, because both read the
		// same flag.
		loadUI.SetActive(GlobalSceneManager.instance.isLoad);
		startUI.SetActive(!GlobalSceneManager.instance.isLoad);
		UIEventListener.Get(playBtn).onClick += OnPlayClick;
		UIEventListener.Get(socialBtn).onClick += OnSocialClick;
		UIEventListener.Get(settingsBtn).onClick += OnSettingsClick;
		// The setting is stored as text. Only the exact string "true" counts as synchronized, so a
		// missing or different value takes the else branch.
		if (SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) == "true")
		{
			socialBtnLabel.text = LocaleManager.instance.GetItem("quit-from-social-network");
			vkBonusPanel.SetActive(false);
			playBtnLabel.text = LocaleManager.instance.GetItem("social-play-continue");
		}
		else
		{
			socialBtnLabel.text = LocaleManager.instance.GetItem("login-to-vk");
			vkBonusPanel.SetActive(true);
			playBtnLabel.text = LocaleManager.instance.GetItem("login-to-social-network-later");
		}
		SetLanguage();
	}

	protected virtual void OnDestroy()
	{
		base.OnDestroy();
		// Orientation checking is switched off when the screen is destroyed.
		OrientationController.SetNeedToCheckOrientation(false);
	}

	private void SetLanguage()
	{
		// Only the language code "ru" gets the Russian logo and loading text. Every other language
		// gets the English ones.
		if (Main.GetApplicationSystemLanguage() == "ru")
		{
			title.mainTexture = Resources.Load<Texture>("Textures/logo_rus");
			progressLabel.text = "Подождите, идет загрузка";
		}
		else
		{
			title.mainTexture = Resources.Load<Texture>("Textures/logo_eng");
			progressLabel.text = "Loading";
		}
	}

	protected override void Start()
	{
		base.Start();
		// The map theme is started only if no "map" music is registered, so coming back to this
		// screen does not start a second loop.
		AudioManager.instance.RemoveMusic("level");
		if (!AudioManager.instance.HasMusic("map"))
		{
			GameObject music = AudioManager.instance.PlayLooped("map_theme_1_1", true, AudioManager.instance.gameObject);
			AudioManager.instance.AddMusic("map", music);
		}
		GlobalSceneManager.instance.HideSplash();
		// Applying the orientation here calls one of the overrides below, so the background aspect
		// is correct from the first frame.
		orientationController.UpdateOrientation();
	}

	protected override void OnChangeOrientationToLandscape(object sender, EventArgs e)
	{
		base.OnChangeOrientationToLandscape(sender, e);
		SetBackgroundForLandscape();
	}

	protected override void OnChangeOrientationToPortrait(object sender, EventArgs e)
	{
		base.OnChangeOrientationToPortrait(sender, e);
		SetBackgroundForPortrait();
	}

	private void SetBackgroundForLandscape()
	{
		// In landscape, the background's aspect follows its width. In portrait, it follows its
		// height.
		orientableBackground.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
	}

	private void SetBackgroundForPortrait()
	{
		orientableBackground.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
	}

	private IEnumerator ShowSplashCoroutine()
	{
		if (isAlreadyOpened)
		{
			GlobalSceneManager.instance.ShowSplash();
		}
		else
		{
			isAlreadyOpened = true;
		}
		// Waits GlobalSceneManager.splashDuration seconds, then hides the splash whether or not it
		// was shown on this run.
		yield return new WaitForSeconds(GlobalSceneManager.splashDuration);
		GlobalSceneManager.instance.HideSplash();
	}

	private void OnPlayClick(GameObject btn)
	{
		GlobalSceneManager.instance.ShowMap(0);
	}

	private void OnSocialClick(GameObject btn)
	{
		// The authorizer receives the social button and a callback that opens map 0. The third
		// argument is null.
		FacebookAuthorizer facebookAuthorizer = new FacebookAuthorizer(socialBtn, delegate
		{
			GlobalSceneManager.instance.ShowMap(0);
		}, null);
		facebookAuthorizer.Authorize();
	}

	private void OnSettingsClick(GameObject btn)
	{
		WindowsManager.instance.ShowSettings();
	}

	public void ShowStartUI()
	{
		// During technical works, the alert callback freezes time and quits whatever isOk is. The
		// return skips all later setup.
		if (Controls.instance.technicalWorks)
		{
			WindowsManager.instance.ShowAlert(LocaleManager.instance.GetItem("technical-works"), delegate(bool isOk)
			{
				Time.timeScale = 0f;
				Application.Quit();
			});
			return;
		}
		if (InternetHelper.Available())
		{
			ZoneLibItem currentZone = ZoneLibrary.instance.GetByLevel(UserData.instance.CurrentUnlockedLevel.id);
			for (ZoneLibItem prevZone = ZoneLibrary.instance.GetPrevZone(currentZone); prevZone != null; prevZone = ZoneLibrary.instance.GetPrevZone(prevZone))
			{
			}
		}
		// Lets the screen rotate freely again from this point.
		Screen.orientation = ScreenOrientation.AutoRotation;
		// The label setup from Awake is repeated, so the labels reflect the setting as it stands
		// now, which may differ from when Awake ran.
		if (SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) == "true")
		{
			socialBtnLabel.text = LocaleManager.instance.GetItem("quit-from-social-network");
			vkBonusPanel.SetActive(false);
			playBtnLabel.text = LocaleManager.instance.GetItem("social-play-continue");
		}
		else
		{
			socialBtnLabel.text = LocaleManager.instance.GetItem("login-to-vk");
			vkBonusPanel.SetActive(true);
			playBtnLabel.text = LocaleManager.instance.GetItem("login-to-social-network-later");
		}
		icon.gameObject.SetActive(false);
		// A synchronized user goes straight to the map, so the start panel is never revealed on
		// that path.
		if (SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) == "true")
		{
			GlobalSceneManager.instance.ShowMap(0);
		}
		else
		{
			progressTween.eventReceiver = base.gameObject;
			// Each call to ShowStartUI adds one more onFinished handler to the same tween.
			EventDelegate.Add(progressTween.onFinished, delegate
			{
				loadUI.SetActive(false);
				startUI.SetActive(true);
			});
			// Reverse playback runs the tween from its "to" value back to its "from" value. When
			// it finishes, the handler above hides the loading panel and shows the start panel.
			progressTween.PlayReverse();
		}
	}
}
