/*
 * Shown when a level is lost. Load costs one life, logs a losing transaction with the time played
 * and match counts, builds the goal row, shows the best score and level number, and opens the
 * window. The close, replay and ask buttons set one of three flags before closing. OnClosed reads
 * those flags to go back to the level, to the map or to the market. Start swaps the level music
 * for the lose theme.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelFailWindowController : WindowController
{
	[SerializeField]
	private GameObject closeBtn;
	[SerializeField]
	private GameObject replayBtn;
	[SerializeField]
	private GameObject askBtn;
	[SerializeField]
	private GameObject goalsContent;
	[SerializeField]
	private GameObject conditionItemPrefab;
	[SerializeField]
	private UILabel recordLabel;
    [SerializeField]
    private BitmapNumber levelIdTitle;
    
	/// <summary>
	/// If none of these flags is set, OnClosed does nothing beyond base.OnClosed.
	/// </summary>
	private bool isReplay;
	private bool isClose;
	private bool isMarket;

    private LevelData levelData; 

	protected override void Start()
	{
		AudioManager.instance.RemoveMusic("level");
		AudioManager.instance.PlayLooped("lose_theme_1_1", gameObject: gameObject);
		base.Start();
		
		UIEventListener.Get(closeBtn).onPress += OnCloseClick;
		UIEventListener.Get(replayBtn).onClick += OnReplayClick;
		UIEventListener.Get(askBtn).onClick += OnAskClick;
	}

	public void Load(LevelData levelData)
	{
		this.levelData = levelData;
		
		// The life is taken as soon as the window loads, so the replay button checks the count
		// after this deduction.
		UserData.instance.life.ChangeCount(-1);

		// Whole seconds since the level started, truncated toward zero, e.g. 83.9 becomes 83.
		int seconds = (int)(Time.realtimeSinceStartup - PlayPanel.levelTimeStart);
		LogTable.AddTransactionLevel(levelData.levelLib.id, levelData.useBoost, levelData.useTurns, levelData.turnsCount, LogTable.TransactionType.LEVEL_LOSING, levelData.levelLib.GetCompleteStarsCount(levelData.score), levelData.score, seconds, PlayPanel.match3Self, PlayPanel.match3All);
		Main.instance.pfevents.LogSend();

		LoadConditions();
		LoadRecord();
        LoadLivelIdTitle();

		Open();
	}

    /// <summary>
    /// Renders the level's dot id as a bitmap number with a spacing of -10 between glyphs.
    /// </summary>
    void LoadLivelIdTitle()
    {
        levelIdTitle.value = levelData.levelLib.dotID;
        levelIdTitle.spacing = -10;
        levelIdTitle.Render();
    }

	/// <summary>
	/// Lays the items left to right, each one 5 units past the previous item's width. The row is
	/// then shifted left by half its length, plus 20. For example, two items of width 60 give posX
	/// 130, so the row moves by -130*0.5+20 = -45.
	/// </summary>
	private void LoadConditions()
	{
		List<LevelFailConditionItemController> items = CreateItems();

		float posX = 0;
		foreach (LevelFailConditionItemController item in items)
		{
			item.transform.localPosition = new Vector3(posX, 0, 0);
			posX += item.GetWidth() + 5;
		}

		goalsContent.transform.localPosition = goalsContent.transform.localPosition + new Vector3(-posX * 0.5f + 20, 0, 0);
	}

	private List<LevelFailConditionItemController> CreateItems()
	{
		List<LevelFailConditionItemController> items = new List<LevelFailConditionItemController>();

		// The score goal (null condition) comes first, followed by the level's conditions in their
		// stored order.
		items.Add(CreateCondition(null));

		foreach (BaseLevelCondition condition in levelData.levelLib.conditions.allConditions)
		{
			items.Add(CreateCondition(condition));
		}

		return items;
	}

	private LevelFailConditionItemController CreateCondition(BaseLevelCondition condition = null)
	{
		LevelFailConditionItemController item = NGUITools.AddChild(goalsContent, conditionItemPrefab).GetComponent<LevelFailConditionItemController>();
		item.Load(condition, levelData);
		return item;
	}

	private void LoadRecord()
	{
		CompletedLevelStatisticsStruct statistics = UserData.instance.levelStatistics.GetStatistics(levelData.levelLib.id);
		// A level with no statistics shows 0 as the record.
		recordLabel.text = (statistics != null ? statistics.bestScore : 0).ToString();
	}

	private void OnCloseClick(GameObject btn, bool isPressed)
	{
		if (isPressed)
		{
			Close(false);
			isClose = true;
		}
	}

	private void OnReplayClick(GameObject btn)
	{
        // With zero lives, the no-lives window opens and this window stays open. Otherwise replay
        // is chosen while lives are above zero, and a negative count falls back to the map.
        if(UserData.instance.life.count == 0)
        {
            WindowsManager.instance.ShowNoLives();
        }
        else
        {
		    Close(false);
		    isReplay = UserData.instance.life.count > 0;
		    isClose = !isReplay;
        }
	}
	
	private void OnAskClick(GameObject btn)
	{
		// The ask button leads to the market screen.
		isMarket = true;
		Close(false);
	}
	
	protected override void OnClosed()
	{
		base.OnClosed();

		// The flags are checked in the order replay, close, market, so replay wins if more than
		// one flag is set.
		if (isReplay)
		{
			PlayPanel.instance.Replay();
		}
		else if (isClose)
		{
			GlobalSceneManager.instance.ShowMap ();
		}
		else if (isMarket)
		{
			GlobalSceneManager.instance.ShowMarket();
		}
	}
}
