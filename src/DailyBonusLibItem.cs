using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// The daily bonus of one day of the run (UserData.dailyBonusGrade, 1 to 5).
/// </summary>
[System.Serializable]
public class DailyBonusLibItem : BaseLibItem
{
	[SerializeField]
	public int day = 0;

	[SerializeField]
	public Drops drops = null;

	public DailyBonusLibItem(JToken source)
	{
		id = (int)source["id"];
		title = (string)source["title"];
		day = (int)source["day"];
		drops = new Drops(source["drops"]);
	}
}
