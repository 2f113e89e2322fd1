/*
 * Displays one goal of a lost level: an icon, a target or progress label, and a check or cross
 * showing whether the goal is met. Load picks the icon and completion test by condition type, with
 * null standing for the score goal. GetWidth and GetHeight report the label's far edge, which the
 * parent window uses for layout.
 */
using UnityEngine;

public class LevelFailConditionItemController : MonoBehaviour
{
	[SerializeField]
	private UISprite sprite;
	[SerializeField]
	private UILabel label;
	[SerializeField]
	private UISprite completeSprite;

	public BaseLevelCondition condition { get; private set; }

	private void Start()
	{
	}

	/// <summary>
	/// A completed goal shows only the target, e.g. "20". An unfinished goal shows progress, e.g.
	/// 12 of 20 gives "12/20".
	/// </summary>
	private void SetLabel(bool isComplete, int current, int goal)
	{
		if (isComplete)
		{
			label.text = goal + "";
		}
		else
		{
			label.text = current + "/" + goal;
		}
	}

	public void Load(BaseLevelCondition condition, LevelData level)
	{
		this.condition = condition;

		bool completed = false;
		// Null means the score goal: a star icon, the first grading threshold as the label, and
		// TestScoreGoalDone for completion. gradingPoints must not be empty.
		if (condition == null)
		{
			sprite.spriteName = "ico_star_full_74x74";
			completed = level.TestScoreGoalDone();
			label.text = level.levelLib.gradingPoints[0]+"";
		}
		else if (condition.type == LevelConditionType.SHELL)
		{
			sprite.spriteName = "ico_condition_1_50x50";
			completed = level.TestShellGoalDone();
			// Progress is the total minus the remaining count, e.g. a total of 10 shells with 4
			// left gives "6/10".
			SetLabel(completed, condition.GetTotalCount() - level.GetShellRemainingCount(), condition.GetTotalCount());
		}
		else if (condition.type == LevelConditionType.GUIDE)
		{
			sprite.spriteName = "ico_condition_4_50x50";
			completed = level.TestGuideGoalDone();
			SetLabel(completed, condition.GetTotalCount() - level.CalculateGuideRemainingCount(), condition.GetTotalCount());
		}
		else if (condition.type == LevelConditionType.COLOR)
		{
			sprite.spriteName = "ico_condition_5_50x50";
			completed = level.TestColorConditionComplete();
			SetLabel(completed, condition.GetTotalCount() - level.CalculateColorRemainingCount(), condition.GetTotalCount());
		}
		else if (condition.type == LevelConditionType.COLOR_BIRD)
		{
			sprite.spriteName = "bird_00_42x42";
			completed = level.TestColorBirdGoalDone();
			SetLabel(completed, condition.GetTotalCount() - level.CalculateColorBirdRemainingCount(), condition.GetTotalCount());
		}
		else if (condition.type == LevelConditionType.BIRD)
		{
			sprite.spriteName = "bird_00_42x42";
			completed = level.TestBirdGoalDone();
			SetLabel(completed, condition.GetTotalCount() - level.GetBirdRemainingCount(), condition.GetTotalCount());
		}
        else if (condition.type == LevelConditionType.TIMER_BOMB)
        {
            sprite.spriteName = "timer_bomb_50x50";
            completed = level.TestTimerBombGoalDone();
            SetLabel(completed, condition.GetTotalCount() - level.CalculateTimerBombRemainingCount(), condition.GetTotalCount());
        }

		// A condition type not listed above keeps completed false, so it shows a cross, and the
		// prefab's icon and label stay unchanged.
		completeSprite.spriteName = completed ? "ico_check" : "ico_cross";
	}

	/// <summary>
	/// The right edge of the label in this item's local space; the fail window uses it to place the
	/// next item.
	/// </summary>
	public float GetWidth()
	{
		return label.transform.localPosition.x + label.width;
	}

	public float GetHeight()
	{
		return label.transform.localPosition.y + label.height;
	}
}
