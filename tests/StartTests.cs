/*
 * Checks the offline start of the game: the screen dump and the load label after StartGame, the
 * player written to prefs.json, a save read back by a second start, and the language chosen from
 * the current culture.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The start (job 1) through the host's first scene, offline.</summary>
public class StartTests : GameTest
{
	[Fact]
	public void FreshStartShowsTheStartMenuAndSavesThePlayer()
	{
		string screen = StartGame().Execute("screen");

		StartScene scene = UnityEngine.Object.FindObjectOfType<StartScene>();
		Assert.Equal("100%", scene.transform.Find("UI Root/ui/loadUI/progress/progressCountLabel").GetComponent<UILabel>().text);
		Assert.DoesNotContain("Splash", screen);
		Assert.DoesNotContain("loadUI", screen);
		Assert.Contains("startUI/playBtn/playBtnLabel (0, 0) [UILabel: Play]", screen);
		Assert.Contains("startUI/socialBtn/socialBtnLabel (0, 0) [UILabel: Log in]", screen);
		Assert.Contains("startUI/settingsBtn", screen);
		Assert.Contains("[AudioSource: map_theme_1_1 (loop)]", screen);
		Assert.Contains("local_0", File.ReadAllText(Path.Combine(dataDir, "prefs.json")));
	}

	[Fact]
	public void SecondStartReadsTheSaveTheFirstWrote()
	{
		StartGame();
		UserData.instance.money.AddCount("currency2", 40);
		UserData.instance.Save();
		// This 1000 is added after Save and never written, so reading 40 after the restart shows
		// the value came from the file.
		UserData.instance.money.AddCount("currency2", 1000);

		StartGame();
		Assert.Equal(40, UserData.instance.money.GetCount(CurrencyLibrary.instance.GetItem(2)));
	}

	[Fact]
	public void AChineseDeviceGetsTheScriptOfItsRegion()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			// The culture is set before StartGame so the language setting is derived from it:
			// zh-TW gives zh_tr.
			CultureInfo.CurrentCulture = new CultureInfo("zh-TW");
			StartGame();
			Assert.Equal("zh_tr", SettingsManager.GetSettingValue(SettingsManager.SETTINGS.lang));
			CultureInfo.CurrentCulture = new CultureInfo("zh-CN");
			// DeviceInfo.Init reads the culture again, so zh-CN gives zh_s.
			DeviceInfo.Init();
			Assert.Equal("zh_s", Main.GetApplicationSystemLanguage());
		}
		finally
		{
			// The culture is restored and DeviceInfo is initialised again, so later tests do not
			// keep the Chinese culture.
			CultureInfo.CurrentCulture = culture;
			DeviceInfo.Init();
		}
	}
}
