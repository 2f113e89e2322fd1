using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// Value is the number of timer bombs to defuse; counts are empty.
/// </summary>
[System.Serializable]
public class TimerBombLevelCondition : BaseLevelCondition
{
	public TimerBombLevelCondition(JToken source):base(source){}
	
	public override string localeName
	{
		get
		{
			return "timerBomb";
		}
	}
}
