using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's texts by key, from the locale file in Resources.
/// </summary>
public class LocaleManager
{
	private static LocaleManager _instance;

	private Dictionary<string, string> items;

	public static LocaleManager instance
	{
		get
		{
			if (_instance == null)
				_instance = new LocaleManager();
			return _instance;
		}
	}

	private LocaleManager()
	{
		items = JsonConvert.DeserializeObject<Dictionary<string, string>>(Resources.Load<TextAsset>("Locale/en").text);
	}

	/// <summary>
	/// An unknown key gives the key itself.
	/// </summary>
	public string GetItem(string key)
	{
		string text;
		if (key != null && items.TryGetValue(key, out text))
			return text;
		return key;
	}

	/// <summary>
	/// The text with its placeholder replaced by the value.
	/// </summary>
	public string GetItem(string key, string placeholder, object value)
	{
		return GetItem(key).Replace(placeholder, value.ToString());
	}
}
