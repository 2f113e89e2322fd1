/*
 * Builds a ViralityLibItem from each element of a JSON array, hands the list to the base library's
 * Init, and finds items by id through the base lookup or by type by scanning the list.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

[System.Serializable]
public class ViralityLibrary : BaseLibrary
{
	public static ViralityLibrary instance;

	[SerializeField]
	public List<ViralityLibItem> items = new List<ViralityLibItem>();

	public ViralityLibrary(JToken source)
	{
		foreach (JToken item in source)
			items.Add(new ViralityLibItem(item));
		Init();
	}

	public override void Init()
	{
		Init(items);
	}

	public ViralityLibItem GetItem(int id)
	{
		return GetBaseItem(id) as ViralityLibItem;
	}

	/// <summary>
	/// The first item of that type, or null.
	/// </summary>
	public ViralityLibItem GetByType(int type)
	{
		// Scans in list order, so when two items share a type, only the earlier one is ever
		// returned.
		return items.Find(item => item.type == type);
	}
}
