/*
 * Reads goal rewards from a JSON list, one GoalLibItem per entry, and passes them to the base
 * Init; GetItem looks one up by id.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

[System.Serializable]
public class GoalLibrary : BaseLibrary
{
	public static GoalLibrary instance;

	[SerializeField]
	public List<GoalLibItem> items = new List<GoalLibItem>();

	public GoalLibrary(JToken source)
	{
		foreach (JToken item in source)
			items.Add(new GoalLibItem(item));
		Init();
	}

	public override void Init()
	{
		Init(items);
	}

	public GoalLibItem GetItem(int id)
	{
		// The as cast gives null when the item found is not a GoalLibItem.
		return GetBaseItem(id) as GoalLibItem;
	}
}
