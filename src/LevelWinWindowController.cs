/*
 * Runs the level-win window. Load logs the completed level and opens the window, and the child
 * controllers read LevelData from it. Start swaps the level music for the win theme. Closing leads
 * either to the next level's start window or to the map, possibly with an alert.
 */
using UnityEngine;

public class LevelWinWindowController : SocialFriendsWindowController {

    private LevelLibItem nextLevel;
    private bool showNextLevel;

    protected override void Start()
    {
        base.Start();

        AudioManager.instance.RemoveMusic("level");
        AudioManager.instance.PlayLooped("win_theme_1_1", true, this.gameObject);

        PlayPanel.canShowAvailableTurn = false;    
    }

	protected override void OnClosed() {
		base.OnClosed();
        // The start window opens only after RunNextLevel has set showNextLevel; the close button
        // leaves it false, so that path goes to the map.
        if (this.showNextLevel && this.nextLevel != null && this.nextLevel.dotID < Controls.instance.level_desing)
        {
            WindowsManager.instance.ShowStartLevel(this.nextLevel);
            // At most one follow-up is shown, in priority bonus, authorization, rate; each waits
            // 0.5 s for the start window.
            if (this.NeedShowBonus())
            {
                GlobalSceneManager.instance.Invoke(0.5f, WindowsManager.instance.ShowBulbulyator);
            }
            else if (this.NeedShowAuth())
            {
                GlobalSceneManager.instance.Invoke(0.5f, WindowsManager.instance.ShowAuthorize);
            }
            else if (this.NeedShowRate())
            {
                GlobalSceneManager.instance.Invoke(0.5f, WindowsManager.instance.ShowRateApp);
            }
        }
        else
        {
            // && binds tighter than ||. Example: with no next level and no pending alert, the
            // alert texts are set before the map opens. With a next level at or beyond
            // level_desing, they are set as well. With a reachable next level and a close-button
            // exit, the map opens with no new alert.
            if (this.nextLevel == null && UserData.instance.mapAlert[0] == null || this.nextLevel != null && this.nextLevel.dotID >= Controls.instance.level_desing)
            {
                UserData.instance.mapAlert[0] = LocaleManager.instance.GetItem("level_desing_title");
                UserData.instance.mapAlert[1] = LocaleManager.instance.GetItem("level_desing");
            }
            GlobalSceneManager.instance.ShowMap(0);
        }
	}

	public void Load(LevelData levelData, LevelLibItem nextLevel)
    {
        // This is whole seconds of real time since the level began; the cast truncates, so 42.9 s
        // is logged as 42.
        int currentSeconds = (int)(Time.realtimeSinceStartup - PlayPanel.levelTimeStart);

        LogTable.AddTransactionLevel(levelData.levelLib.id, levelData.useBoost, levelData.useTurns, levelData.turnsCount, LogTable.TransactionType.LEVEL_COMPLETE
            , levelData.levelLib.GetCompleteStarsCount(levelData.score), levelData.score, currentSeconds
            , PlayPanel.match3Self, PlayPanel.match3All);
        Main.instance.pfevents.LogSend();

        // Child controllers read LevelData in their Start, so it is set before the open coroutine
        // runs.
        this.LevelData = levelData;
        this.nextLevel = nextLevel;
        StartCoroutine(OpenCoroutine());
	}

    public void RunNextLevel()
    {
        showNextLevel = true;
        Close(false, true);
    }

    public LevelData LevelData {get; protected set;}

    /// <summary>
    /// The bonus and authorization prompts need a first win of the current level, while the rate
    /// prompt needs only that rating is not done yet. Each also needs its Controls trigger enabled
    /// and set to this level's dotID.
    /// </summary>
    bool NeedShowBonus()
    {
        return LevelScene.IsItFirstWinForCurrentLevel
            && UserData.instance.bulbulyatorActive
            && Controls.instance.bongTriggerEnabled
            && Controls.instance.bongTriggerLevel == this.LevelData.levelLib.dotID;
    }

    bool NeedShowAuth()
    {
        return LevelScene.IsItFirstWinForCurrentLevel
            && SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) == "false"
            && Controls.instance.authTriggerEnabled
            && Controls.instance.authTriggerLevel == this.LevelData.levelLib.dotID;
    }

    bool NeedShowRate()
    {
        return !UserData.instance.appRateDone && Controls.instance.rateTriggerEnabled && Controls.instance.rateTriggerLevel == LevelData.levelLib.dotID;
    }
}
