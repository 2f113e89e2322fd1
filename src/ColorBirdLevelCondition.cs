using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// Counts are colour ids and the number of birds of each to free.
/// </summary>
[System.Serializable]
public class ColorBirdLevelCondition : BaseLevelCondition
{
	public ColorBirdLevelCondition(JToken source):base(source){}
	
	public override string localeName
	{
		get
		{
			return "colorBird";
		}
	}
}
