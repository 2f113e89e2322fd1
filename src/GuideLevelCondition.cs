using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// Counts are rune gem ids and the number of each to guide down.
/// </summary>
[System.Serializable]
public class GuideLevelCondition : BaseLevelCondition
{
	public GuideLevelCondition(JToken source):base(source){}
	
	public override string localeName
	{
		get
		{
			return "guide";
		}
	}
}
