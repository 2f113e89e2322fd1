using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds and looped music by name, as the sound and music settings allow.
/// </summary>
public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// Seconds a one-shot sound's object lives.
	/// </summary>
	private const float SOUND_LIFETIME = 2f;

	public static AudioManager instance
	{
		get;
		private set;
	}

	private Dictionary<string, GameObject> music = new Dictionary<string, GameObject>();

	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public bool GetMusicEnabled()
	{
		return SettingsManager.GetSettingValue(SettingsManager.SETTINGS.musicEnabled) == "1";
	}

	public bool GetSoundEnabled()
	{
		return SettingsManager.GetSettingValue(SettingsManager.SETTINGS.soundEnabled) == "1";
	}

	public void ToggleMusic()
	{
		SettingsManager.SetSettingValue(SettingsManager.SETTINGS.musicEnabled, GetMusicEnabled() ? "0" : "1");
		foreach (GameObject entity in music.Values)
		{
			if (entity != null)
				entity.GetComponent<AudioSource>().mute = !GetMusicEnabled();
		}
	}

	public void ToggleSound()
	{
		SettingsManager.SetSettingValue(SettingsManager.SETTINGS.soundEnabled, GetSoundEnabled() ? "0" : "1");
	}

	/// <summary>
	/// Plays the sound once, on its own object under the given one (this one by default).
	/// </summary>
	public void Play(string name, bool isMusic = false, GameObject gameObject = null)
	{
		if (!(isMusic ? GetMusicEnabled() : GetSoundEnabled()))
			return;
		GameObject entity = CreateSource(name, false, gameObject);
		Destroy(entity, SOUND_LIFETIME);
	}

	/// <summary>
	/// Loops the sound on a new object under the given one until that object goes; it plays muted
	/// while its setting is off.
	/// </summary>
	public GameObject PlayLooped(string name, bool isMusic = true, GameObject gameObject = null)
	{
		GameObject entity = CreateSource(name, true, gameObject);
		entity.GetComponent<AudioSource>().mute = !(isMusic ? GetMusicEnabled() : GetSoundEnabled());
		return entity;
	}

	public void AddMusic(string key, GameObject entity)
	{
		music[key] = entity;
	}

	public bool HasMusic(string key)
	{
		return music.ContainsKey(key) && music[key] != null;
	}

	public void RemoveMusic(string key)
	{
		if (!music.ContainsKey(key))
			return;
		if (music[key] != null)
			Destroy(music[key]);
		music.Remove(key);
	}

	private GameObject CreateSource(string name, bool loop, GameObject parent)
	{
		GameObject entity = new GameObject(name);
		entity.transform.parent = (parent != null ? parent : gameObject).transform;
		AudioSource source = entity.AddComponent<AudioSource>();
		source.clip = Resources.Load<AudioClip>("Sounds/" + name);
		source.loop = loop;
		source.Play();
		return entity;
	}
}
