using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// Zones in the order they are played.
/// </summary>
[System.Serializable]
public class ZoneLibrary : BaseLibrary
{
	public static ZoneLibrary instance;

	[SerializeField]
	public List<ZoneLibItem> items = new List<ZoneLibItem>();

	public ZoneLibrary(JToken source)
	{
		items = source.ToObject<List<ZoneLibItem>>();
		Init();
	}

	public override void Init()
	{
		Init(items);
	}

	public ZoneLibItem GetItem(int id)
	{
		return GetBaseItem(id) as ZoneLibItem;
	}

	/// <summary>
	/// The zone that holds the level, or null.
	/// </summary>
	public ZoneLibItem GetByLevel(int levelID)
	{
		return items.Find(item => item.levels.Contains(levelID));
	}

	/// <summary>
	/// The zone played before this one, or null for the first zone.
	/// </summary>
	public ZoneLibItem GetPrevZone(ZoneLibItem zone)
	{
		int index = items.IndexOf(zone);
		return index > 0 ? items[index - 1] : null;
	}
}
