using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// Value is the number of shells on the board; counts are empty.
/// </summary>
[System.Serializable]
public class ShellLevelCondition : BaseLevelCondition
{
	public ShellLevelCondition(JToken source):base(source){}
	
	public override string localeName
	{
		get
		{
			return "shell";
		}
	}
}
