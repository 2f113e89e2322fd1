using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// Builds every library, and Controls, from the library data: one JSON object with a section per
/// library. The copy downloaded into the persistent data path is used when there is one, else the
/// one shipped in Resources.
/// </summary>
public class LibraryManager
{
	private static LibraryManager _instance;

	public static LibraryManager instance
	{
		get
		{
			if (_instance == null)
				_instance = new LibraryManager();
			return _instance;
		}
	}

	private LibraryManager()
	{
	}

	private static string downloadedLibraryPath
	{
		get { return Application.persistentDataPath + "/library.json"; }
	}

	public void CreateLibrary(Action callback)
	{
		string text = FileManager.GetFileExists(downloadedLibraryPath)
			? FileManager.GetFileContents(downloadedLibraryPath)
			: Resources.Load<TextAsset>("library").text;

		Load(JObject.Parse(text));

		if (callback != null)
			callback();
	}

	/// <summary>
	/// Downloads the library at url into the persistent data path and loads it, then calls back. The
	/// version in the url ("lib_<id>_") is kept, and the same version is not downloaded again; a failed
	/// download keeps the library there is.
	/// </summary>
	public void UpdateLibrary(string url, Action callback)
	{
		string version = RequestSyncParser.GetLibraryId(url);
		if (version != string.Empty && version == SettingsManager.GetSettingValue(SettingsManager.SETTINGS.libraryVersion) && FileManager.GetFileExists(downloadedLibraryPath))
			callback();
		else
			Main.instance.StartCoroutine(DownloadLibrary(url, version, callback));
	}

	private IEnumerator DownloadLibrary(string url, string version, Action callback)
	{
		WWW www = new WWW(url);
		yield return www;
		if (www.error == null)
		{
			try
			{
				Load(JObject.Parse(www.text));
				File.WriteAllText(downloadedLibraryPath, www.text);
				SettingsManager.SetSettingValue(SettingsManager.SETTINGS.libraryVersion, version);
			}
			catch (Exception e)
			{
				Debug.Log("Library update error: " + e.Message);
				CreateLibrary(null);
			}
		}
		else
			Debug.Log("Library download error: " + www.error);
		callback();
	}

	/// <summary>
	/// No library reads another while it loads, so the order is free.
	/// </summary>
	private void Load(JObject library)
	{
		Controls.instance = library["controls"].ToObject<Controls>();
		CurrencyLibrary.instance = new CurrencyLibrary(library["currencies"]);
		ColorLibrary.instance = new ColorLibrary(library["colors"]);
		GemLibrary.instance = new GemLibrary(library["gems"]);
		CellElementLibrary.instance = new CellElementLibrary(library["cellElements"]);
		BoostLibrary.instance = new BoostLibrary(library["boosts"]);
		BuffLibrary.instance = new BuffLibrary(library["buffs"]);
		MarketLibrary.instance = new MarketLibrary(library["market"]);
		BankLibrary.instance = new BankLibrary(library["bank"]);
		ViralityLibrary.instance = new ViralityLibrary(library["virality"]);
		DailyBonusLibrary.instance = new DailyBonusLibrary(library["dailyBonus"]);
		GoalLibrary.instance = new GoalLibrary(library["goals"]);
		IntegrationLibrary.instance = new IntegrationLibrary(library["integrations"]);
		LevelLibrary.instance = new LevelLibrary(library["levels"]);
		ZoneLibrary.instance = new ZoneLibrary(library["zones"]);
		LevelLibraryData.MapLibrary.instance = new LevelLibraryData.MapLibrary(library["maps"]);
	}
}
