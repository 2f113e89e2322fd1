/*
 * Holds the daily bonuses read from a JSON list, one DailyBonusLibItem per entry, and passes them
 * to the base Init; GetItemByDay looks a bonus up by its day.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

[System.Serializable]
public class DailyBonusLibrary : BaseLibrary
{
	public static DailyBonusLibrary instance;

	[SerializeField]
	public List<DailyBonusLibItem> items = new List<DailyBonusLibItem>();

	public DailyBonusLibrary(JToken source)
	{
		foreach (JToken item in source)
			items.Add(new DailyBonusLibItem(item));
		Init();
	}

	public override void Init()
	{
		Init(items);
	}

	/// <summary>
	/// The bonus of that day, or null.
	/// </summary>
	public DailyBonusLibItem GetItemByDay(int day)
	{
		// Find returns the first match, so if two items share a day the earlier one in the source
		// wins; a day with no item, such as 0, gives null.
		return items.Find(item => item.day == day);
	}
}
