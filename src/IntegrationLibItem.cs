using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// A partner offer shown in the ad popup, with the drops it promises.
/// </summary>
[System.Serializable]
public class IntegrationLibItem : BaseLibItem
{
	[SerializeField]
	public Drops drops = null;

	public IntegrationLibItem(JToken source)
	{
		id = (int)source["id"];
		title = (string)source["title"];
		drops = new Drops(source["drops"]);
	}
}
