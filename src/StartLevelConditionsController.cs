/*
 * Holds two parts of the start-level window. One marks the player's best star count for the level,
 * and the other lays out the level's goals in a centered row. The goals are a score item first,
 * then one item for each level condition.
 */
using UnityEngine;
using System.Collections.Generic;

public class StartLevelStarsController : MonoBehaviour
{
	[SerializeField] private StartLevelWindowController windowController;
	[SerializeField] private List<UISprite> stars;

	void Start()
	{
		LoadStars();
	}

	private void LoadStars()
	{
		CompletedLevelStatisticsStruct statistics = UserData.instance.levelStatistics.GetStatistics(windowController.levelLib.id);

		// A level with no stored statistics keeps every star at its default sprite.
		if (statistics == null) return;

		int starCount = statistics.bestStarCount;

		// Stars fill from index 0, so a best of 2 fills the first two sprites.
		for (int s = 0; s < starCount; s++)
		{
			stars[s].spriteName = "ico_star_full_70x70";
		}
	}
}

public class StartLevelConditionsController : MonoBehaviour
{
	[SerializeField] private StartLevelWindowController windowController;
	[SerializeField] private GameObject goalsContent;
	[SerializeField] private GameObject conditionItemPrefab;
	
	void Start ()
	{
		LoadConditions ();
	}
	
	private void LoadConditions ()
	{
		List<StartLevelConditionItemController> items = CreateItems ();
		
		// Items are placed left to right with 10 units between them. For example, widths 80 and 60
		// give x=0 and x=90 and a total of 160, so the content shifts left by 80 to center.
		float width = 0;	
		foreach (StartLevelConditionItemController itemController in items) {
			itemController.transform.localPosition = new Vector3 (width, 0, 0);
			width += itemController.GetWidth () + 10f;
		}	
		
		goalsContent.transform.localPosition += new Vector3 (-width * 0.5f, 0, 0);
	}
	
	private List<StartLevelConditionItemController> CreateItems ()
	{
		List<StartLevelConditionItemController> list = new List<StartLevelConditionItemController> ();

        // Called with no argument, so a null condition makes the score item the first in the row.
        list.Add(CreateCondition());

		foreach (BaseLevelCondition condition in windowController.levelLib.conditions.allConditions) {
		
			list.Add(CreateCondition(condition));
		}
		
		return list;
	}
	
	
	private StartLevelConditionItemController CreateCondition (BaseLevelCondition condition = null)
	{
		StartLevelConditionItemController conditionItem = NGUITools.AddChild (goalsContent, conditionItemPrefab).GetComponent<StartLevelConditionItemController> ();
		conditionItem.Load (condition, windowController.levelLib);
		
		// The grid is repositioned after each add, and LoadConditions then overrides the x
		// positions.
		goalsContent.GetComponent<UIGrid> ().Reposition ();
		
		return conditionItem;
	}
}
