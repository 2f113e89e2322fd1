using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// A reward for a set of tasks (the bulbulyator): drops are paid once all are done.
/// </summary>
[System.Serializable]
public class GoalLibItem : BaseLibItem
{
	[SerializeField]
	public Drops drops = null;

	public GoalLibItem(JToken source)
	{
		id = (int)source["id"];
		title = (string)source["title"];
		drops = new Drops(source["drops"]);
	}
}
