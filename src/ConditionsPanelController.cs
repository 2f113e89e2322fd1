/*
 * Builds one goal item per level condition in a row when the scene starts, then reloads every item
 * whenever the level reports a change in collected colours, birds, timer bombs, drop-downs or
 * shells. It subscribes in Start and unsubscribes in OnDestroy through LevelScene.levelData, so
 * that must be the same level object both times.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level's goals in the HUD, each showing what is reached of it, updated as the level's
/// counts change.
/// </summary>
public class ConditionsPanelController : MonoBehaviour
{
	[SerializeField]
	protected GameObject conditionItemPrefab;

	protected List<LevelFailConditionItemController> items = new List<LevelFailConditionItemController>();

	void Start () {
		LevelData level = LevelScene.levelData;
		float posX = 0;
		foreach(BaseLevelCondition condition in level.levelLib.conditions.allConditions) {
			LevelFailConditionItemController item = NGUITools.AddChild(gameObject, conditionItemPrefab).GetComponent<LevelFailConditionItemController>();
			item.Load(condition, level);
			item.transform.localPosition = new Vector3(posX, 0, 0);
			// Items sit 5 units apart: widths 100 and 80 put them at 0 and 105, and a third at
			// 190.
			posX += item.GetWidth() + 5;
			items.Add(item);
		}

		level.onColorCollectedCountChange += UpdateItems;
		level.onBirdCollectedCountChange += UpdateItems;
		level.onTimerBombCollectedCountChange += UpdateItems;
		level.onDropDownCountChange += UpdateItems;
		level.cells.onShellCountChange += UpdateShellItems;
	}

	void OnDestroy ()
	{
		LevelData level = LevelScene.levelData;
		level.onColorCollectedCountChange -= UpdateItems;
		level.onBirdCollectedCountChange -= UpdateItems;
		level.onTimerBombCollectedCountChange -= UpdateItems;
		level.onDropDownCountChange -= UpdateItems;
		level.cells.onShellCountChange -= UpdateShellItems;
	}

	void UpdateItems()
	{
		foreach(LevelFailConditionItemController item in items) {
			item.Load(item.condition, LevelScene.levelData);
		}
	}

	/// <summary>
	/// The removed count is not needed, since every item reloads in full.
	/// </summary>
	void UpdateShellItems(int removedCount)
	{
		UpdateItems();
	}
}
