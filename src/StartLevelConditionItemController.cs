/*
 * Shows one goal of a level as an icon and a number, and reports its rendered width for layout.
 */
using UnityEngine;

public class StartLevelConditionItemController : MonoBehaviour
{

	[SerializeField] private UISprite sprite;
	[SerializeField] private UILabel label;
	[SerializeField] private UILabel starsLabel;

	public BaseLevelCondition condition { get; private set; }

	void Start ()
	{
	
	}

	public void Load (BaseLevelCondition condition, LevelLibItem level)
	{
		this.condition = condition;

		// A null condition shows the score icon with the level's first grading-points value in the
		// stars label, and the count label is hidden.
		if (condition == null)
		{
			sprite.spriteName = "ico_score_104x104";
			starsLabel.text = level.gradingPoints [0].ToString();
			starsLabel.gameObject.SetActive(true);
			label.gameObject.SetActive(false);
		} else if (condition.type == LevelConditionType.SHELL)
		{
			sprite.spriteName = "ico_condition_1_50x50";
			label.text = condition.GetTotalCount ().ToString ();
		}
		else if (condition.type == LevelConditionType.GUIDE)
		{
			sprite.spriteName = "ico_condition_4_50x50";
			label.text = condition.GetTotalCount ().ToString ();
		}
		else if (condition.type == LevelConditionType.COLOR)
		{
			sprite.spriteName = "ico_condition_5_50x50";
			label.text = condition.GetTotalCount ().ToString ();
		}
		else if (condition.type == LevelConditionType.COLOR_BIRD)
		{
			sprite.spriteName = "bird_00_42x42";
			label.text = condition.GetTotalCount ().ToString ();
		}
		else if (condition.type == LevelConditionType.BIRD) {
			sprite.spriteName = "bird_00_42x42";
			label.text = condition.GetTotalCount ().ToString ();
		} else if (condition.type == LevelConditionType.TIMER_BOMB) {
			sprite.spriteName = "timer_bomb_50x50";
			label.text = condition.GetTotalCount ().ToString ();
		}
	}

	public float GetWidth()
	{
		// Width is measured from the bounds of all widgets under this transform.
		return NGUIMath.CalculateRelativeWidgetBounds(this.transform).size.x;
	}
}
