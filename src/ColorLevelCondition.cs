using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// Counts are colour ids and the number of gems of each to collect.
/// </summary>
[System.Serializable]
public class ColorLevelCondition : BaseLevelCondition
{
	public ColorLevelCondition(JToken source):base(source){}
	
	public override string localeName
	{
		get
		{
			return "color";
		}
	}
}
