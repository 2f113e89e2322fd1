using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// A social message: a gift or request between friends, or a wall post. type is what the message
/// is for (ViralityLibrary.GetByType); wallTitle and viralityText are locale keys, wallMessage is
/// sent as it is.
/// </summary>
[System.Serializable]
public class ViralityLibItem : BaseLibItem
{
	[SerializeField]
	public int type = 0;

	[SerializeField]
	public string wallTitle;

	[SerializeField]
	public string wallMessage;

	[SerializeField]
	public string wallPicture;

	[SerializeField]
	public string viralityText;

	/// <summary>
	/// The message sent back to the friend when this one is accepted; 0 means none.
	/// </summary>
	[SerializeField]
	public int giveViralityID = 0;

	[SerializeField]
	public Drops drops = null;

	public ViralityLibItem(JToken source)
	{
		id = (int)source["id"];
		title = (string)source["title"];
		type = (int)source["type"];
		wallTitle = (string)source["wallTitle"];
		wallMessage = (string)source["wallMessage"];
		wallPicture = (string)source["wallPicture"];
		viralityText = (string)source["viralityText"];
		giveViralityID = source.Value<int>("giveViralityID");
		drops = new Drops(source["drops"]);
	}
}
