/*
 * Renders the start-level description as three styled parts: the text before the restriction
 * count, the count itself in a larger green style, and the text after it. The localized time or
 * turns string is fetched with the count filled in, and it is then split on the count's text to
 * get the surrounding parts. getDescription and its helpers build a longer text from goal phrases,
 * the restriction and an extra localized description.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class StartLevelDescriptionController : MonoBehaviour 
{
	[SerializeField] private Multilabel description;
	[SerializeField] private StartLevelWindowController windowController;

	void Start ()
	{	
		SetDescription ();

	}

	void SetDescription()
	{
		string[] splitedDescription = getNewDescription ();

		MultilabelItem firstPart = new MultilabelItem ();
		firstPart.text = splitedDescription [0];
		firstPart.size = 35;
		firstPart.color = new Color (1, 1, 1);
		firstPart.outlineColor = new Color (0, 0, 0);
		firstPart.outline = true;
		firstPart.font = "Fonts/Calibri";

		MultilabelItem secondPart = new MultilabelItem ();
		// The middle part is the count, sized 40 and green, against 35 and white for the parts
		// around it.
		secondPart.text = splitedDescription [1];
		secondPart.size = 40;
		secondPart.color = new Color (0, 1, 0);
		secondPart.outlineColor = new Color (0, 0, 0);
		secondPart.outline = true;
		secondPart.font = "Fonts/Calibri";

		MultilabelItem thirdPart = new MultilabelItem ();
		thirdPart.text = splitedDescription [2];
		thirdPart.size = 35;
		thirdPart.color = new Color (1, 1, 1);
		thirdPart.outlineColor = new Color (0,0, 0);
		thirdPart.outline = true;
		thirdPart.font = "Fonts/Calibri";

		description.items.Add(firstPart);
		description.items.Add(secondPart);
		description.items.Add(thirdPart);

		description.Render();
	}

	string[] getNewDescription()
	{
		string[] splitedDescription = new string[]{};

		string descriptionValue = string.Empty;

		string restrictionPlaceholder = "{restriction_count}";

		// A restriction that is not turn-based picks the time string.
		if (!this.windowController.levelLib.restriction.isTurnType)
		{
			descriptionValue = LocaleManager.instance.GetItem("window-start-level-description-time", restrictionPlaceholder, windowController.levelLib.restriction.count);
		} 
		else 
		{
			descriptionValue = LocaleManager.instance.GetItem("window-start-level-description-turns", restrictionPlaceholder, windowController.levelLib.restriction.count);
		}

		// Splitting on the count text turns count 25 and "Make 25 moves" into "Make " and "
		// moves", and the result puts "25" between them. The string must contain the count, since
		// index 1 is read, and pieces after a second occurrence are not used.
		splitedDescription = descriptionValue.Split ( new string[]{windowController.levelLib.restriction.count.ToString()}, System.StringSplitOptions.None );

		string[] splitedDescriptionResult = new string[]{ splitedDescription[0], windowController.levelLib.restriction.count.ToString(), splitedDescription[1]};

		return splitedDescriptionResult;
	}

	string getDescription()
	{
		string targetConditions = string.Empty;

		// The three parts are joined directly, with no separator.
		targetConditions = getConditionPart () + getRestrictionPart () + getAdditionalPart ();

		return targetConditions;
	}

	string getAdditionalPart()
	{
		return LocaleManager.instance.GetItem (windowController.levelLib.additionalDescription);
	}

	string getConditionPart()
	{
		string tempConditionValue = string.Empty;
		string conditionValue = string.Empty;
		string countPlaceholder = "{count}";
		string key = string.Empty;
		int i = 0;

		// Condition phrases are joined with ", ", each with its total count in place of the
		// placeholder.
		foreach (BaseLevelCondition condition in windowController.levelLib.conditions.allConditions)
		{
			if (i > 0)
			{
				tempConditionValue += ", " + LocaleManager.instance.GetItem ( "conditionPart-" + condition.localeName, countPlaceholder, condition.GetTotalCount() );
			} 
			else 
			{
				tempConditionValue += LocaleManager.instance.GetItem ( "conditionPart-" + condition.localeName, countPlaceholder, condition.GetTotalCount() );
			}

			i++;
		}

		// When there are condition phrases, a space and the addPoints phrase follow them. With
		// none, the text is only the points phrase.
		if (tempConditionValue != string.Empty)
		{
			tempConditionValue += " ";
			key = "addPoints";
		}
		else
		{
			key = "points";
		}

		conditionValue = LocaleManager.instance.GetItem ("conditionPart-" + key);
		// The first grading-points value replaces the count placeholder in the points phrase.
		conditionValue = Regex.Replace(conditionValue, countPlaceholder, this.windowController.levelLib.gradingPoints[0].ToString());
		tempConditionValue += conditionValue;

		// Only the first character is upper-cased, and the rest is kept as is.
		tempConditionValue = tempConditionValue.Substring(0, 1).ToUpper() + tempConditionValue.Substring(1);

		return tempConditionValue;
	}

	string getRestrictionPart()
	{
		string restrictionValue = string.Empty;
		string restrictionPlaceholder = "{restriction_count}";

		if (!this.windowController.levelLib.restriction.isTurnType)
		{
			restrictionValue = LocaleManager.instance.GetItem ("restriction_part-time", restrictionPlaceholder, windowController.levelLib.restriction.count);
		} 
		else 
		{
			restrictionValue = LocaleManager.instance.GetItem ("restriction_part-turns", restrictionPlaceholder, windowController.levelLib.restriction.count);
		}

		return restrictionValue;
	}
}
