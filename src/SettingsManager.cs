/*
 * Stores app settings as one string of lines of the form name value, kept under the Settings key
 * in PlayerPrefs. Reads go through GetSettingsFileContents, which falls back to a file in the
 * persistent data path and then to a default set that it writes to PlayerPrefs. Writes rebuild the
 * whole string and always go to PlayerPrefs. Lookups split the string into non-empty lines and
 * match each line's first word against the enum name.
 */
using System;
using System.Collections.Generic;

public class SettingsManager : UnityEngine.MonoBehaviour
{
    public enum SETTINGS
    {
        platform,
        id,
        synchronizedAccount,
        isSynchronized,
        lang,
        musicEnabled,
        soundEnabled,
        libraryVersion,
        firstRunCompleted
    }

    /// <summary>
    /// Returns an empty string when the setting is absent or when its line does not split into
    /// exactly two words.
    /// </summary>
    public static string GetSettingValue(SettingsManager.SETTINGS settingName)
    {
        string settingData = GetSettingData(settingName);
        string settingValue = ParseSettingValue(settingData);
        return settingValue;
    }

    public static void SetSettingValue(SettingsManager.SETTINGS settingName, string settingValue)
    {
        List<string> settingsCollection = new List<string>();
        // If reading fails the list stays empty, and the stored string is replaced by this one
        // setting alone.
        try
        {
            settingsCollection = GetSettingsFileContentsSplit();
        }
        catch {}

        int n = settingsCollection.Count;
        int index = 0;
        // The first line with a matching name is overwritten in place, and any later duplicates
        // are kept.
        foreach (string settingData in settingsCollection)
        {
            string name = ParseSettingName(settingData);
            if (name == settingName.ToString())
            {
                settingsCollection[index] = settingName + " " + settingValue;
                break;
            }
            index++;
        }

        // index reaches n only when the loop ran to the end without a match, for example three
        // lines with no match leave index at 3, so the setting is appended.
        if (index == n)
        {
            settingsCollection.Add(settingName + " " + settingValue);
        }

        string settingsFileContents = ConcatSettings(settingsCollection);
        SetSettingsFileContents(settingsFileContents);
    }

    #region PRIVATE

    private static string GetSettingsFilePath()
    {
        string settingsFIlePath = FileManager.GetPersistentDataPath() + "/Settings";
        return settingsFIlePath;
    }

    private static string GetSettingsFileContents()
    {
        string settingsFileContents = string.Empty;

        // PlayerPrefs takes priority over the file, and the file is only ever read here, never
        // written.
        if (UnityEngine.PlayerPrefs.HasKey("Settings"))
        {
            settingsFileContents = UnityEngine.PlayerPrefs.GetString("Settings");
        }
        else if (FileManager.GetFileExists(GetSettingsFilePath()))
        {
            settingsFileContents = FileManager.GetFileContents(GetSettingsFilePath());
        }
        else
        {
			List<string> initialSettings = new List<string>();
			initialSettings.Add(SETTINGS.platform + " local");
			initialSettings.Add(SETTINGS.id + " 0");
			initialSettings.Add(SETTINGS.synchronizedAccount + " local_0");
			initialSettings.Add(SETTINGS.isSynchronized + " false");
			initialSettings.Add(SETTINGS.lang + " " + Main.GetApplicationSystemLanguage());
			initialSettings.Add(SETTINGS.musicEnabled + " 1");
			initialSettings.Add(SETTINGS.soundEnabled + " 1");
            initialSettings.Add(SETTINGS.libraryVersion + " 0");
			initialSettings.Add(SETTINGS.firstRunCompleted + " false");

            // The defaults are saved first and the method then calls itself, which now finds the
            // key and returns them.
            UnityEngine.PlayerPrefs.SetString("Settings", ConcatSettings(initialSettings));
            UnityEngine.PlayerPrefs.Save();
            
            return GetSettingsFileContents();
        }

        return settingsFileContents;
    }

    private static void SetSettingsFileContents(string settingsFileContents)
    {
        UnityEngine.PlayerPrefs.SetString("Settings", settingsFileContents);
        UnityEngine.PlayerPrefs.Save();
    }

    private static string GetSettingData(SettingsManager.SETTINGS settingName)
    {
        List<string> settingsCollection = GetSettingsFileContentsSplit();

		foreach (string settingData in settingsCollection)
        {
            string name = ParseSettingName(settingData);
            if (name == settingName.ToString())
            {
                return settingData;    
            }
        }

        return string.Empty;
    }

    private static List<string> GetSettingsFileContentsSplit()
    {
		// Splitting on both characters turns each line break into an extra empty entry, for
		// example a, b with line breaks gives a, empty, b, empty, empty; the loop below drops the
		// empty entries.
		char[] delimiters = { '\r', '\n' };
		List<string> settingsCollection = new List<string>(GetSettingsFileContents().Split(delimiters));
		List<string> cleanedSettingsCollection = new List<string>();

		for (int i = 0; i < settingsCollection.Count; i++)
        {
            if (settingsCollection[i] != String.Empty)
            {
				cleanedSettingsCollection.Add(settingsCollection[i]);
			}
		}

		return cleanedSettingsCollection;    
    }

    private static List<string> SplitSettingData(string settingData)
    {
        char[] delimiters = {' '};
        // Only spaces separate the name from the value.
        List<string> parsedData = new List<string>(settingData.Split(delimiters));
        return parsedData;
    }

    private static string ParseSettingName(string settingData)
    {
        List<string> parsedDataCollection = SplitSettingData(settingData);
        return parsedDataCollection[0];
    }

    private static string ParseSettingValue(string settingData)
    {
        List<string> parsedDataCollection = SplitSettingData(settingData);
        // A value that contains a space gives three or more parts and reads back as empty, a
        // missing setting gives one part, and a line ending in a single space gives an empty
        // second part.
        if (parsedDataCollection.Count == 2)
        {
            return parsedDataCollection[1];
        }
        return string.Empty;
    }

    private static string ConcatSettings(List<string> settings)
    {
        string concatenated = string.Empty;

        foreach (string setting in settings)
        {
            // Each line ends in a carriage return and line feed, the last one included.
            concatenated += setting + "\r\n";
        }

        return concatenated;
    }

    #endregion
}
