using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

[System.Serializable]
public class LevelLibrary : BaseLibrary
{
	public static LevelLibrary instance;

	[SerializeField]
	public List<LevelLibItem> items = new List<LevelLibItem>();

	public LevelLibrary(JToken source)
	{
		foreach (JToken item in source)
			items.Add(new LevelLibItem(item));
		Init();
	}

	public override void Init()
	{
		Init(items);
	}

	public LevelLibItem GetItem(int id)
	{
		return GetBaseItem(id) as LevelLibItem;
	}

	/// <summary>
	/// The level of that type at that place on the map, or null.
	/// </summary>
	public LevelLibItem FindLevel(string type, int dotID)
	{
		return items.Find(item => item.type == type && item.dotID == dotID);
	}
}
