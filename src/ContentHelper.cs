/*
 * Keeps one instance, set in Awake and kept across scene loads, that owns the pooled game visuals.
 * Init clears earlier content, then builds a ColorContent for each color library item, a
 * RuneContent for each guidable gem id from the gems prefab, and the shared effect, cell and
 * garbage content. Other code reaches these through instance, GetColor and GetRune, so Init must
 * run before those lookups.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContentHelper : MonoBehaviour
{
	Dictionary<int, ColorContent> colorDict = new Dictionary<int, ColorContent>();
	Dictionary<int, RuneContent> runeDict = new Dictionary<int, RuneContent>();

	public SpecialEffectsContent specialEffect { get; private set; }
	public CellContent cellContent { get; private set; }
	public MovableGarbageContent movableGarbageContent { get; private set; }
	public AntilineGarbageContent antilineGarbageContent { get; private set; }
	public static ContentHelper instance { get; private set; }

	private void Awake()
	{
		ContentHelper.instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void Init()
	{
		Clear();
		foreach (var item in ColorLibrary.instance.items)
		{
			colorDict[item.id] = new ColorContent(item);
		}

		var prefab = Resources.Load<GameObject>("Gems/gems");
		foreach (var item in GemLibrary.instance.guidableGemList)
		{
			runeDict[item] = new RuneContent(prefab, this.GetRuneID(item));
		}

		specialEffect = new SpecialEffectsContent();
		cellContent = new CellContent();
		movableGarbageContent = new MovableGarbageContent();
		antilineGarbageContent =  new AntilineGarbageContent();	
	}
	
	public void PreloadGems(int count)
	{
	}

	/// <summary>
	/// Gem ids not listed here get string.Empty as their rune clip id.
	/// </summary>
	private string GetRuneID(int id)
	{
		switch (id)
		{
			case 6:
				return "1";
			case 10:
				return "2";
			case 11:
				return "3";
			case 18:
				return "18";
			case 19:
				return "19";
			default:
				return string.Empty;
		}
	}

	public ColorContent GetColor(ColorLibItem color)
	{
		foreach(var item in colorDict)
		{
			if(item.Key == color.id)
			{
				return item.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// Uses the dictionary indexer, so a gem id not registered in Init throws KeyNotFoundException,
	/// while GetColor returns null instead.
	/// </summary>
	public RuneContent GetRune(int gemID)
	{
		return this.runeDict[gemID];
	}

	/// <summary>
	/// The null checks are needed because Init calls Clear before the shared content first exists.
	/// Dictionary entries are kept, and Init overwrites them by key.
	/// </summary>
	public void Clear()
	{
		foreach (var colorItem in colorDict.Values)
		{
			colorItem.Clear();
		}
		foreach (var runeItem in runeDict.Values)
		{
			runeItem.Clear();
		}
		if(specialEffect != null)
		{
			specialEffect.Clear();
		}
		if (cellContent != null)
		{
			cellContent.Clear();
		}
		if(movableGarbageContent != null)
		{
			movableGarbageContent.Clear();
		}
		if(antilineGarbageContent != null)
		{
			antilineGarbageContent.Clear();
		}
	}
}
