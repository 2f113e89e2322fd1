/*
 * Shows a short pre-level goals popup. Load stores the level and an optional callback, builds one
 * score item plus one item per level condition under a grid, and opens the window after two
 * end-of-frame waits. The window closes on any press on its own object or through a timed call
 * scheduled in Start. OnClosed then resumes the play panel and fires the callback once.
 */
using System;
using System.Collections;
using UnityEngine;

public class PrestartLevelWindowController : WindowController
{
    [SerializeField]
    private GameObject goalsContent;

    [SerializeField]
    private GameObject conditionItemPrefab;

    [SerializeField]
    private LevelData level;

    /// <summary>
    /// Set by Load and cleared after OnClosed invokes it, so one Load leads to at most one call.
    /// </summary>
    private Action callback;

    /// <summary>
    /// Holds the Label of the most recently created condition item; UpdateOrientation resizes only
    /// this one label.
    /// </summary>
    UILabel conditionLabel;

    protected override void Start()
    {
        base.Start();
        // A press anywhere on the window's own object closes it; only the pressed-down event acts.
        UIEventListener.Get(gameObject).onPress += OnCloseClick;
        // Schedules Close with a 2.0 delay through the Invoke extension, so the popup dismisses
        // itself without input.
        this.Invoke(2.0f, () => Close());

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void Load(LevelData level, Action callback = null)
    {
        this.level = level;
        this.callback = callback;
        // Items are built synchronously here, while Open waits in the coroutine for the following
        // frames.
        LoadConditions();

        StartCoroutine(LoadCoroutine());
    }

    private void LoadConditions()
    {
        LoadScoreCondition();
        LoadMainCondition();

        RepositionConditions();
    }

    private void LoadScoreCondition()
    {
        // Only the first grading threshold is shown, as plain text on the star item.
        var scoreText = level.levelLib.gradingPoints[0].ToString();
        if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation ==  ScreenOrientation.PortraitUpsideDown)
        {
            CreateCondition(true, "ico_star_full_74x74", scoreText, 0);
        }
        else
        {
            CreateCondition(true, "ico_star_full_74x74", scoreText, 0);
        }

    }

    private void LoadMainCondition()
    {
        // Declared outside the loop, so a condition type not matched below reuses the previous
        // item's icon, or an empty name for the first item.
        var iconName = string.Empty;
        var x = 130.0F;
        var counter = 0;
        foreach (var condition in level.levelLib.conditions.allConditions)
        {
            var ammount = condition.GetTotalCount().ToString();
            if (condition.type == LevelConditionType.SHELL)
            {
                iconName = "ico_condition_1_50x50";
            }
            else if (condition.type == LevelConditionType.GUIDE)
            {
                iconName = "ico_condition_4_50x50";
            }
            else if (condition.type == LevelConditionType.COLOR)
            {
                iconName = "ico_condition_5_50x50";
            }
            else if (condition.type == LevelConditionType.COLOR_BIRD)
            {
                iconName = "bird_00_42x42";
            }
            else if (condition.type == LevelConditionType.BIRD)
            {
                iconName = "bird_00_42x42";
            }
            else if (condition.type == LevelConditionType.TIMER_BOMB)
            {
                iconName = "timer_bomb_50x50";
            }
            // x runs 130, 260, 390 for the first three conditions and the score item sits at 0,
            // though the grid Reposition that follows lays the children out again.
            CreateCondition(false, iconName, ammount, x);
            x += 130;
            counter += 1;
        }
    }

    private void RepositionConditions()
    {
        goalsContent.GetComponent<UIGrid>().Reposition();
    }

    private void CreateCondition(bool isScore, string spriteName, string labelText, float x)
    {
        var conditionObj = NGUITools.AddChild(goalsContent, conditionItemPrefab);
        var sprite = conditionObj.transform.FindChild("Sprite").GetComponent<UISprite>();
        var label = conditionObj.transform.FindChild("Label").GetComponent<UILabel>();
        var starsLabel = conditionObj.transform.FindChild("StarsLabel").GetComponent<UILabel>();

        sprite.spriteName = spriteName;

        // Score items put their text on StarsLabel and other items on Label; the label not chosen
        // is left as the prefab has it.
        SetLabel(isScore ? starsLabel : label, labelText);

        conditionObj.transform.localPosition = new Vector3(x, 0, 0);

        conditionLabel = label;
    }

    private void SetLabel(UILabel label, string labelText)
    {
        label.gameObject.SetActive(true);
        label.text = labelText;
    }

    IEnumerator LoadCoroutine()
    {
        // Two end-of-frame waits give the newly added items and the grid layout time to settle
        // before Open shows the window.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Open();
    }

    private void UpdateOrientation(ScreenOrientation newOrientation)
    {
        // Portrait and upside-down portrait get font size 30; every other orientation gets 45.
        if(newOrientation == ScreenOrientation.Portrait || newOrientation == ScreenOrientation.PortraitUpsideDown)
        {
            conditionLabel.fontSize = 30;
        }
        else
        {
            conditionLabel.fontSize = 45;
        }
    }

    private void ResizeBackground()
    {
        var boundY = (int)NGUIMath.CalculateRelativeWidgetBounds(GetBody().transform.FindChild("Right - Anchor")).size.y;
        var extraHeight = 50;
        // The height is divided by the background's Y scale so the scaled result covers the bounds
        // plus 50; for bounds 400 and scale 2 the height becomes 225.
        background.height = (int)((boundY + extraHeight)/background.transform.localScale.y);
    }

    protected void OnCloseClick(GameObject btn, bool isPressed)
    {
        if(isPressed)
        {
            Close();
        }
    }

    protected override void OnClosed()
    {
        base.OnClosed();

        // Play is resumed before the callback runs.
        PlayPanel.instance.Resume();

        if (callback != null)
        {
            callback();
            callback = null;
        }
    }
}
