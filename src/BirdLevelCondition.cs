/*
 * Level condition that keeps the base parsing and only changes the locale name to "bird".
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

[System.Serializable]
public class BirdLevelCondition : BaseLevelCondition
{
	public BirdLevelCondition(JToken source):base(source){}
	
	public override string localeName
	{
		get
		{
			return "bird";
		}
	}
}
