using UnityEngine;

/// <summary>
/// Keeps the user data of each platform's account in PlayerPrefs, under "platform_id"; older saves
/// are read from their file in UserData/.
/// </summary>
public class UserDataManager
{
	public static string GetCurrentUserDataPlatform()
	{
		return SettingsManager.GetSettingValue(SettingsManager.SETTINGS.platform) + "_" + SettingsManager.GetSettingValue(SettingsManager.SETTINGS.id);
	}

	public static string GetUserData()
	{
		return GetUserData(SettingsManager.GetSettingValue(SettingsManager.SETTINGS.platform), SettingsManager.GetSettingValue(SettingsManager.SETTINGS.id));
	}

	/// <summary>
	/// The saved JSON of that account, or null when it has none.
	/// </summary>
	public static string GetUserData(string platform, string id)
	{
		string key = platform + "_" + id;
		if (PlayerPrefs.HasKey(key))
			return PlayerPrefs.GetString(key);
		string path = FileManager.GetPersistentDataPath() + "/UserData/" + key;
		if (FileManager.GetFileExists(path))
			return FileManager.GetFileContents(path);
		return null;
	}

	public static void SetUserData(string data)
	{
		PlayerPrefs.SetString(GetCurrentUserDataPlatform(), data);
		PlayerPrefs.Save();
	}
}
