using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// The goals of a level besides its score. Source is a list of conditions, each read by the class
/// of its type (see BaseLevelCondition), for example [[2, 12, []], [1, 0, [[1, 20], [3, 20]]]].
/// </summary>
[System.Serializable]
public class LevelConditions
{
	[SerializeField]
	public List<BaseLevelCondition> allConditions = new List<BaseLevelCondition>();

	public LevelConditions(JToken source)
	{
		if (source == null)
			return;

		foreach (JToken item in source)
		{
			allConditions.Add(Create(item));
		}
	}

	private static BaseLevelCondition Create(JToken source)
	{
		switch ((int)source[0])
		{
		case LevelConditionType.COLOR:
			return new ColorLevelCondition(source);
		case LevelConditionType.SHELL:
			return new ShellLevelCondition(source);
		case LevelConditionType.GUIDE:
			return new GuideLevelCondition(source);
		case LevelConditionType.BIRD:
			return new BirdLevelCondition(source);
		case LevelConditionType.COLOR_BIRD:
			return new ColorBirdLevelCondition(source);
		case LevelConditionType.TIMER_BOMB:
			return new TimerBombLevelCondition(source);
		default:
			return new BaseLevelCondition(source);
		}
	}
}
