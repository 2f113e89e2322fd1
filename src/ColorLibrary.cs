/*
 * Deserialises the colours straight from the JSON array and registers them with the base library;
 * GetItem's as cast yields null for anything that is not a ColorLibItem.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

[System.Serializable]
public class ColorLibrary : BaseLibrary
{
	public static ColorLibrary instance;

	[SerializeField]
	public List<ColorLibItem> items = new List<ColorLibItem>();

	public ColorLibrary(JToken source)
	{
		items = source.ToObject<List<ColorLibItem>>();
		Init();
	}

	public override void Init()
	{
		Init(items);
	}

	public ColorLibItem GetItem(int id)
	{
		return GetBaseItem(id) as ColorLibItem;
	}
}
