/*
 * Holds the runtime state of one level: the score, the turn or time limit, the goals read from the
 * level item, and queues of special gems (coins, clews, a color bomb, runes, birds, timer bombs)
 * that wait to be handed out as new gems. Load builds this state from a LevelLibItem and the
 * chosen start boosts. After that, GenerateNewGem picks each new gem, IncrementAppearInterval and
 * the turn and timer methods advance the limits, and the Remove and Increment methods count goal
 * progress. The public delegates report score, move and goal-count changes to listeners.
 * CreateSave and RestoreFromSave move this state to and from a LevelDataSaver, and Clear releases
 * the gems and drops the level so that Load can run again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PFExtensions;
using UnityEngine;

public class LevelData
{
    public delegate void OnAddScoreDelegate(int score);

    public delegate void OnMoveCountChangeDelegate(int moveLeftCount);

    public delegate void DropDownCountChangeDelegate();

    /// <summary>
    /// OnAddScore and OnMoveCountChange are invoked without a null check in some paths (AddScore,
    /// SetCounterToZero, ForcedAddTurns, RestoreFromSave), so a listener must be attached before
    /// those run.
    /// </summary>
    public OnAddScoreDelegate OnAddScore;
    public OnMoveCountChangeDelegate OnMoveCountChange;
    public DropDownCountChangeDelegate onDropDownCountChange;

    public delegate void GemCollectedCountChangeDelegate();

    public GemCollectedCountChangeDelegate onColorCollectedCountChange;


    public delegate void BirdCollectedChangeDelegate();

    public BirdCollectedChangeDelegate onBirdCollectedCountChange;


    public delegate void TimerBombCollectedChangeDelegate();

    public TimerBombCollectedChangeDelegate onTimerBombCollectedCountChange;

    public BaseFriendData friendForBoost = new BaseFriendData();

    public Action onBoostAsk;

    /// <summary>
    /// Each queue below stays null when its boost or goal is absent; the matching
    /// has...ForGeneration property checks for null first, so callers test that property before
    /// popping.
    /// </summary>
    private List<GemData> coinsToGenerate;

    private List<GemData> clewsToGenerate;

    /// <summary>
    /// Only one color bomb is ever queued: PopColorBombForGeneration hands it out and sets this
    /// back to null.
    /// </summary>
    private GemData colorBombToGenerate;

    private List<GemData> runesToGenerate;

    private List<GemData> birdsToGenerate;

    private List<GemData> timerBombToGenerate;

    /// <summary>
    /// Remaining time as of the moment timeLeftStamp was taken; the live value is timeLeft minus
    /// the time elapsed since that stamp.
    /// </summary>
    private int timeLeft;

    /// <summary>
    /// Zero means the timer is stopped, and every time calculation then treats the elapsed time as
    /// zero.
    /// </summary>
    private int timeLeftStamp;

    /// <summary>
    /// When set by SetProhibitedColor, random colors are drawn from this list instead of
    /// levelLib.colors.
    /// </summary>
    private List<int> altColors;

    private bool restrictionIsBoosted;

    private int currentScore;
    private int prestartTimeBoost;


    /// <summary>
    /// Turns counted since the last rune was handed out; GenerateNewGem may hand out a rune once
    /// this reaches nextRuneTurnsCount, and then resets both.
    /// </summary>
    private int runeAppearTurnsInterval;

    private int nextRuneTurnsCount;

    /// <summary>
    /// Same pairing as the rune counters, used for birds of both bird goals.
    /// </summary>
    private int birdAppearTurnsInterval;

    private int nextBirdTurnsCount;

    public LevelData()
    {
        cells = new CellListData();
        gems = new GemListData();
    }

    public LevelLibItem levelLib { get; private set; }

    public CellListData cells { get; private set; }

    public GemListData gems { get; private set; }


    private ShellLevelCondition shellCondition;
    private GuideLevelCondition guideCondition;
    private ColorLevelCondition colorCondition;
    private BirdLevelCondition birdCondition;
    private ColorBirdLevelCondition colorBirdCondition;
    private TimerBombLevelCondition timerBombCondition;
    /// <summary>
    /// Remaining counts per color or gem id, copied from the condition so that decrements here
    /// leave the level item's counts untouched.
    /// </summary>
    private Dictionary<int, int> colorCountsToCollect;
    private Dictionary<int, int> runeCountsToCollect;
    private Dictionary<int, int> colorBirdCountsToCollect;

    /// <summary>
    /// Birds still to collect for the plain bird goal; birdTotalCount keeps the starting value for
    /// display.
    /// </summary>
    private int birdCountToCollect;
    private int birdTotalCount;

    public int turnLeftCount { get; private set; }


    public int score { get; private set; }

    public bool hasClewStartBoost { get; private set; }

    public bool hasCoinStartBoost { get; private set; }

    public bool helpAsked;
    public bool boostAsked;

    public int turnsCount;
    public bool useBoost;
    public bool useTurns;


    /// <summary>
    /// Returns 0 when the level has no timer bomb goal, so callers need no null check.
    /// </summary>
    public int TimerBombsToDestroy()
    {
        return timerBombCondition != null ? timerBombCondition.value : 0;
    }

    /// <summary>
    /// The order matters: levelLib is assigned before anything reads it, LoadStartBoosts sets
    /// prestartTimeBoost before LoadRestrictions adds it to the time limit, and the conditions and
    /// queues exist before gems.Load receives this object.
    /// </summary>
    public void Load(LevelLibItem level, List<int> startBoosts)
    {
        levelLib = level;
        score = 0;
        currentScore = 0;
        restrictionIsBoosted = false;
        prestartTimeBoost = 0;
        hasCoinStartBoost = false;
        hasClewStartBoost = false;

        // Unity's integer Random.Range excludes the upper bound, so the first rune can appear
        // after 1 to runeAppearTurnsMaxInterval - 1 turns; the same holds for birds and timer
        // bombs below.
        nextRuneTurnsCount = UnityEngine.Random.Range(1, Controls.instance.runeAppearTurnsMaxInterval);
        runeAppearTurnsInterval = 0;
        nextBirdTurnsCount = UnityEngine.Random.Range(1, Controls.instance.birdAppearTurnsMaxInterval);
        birdAppearTurnsInterval = 0;


        nextTimerBombTurnsCount = UnityEngine.Random.Range(1, levelLib.timerBombMaxInterval);
        timerBombAppearTurnsInterval = 0;
        // A fresh list of live timer bombs; PopTimerBombForGenerationByColor adds to it and the
        // removal methods take from it.
        timerBombs = new List<GemData>();

        LoadStartBoosts(startBoosts);
        cells.Load(level);
        LoadConditions();
        gems.Load(this);
        LoadRestrictions(startBoosts);
    }

    /// <summary>
    /// A boost id only needs to appear once in the list; repeated ids have no extra effect.
    /// </summary>
    private void LoadStartBoosts(List<int> boosts)
    {
        if (boosts.IndexOf(BoostLibrary.ID_GENERATE_COIN) >= 0)
        {
            LoadCoinGeneration();
        }

        if (boosts.IndexOf(BoostLibrary.ID_GENERATE_CLEW) >= 0)
        {
            LoadClewGeneration();
        }

        if (boosts.IndexOf(BoostLibrary.ID_GENERATE_COLOR_BOMB) >= 0)
        {
            LoadColorBombGeneration();
        }

        if (boosts.IndexOf(BoostLibrary.ID_PRESTART_ADD_TIME_BOOST) >= 0)
        {
            prestartTimeBoost = BoostLibrary.instance.GetItem(BoostLibrary.ID_PRESTART_ADD_TIME_BOOST)
                .effectCounter;
        }
    }

    private void LoadCoinGeneration()
    {
        hasCoinStartBoost = true;
        coinsToGenerate = new List<GemData>();
        // The number of coins queued comes from Controls; with a count of 0 the list is created
        // empty, so hasCoinsForGeneration stays false.
        for (int i = 0, l = Controls.instance.coinGenerationCount; i < l; i++)
        {
            var item = new GemData();
            item.LoadCoin();
            coinsToGenerate.Add(item);
        }
    }

    private void LoadClewGeneration()
    {
        hasClewStartBoost = true;
        clewsToGenerate = new List<GemData>();
        for (int i = 0, l = Controls.instance.clewGenerationCount; i < l; i++)
        {
            var item = new GemData();
            // Each clew gets an independent random color from the level's colors.
            item.LoadClew(ColorLibrary.instance
                .GetItem(levelLib.colors.GetRandomElement()));
            clewsToGenerate.Add(item);
        }
    }

    private void LoadColorBombGeneration()
    {
        colorBombToGenerate = new GemData();
        colorBombToGenerate.LoadColorBomb();
    }

    /// <summary>
    /// TryLoadBirdCondition runs after TryLoadColorBirdCondition and assigns a new birdsToGenerate,
    /// so when a level has both goals the plain bird list is the one kept.
    /// </summary>
    private void LoadConditions()
    {
        TryLoadShellCondition();
        TryLoadGuideCondition();
        TryLoadColorCondition();
        TryLoadColorBirdCondition();
        TryLoadBirdCondition();
        TryLoadTimerBombCondition();
    }

    private void TryLoadShellCondition()
    {
        shellCondition = levelLib.FindCondition(LevelConditionType.SHELL) as ShellLevelCondition;
    }

    private void TryLoadGuideCondition()
    {
        guideCondition = levelLib.FindCondition(LevelConditionType.GUIDE) as GuideLevelCondition;
        if (guideCondition == null)
            return;

        runesToGenerate = new List<GemData>();
        // One rune gem is queued per unit of the goal: counts {A:2, B:1} queue three runes, two of
        // id A and one of id B, before the list is passed to ArrayHelper.Shuffle.
        runeCountsToCollect = new Dictionary<int, int>(guideCondition.counts.GetDict());

        foreach (var colorID in guideCondition.counts.Keys)
        {
            for (int i = 0, l = guideCondition.counts.GetValue(colorID); i < l; i++)
            {
                var item = new GemData();
                item.LoadRune(GemLibrary.instance.GetItem(colorID));
                runesToGenerate.Add(item);
            }
        }

        ArrayHelper.Shuffle(runesToGenerate);
    }

    private void TryLoadColorCondition()
    {
        colorCondition = levelLib.FindCondition(LevelConditionType.COLOR) as ColorLevelCondition;
        if (colorCondition != null)
        {
            colorCountsToCollect = new Dictionary<int, int>(colorCondition.counts.GetDict());
        }
    }

    private void TryLoadBirdCondition()
    {
        birdCondition = levelLib.FindCondition(LevelConditionType.BIRD) as BirdLevelCondition;
        if (birdCondition == null)
            return;

        birdsToGenerate = new List<GemData>();
        // birdCountToCollect is only reset to zero in Clear, so each queued bird adds to whatever
        // count was left before this Load.
        for (int i = birdCondition.value; i > 0; i--)
        {
            // altColors is read here during Load; it only holds a value if SetProhibitedColor ran
            // earlier.
            var color = altColors != null ? altColors.GetRandomElement() : levelLib.colors.GetRandomElement();
            var item = new GemData();
            item.LoadBird(ColorLibrary.instance
                .GetItem(color));
            birdsToGenerate.Add(item);
            birdCountToCollect++;
        }

        birdTotalCount = birdCountToCollect;
        ArrayHelper.Shuffle(birdsToGenerate);
    }

    private void TryLoadColorBirdCondition()
    {
        colorBirdCondition =
            levelLib.FindCondition(LevelConditionType.COLOR_BIRD) as ColorBirdLevelCondition;
        if (colorBirdCondition == null)
            return;

        birdsToGenerate = new List<GemData>();
        colorBirdCountsToCollect =
            new Dictionary<int, int>(colorBirdCondition.counts.GetDict());
        // Birds are queued per color from the goal counts, so the queue holds exactly the birds
        // the goal asks for; TestColorBirdGoalDone later counts this queue plus birds on the
        // board.
        foreach (var colorID in colorBirdCondition.counts.Keys)
        {
            for (int i = 0, l = colorBirdCondition.counts.GetValue(colorID); i < l; i++)
            {
                var item = new GemData();
                item.LoadBird(ColorLibrary.instance.GetItem(colorID));
                birdsToGenerate.Add(item);
            }
        }

        ArrayHelper.Shuffle(birdsToGenerate);
    }

    private void TryLoadTimerBombCondition()
    {
        timerBombCondition =
            levelLib.FindCondition(LevelConditionType.TIMER_BOMB) as TimerBombLevelCondition;
        if (timerBombCondition == null)
            return;

        timerBombToGenerate = new List<GemData>();
        // These queued timer bombs are not what GenerateNewGem hands out; it builds fresh ones
        // through PopTimerBombForGeneration.
        for (int i = timerBombCondition.value; i > 0; i--)
        {
            var color = altColors != null ? altColors.GetRandomElement() : levelLib.colors.GetRandomElement();
            var item = new GemData();
            item.LoadTimerBomb(ColorLibrary.instance
                .GetItem(color));
            timerBombToGenerate.Add(item);
        }

        ArrayHelper.Shuffle(timerBombToGenerate);
    }

    /// <summary>
    /// Each matching boost id overwrites additionalTime rather than adding to it, so if both ids
    /// are present the one later in the list decides the bonus.
    /// </summary>
    private void LoadRestrictions(List<int> startBoosts)
    {
        var additionalTime = 0;

        foreach (var startBoostID in startBoosts)
        {
            if (startBoostID == BoostLibrary.ID_ADDITIONAL_TURNS_FOR_STUCK_FRIEND)
            {
                additionalTime = BoostLibrary.instance.GetItem(BoostLibrary.ID_ADDITIONAL_TURNS_FOR_STUCK_FRIEND)
                    .effectCounter;
            }

            if (startBoostID == BoostLibrary.ID_ADDITIONAL_TIME_FOR_STUCK_FRIEND)
            {
                additionalTime = BoostLibrary.instance.GetItem(BoostLibrary.ID_ADDITIONAL_TIME_FOR_STUCK_FRIEND)
                    .effectCounter;
            }
        }

        if (levelLib.restriction.isTurnType)
        {
            // Example: a limit of 20 turns, a buff bonus of 2 and a boost of 5 give 27 turns.
            turnLeftCount = levelLib.restriction.count + UserData.instance.buffTurnsBonus + additionalTime;
        }
        else
        {
            // Time levels also add the prestart time boost; the same buffTurnsBonus is added to
            // the time limit.
            timeLeft = levelLib.restriction.count + prestartTimeBoost + UserData.instance.buffTurnsBonus +
                       additionalTime;
            // The timer stays stopped until StartTimer sets a stamp.
            timeLeftStamp = 0;
        }
    }

    /// <summary>
    /// Passing notDispatch = true changes the score silently, so no listener hears about it.
    /// </summary>
    public void AddScore(int delta, bool notDispatch = false)
    {
        score += delta;
        if (!notDispatch)
        {
            OnAddScore.Invoke(score);
        }
    }

    public void DecrementTurnCount(int delta = 1)
    {
        // The count never drops below zero: with 2 turns left and delta 3 the result is 0, not -1.
        turnLeftCount = Mathf.Max(0, turnLeftCount - delta);
        if (OnMoveCountChange != null)
        {
            OnMoveCountChange.Invoke(turnLeftCount);
        }
    }

    /// <summary>
    /// The counters rise once per matching condition in the list, so a level with both a bird and a
    /// color-bird condition advances birdAppearTurnsInterval by 2 per call.
    /// </summary>
    public void IncrementAppearInterval()
    {
        foreach (var item in levelLib.conditions.allConditions)
        {
            if (item.type == LevelConditionType.GUIDE)
            {
                runeAppearTurnsInterval++;
            }
            else if (item.type == LevelConditionType.COLOR_BIRD || item.type == LevelConditionType.BIRD)
            {
                birdAppearTurnsInterval++;
            }
        }

        if (hasTimerBombs)
        {
            timerBombAppearTurnsInterval++;
        }
    }

    /// <summary>
    /// Colors that are not part of the goal, or whose count has already reached 0, are ignored and
    /// trigger no notification.
    /// </summary>
    public void IncrementColorCollection(ColorLibItem color)
    {
        if (colorCondition == null)
            return;

        int value = 0;
        colorCountsToCollect.TryGetValue(color.id, out value);
        if (value > 0)
        {
            colorCountsToCollect[color.id] = value - 1;
            if (onColorCollectedCountChange != null)
            {
                onColorCollectedCountChange();
            }
        }
    }


    public bool hasRunesForGeneration
    {
        get { return runesToGenerate != null && runesToGenerate.Count > 0; }
    }

    /// <summary>
    /// Callers check hasRunesForGeneration first; the list is null when the level has no guide
    /// goal.
    /// </summary>
    public GemData PopRuneForGeneration()
    {
        return runesToGenerate.Pop();
    }

    public void PushRuneForGeneration(GemData gem)
    {
        runesToGenerate.Add(gem);
    }

    public bool hasBirdForGeneration
    {
        get { return birdsToGenerate != null && birdsToGenerate.Count > 0; }
    }

    public bool hasTimerBombForGeneration
    {
        get { return timerBombToGenerate != null && timerBombToGenerate.Count > 0; }
    }

    /// <summary>
    /// Reads the level's conditions directly, so this holds even when the bird queue is empty or
    /// was never created.
    /// </summary>
    public bool needBirdContentGeneration
    {
        get
        {
            return (levelLib.FindCondition(LevelConditionType.BIRD) != null ||
                    levelLib.FindCondition(LevelConditionType.COLOR_BIRD) != null);
        }
    }

    public bool needTimerBombsContentGeneration
    {
        get { return hasTimerBombs; }
    }

    private int timerBombAppearTurnsInterval;

    private int timerBombsDestroyed;

    public int TimerBombsDestroyed
    {
        get { return timerBombsDestroyed; }
    }

    private List<GemData> timerBombs;

    /// <summary>
    /// Returns the first bomb whose countdown is at or below zero, or null when none has run out.
    /// </summary>
    public GemData getAnyExpiredTimerBomb()
    {
        if (timerBombs == null)
        {
            return null;
        }

        foreach (var bomb in timerBombs)
        {
            if (bomb.turnsTillExplosion <= 0)
            {
                return bomb;
            }
        }

        return null;
    }

    /// <summary>
    /// Puts every live bomb back to the level's full countdown, for example after the player is
    /// given another chance.
    /// </summary>
    public void restoreTimerBombs()
    {
        if (timerBombs == null)
            return;

        foreach (var bomb in timerBombs)
        {
            bomb.turnsTillExplosion = levelLib.timerBombTurnsCount;
        }
    }

    /// <summary>
    /// Unlike TestTimerBombGoalDone, this needs a timer bomb condition to exist.
    /// </summary>
    public bool chekTimerBombConditionDone()
    {
        return timerBombsDestroyed >= timerBombCondition.value;
    }


    public GemData PopBirdForGeneration()
    {
        return birdsToGenerate.Pop();
    }

    /// <summary>
    /// Picks a random allowed color and creates a new timer bomb; it does not take one from
    /// timerBombToGenerate.
    /// </summary>
    public GemData PopTimerBombForGeneration()
    {
        var color = altColors != null ? altColors.GetRandomElement() : levelLib.colors.GetRandomElement();
        return PopTimerBombForGenerationByColor(ColorLibrary.instance.GetItem(color));
    }

    public void PushBirdForGeneration(GemData gem)
    {
        birdsToGenerate.Add(gem);
    }

    /// <summary>
    /// Unlike the other Push methods, this does not return the gem to a queue: the bomb leaves the
    /// live list and is cleaned up without counting toward the goal.
    /// </summary>
    public void PushTimerBombForGeneration(GemData gem)
    {
        timerBombs.RemoveAt(timerBombs.IndexOf(gem));
        gem.Cleanup();
    }

    //!timer bomb is DIED here
    public void onTimerBombTransformedOut(GemData gem)
    {
        // The gem must be in timerBombs; removing it here and then counting it keeps
        // timerBombsDestroyed in step with the bombs that leave the board this way.
        timerBombs.RemoveAt(timerBombs.IndexOf(gem));
        notifyTimerBombIsDestroyed();
    }

    public List<GemData> TimerBombs
    {
        get { return timerBombs; }
        set { timerBombs = value; }
    }

    private int nextTimerBombTurnsCount;

    /// <summary>
    /// Bombs created by GenerateNewGem have the skip flag set, so their first call only clears the
    /// flag.
    /// </summary>
    public void DecrementTimerBombsTurns(int delta = 1)
    {
        if (timerBombs == null)
        {
            return;
        }

        foreach (var bomb in timerBombs)
        {
            // No clamp is applied: counters may go below zero, and the expiry checks use <= 0. A bomb
            // dropped in this turn starts counting on the next.
            if (bomb.skipNextturnsTillExplosionUpdate)
                bomb.skipNextturnsTillExplosionUpdate = false;
            else
                bomb.turnsTillExplosion -= delta;
        }
    }


    public bool hasExpiredTimerBombs()
    {
        if (timerBombs == null)
        {
            return false;
        }

        foreach (var bomb in timerBombs)
        {
            if (bomb.turnsTillExplosion <= 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Every call adds one toward the timer bomb goal and then notifies the listener if one is set.
    /// </summary>
    public void notifyTimerBombIsDestroyed()
    {
        timerBombsDestroyed++;
        if (onTimerBombCollectedCountChange != null)
        {
            onTimerBombCollectedCountChange();
        }
    }

    /// <summary>
    /// Searches from the end of the queue for a bird whose color is the same object as the
    /// requested one.
    /// </summary>
    public GemData PopBirdForGenerationByColor(ColorLibItem color)
    {
        GemData item = null;
        for (int i = birdsToGenerate.Count - 1; i >= 0; i--)
        {
            if (birdsToGenerate[i].color == color)
            {
                item = birdsToGenerate[i];
                break;
            }
        }

        if (item != null)
        {
            birdsToGenerate.Remove(item);
        }
        else if (levelLib.FindCondition(LevelConditionType.BIRD) != null)
        {
            item = birdsToGenerate.Pop();
            item.ChangeColor(color);
        }
        else
        {
        }

        return item;
    }

    /// <summary>
    /// Returns null when no queued rune has this gem id; the queue is left unchanged in that case.
    /// </summary>
    public GemData PopRuneForGenerationByID(int gemID)
    {
        GemData item = null;
        for (int i = runesToGenerate.Count - 1; i >= 0; i--)
        {
            if (runesToGenerate[i].libItem.id == gemID)
            {
                item = runesToGenerate[i];
                break;
            }
        }

        if (item != null)
        {
            runesToGenerate.Remove(item);
        }

        return item;
    }


    public bool hasCoinsForGeneration
    {
        get { return coinsToGenerate != null && coinsToGenerate.Count > 0; }
    }

    public GemData PopCoinForGeneration()
    {
        return coinsToGenerate.Pop();
    }

    public void PushCoinForGeneration(GemData gem)
    {
        coinsToGenerate.Add(gem);
    }


    public bool hasClewForGeneration
    {
        get { return clewsToGenerate != null && clewsToGenerate.Count > 0; }
    }

    public GemData PopClewForGeneration()
    {
        return clewsToGenerate.Pop();
    }

    public void PushClewForGeneration(GemData gem)
    {
        clewsToGenerate.Add(gem);
    }


    /// <summary>
    /// True while one color bomb is waiting to be handed out.
    /// </summary>
    public bool hasColorBombsForGeneration
    {
        get { return colorBombToGenerate != null; }
    }

    /// <summary>
    /// True if the level generates movable garbage or the board starts with a cell for it.
    /// </summary>
    public bool hasMovableGarbage
    {
        get
        {
            return levelLib.isGenerateMovableGarbage || levelLib.HasGeneratorID(LevelLibItem.ID_MOVABLE_GARBAGE_GENERATOR) ||
                   cells.hasMovableGarbageStartPosition;
        }
    }

    public bool hasAntilineGarbage
    {
        get
        {
            return levelLib.HasGeneratorID(LevelLibItem.ID_ANTILINE_GARBAGE_GENERATOR) ||
                   cells.hasAntilineGarbageStartPosition;
        }
    }


    public GemData PopColorBombForGeneration()
    {
        var result = colorBombToGenerate;
        colorBombToGenerate = null;
        return result;
    }

    public void PushColorBombForGeneration(GemData gem)
    {
        colorBombToGenerate = gem;
    }


    // returned value in seconds
    public int GetLeftTime(int stamp)
    {
        // Example: timeLeft 60 with a stamp taken at 1000 and stamp 1015 passed in gives 45; when
        // the timer is stopped (stamp 0) the stored 60 is returned unchanged.
        var leftTime = Mathf.Max(0, timeLeft - (timeLeftStamp == 0 ? 0 : stamp - timeLeftStamp));
        return Mathf.CeilToInt(leftTime);
    }

    /// <summary>
    /// Adding time folds the elapsed time into timeLeft first, so the stamp can move to now without
    /// losing or double-counting time.
    /// </summary>
    public void ForcedAddTime(int count, bool allowRestartTimer = false)
    {
        var curStamp = PFExtension.GetTimestamp();
        var leftTime = Mathf.Max(0, timeLeft - (timeLeftStamp == 0 ? 0 : curStamp - timeLeftStamp));
        // An expired timer is only refilled when allowRestartTimer is set; otherwise the call does
        // nothing.
        if (leftTime == 0 && !allowRestartTimer)
        {
            return;
        }

        timeLeft = leftTime + count;
        // A stopped timer stays stopped unless a restart was asked for, in which case it starts
        // running from now.
        if (timeLeftStamp != 0 || allowRestartTimer)
        {
            timeLeftStamp = curStamp;
        }

        // The panel is refreshed at once so the displayed time matches the new value.
        var restrictionPanel = UnityEngine.Object.FindObjectOfType<RestrictionPanelController>();
        restrictionPanel.ForcedUpdateTime();
    }

    public void RemoveRuneGem(GemData gem)
    {
        // The gem's id must be a key of runeCountsToCollect, and the level must have a guide goal,
        // otherwise the dictionary lookup fails.
        var rune_count = runeCountsToCollect[gem.libItem.id];
        if (rune_count > 0)
            runeCountsToCollect[gem.libItem.id] = rune_count - 1;

        gems.RemoveGem(gem);
        if (onDropDownCountChange != null)
        {
            onDropDownCountChange();
        }
    }

    public void RemoveBirdGem(GemData gem)
    {
        // A color-bird goal counts per color; otherwise the plain bird counter is used. Both stop
        // at zero, so extra birds do not push counts negative.
        if (colorBirdCondition != null)
        {
            int value = colorBirdCountsToCollect[gem.color.id];
            if (value > 0)
            {
                colorBirdCountsToCollect[gem.color.id] = value - 1;
            }
        }
        else if (birdCountToCollect > 0)
        {
            birdCountToCollect--;
        }

        gems.RemoveGem(gem);
        if (onBirdCollectedCountChange != null)
        {
            onBirdCollectedCountChange();
        }
    }


    /// <summary>
    /// Each call returns exactly one gem, taking the first case that applies in this order: bird,
    /// rune, timer bomb, coin, clew, color bomb, movable garbage, antiline garbage, then a plain
    /// colored gem.
    /// </summary>
    public GemData GenerateNewGem()
    {
        var canGenerateRune = runeAppearTurnsInterval >= nextRuneTurnsCount;
        var canGenerateBird = birdAppearTurnsInterval >= nextBirdTurnsCount;


        var canGenerateTimerBomb = timerBombAppearTurnsInterval >= nextTimerBombTurnsCount;

        // bırd için
        if (hasBirdForGeneration && canGenerateBird)
        {
            nextBirdTurnsCount = UnityEngine.Random.Range(1, Controls.instance.birdAppearTurnsMaxInterval);
            birdAppearTurnsInterval = 0;
            return PopBirdForGeneration();
        }

        // rune için
        if (hasRunesForGeneration && canGenerateRune)
        {
            nextRuneTurnsCount = UnityEngine.Random.Range(1, Controls.instance.runeAppearTurnsMaxInterval);
            runeAppearTurnsInterval = 0;
            return PopRuneForGeneration();
        }


        // timer bomb için
        if (levelLib.generateTimerBombs && canGenerateTimerBomb)
        {
            nextTimerBombTurnsCount = UnityEngine.Random.Range(1, levelLib.timerBombMaxInterval);
            timerBombAppearTurnsInterval = 0;
            var timerBomb = PopTimerBombForGeneration();
            // The skip flag makes DecrementTimerBombsTurns leave this bomb's countdown alone on
            // its first call.
            timerBomb.skipNextturnsTillExplosionUpdate = true;
            timerBomb.isPregenerated = false;
            return timerBomb;
        }


        // A coin or clew is only handed out when none of that kind is on the board, so at most one
        // sits on the board at a time from these queues.
        if (hasCoinsForGeneration && gems.coinCount == 0)
        {
            return PopCoinForGeneration();
        }

        if (hasClewForGeneration && gems.clewCount == 0)
        {
            return PopClewForGeneration();
        }

        if (hasColorBombsForGeneration)
        {
            return PopColorBombForGeneration();
        }

        // Controls decides first, and the gem is only made if the level allows movable garbage; a
        // yes from Controls on a level without it falls through.
        if (Controls.instance.GenerateMovableGarbageGenerationDecision())
        {
            if (levelLib.HasGeneratorID(LevelLibItem.ID_MOVABLE_GARBAGE_GENERATOR) || levelLib.isGenerateMovableGarbage)
            {
                var newgem = new GemData();
                newgem.LoadMovableGarbage();
                return newgem;
            }
        }

        if (Controls.instance.GenerateAntilineGarbageGenerationDecision() &&
            levelLib.HasGeneratorID(LevelLibItem.ID_ANTILINE_GARBAGE_GENERATOR))
        {
            var newgem = new GemData();
            newgem.LoadAntilineGarbage();
            return newgem;
        }


        var gem = new GemData();
        var colorID = altColors != null ? altColors.GetRandomElement() : levelLib.colors.GetRandomElement();
        var generateExtraTime = true;
        // Extra-time gems are never made on turn-based levels, or once every condition and the
        // score goal are met; otherwise Controls decides.
        if ((CheckAllCondition() && TestScoreGoalDone()) || levelLib.restriction.isTurnType)
        {
            generateExtraTime = false;
        }
        else
        {
            generateExtraTime = Controls.instance.GenerateExtraTimeGenerationDecision();
        }

        gem.LoadSimple(ColorLibrary.instance.GetItem(colorID), generateExtraTime);
        return gem;
    }

    public void StartTimer()
    {
        // While PlayPanel.isFreezeTime is set the stamp is not taken, so the timer stays stopped.
        if (!PlayPanel.isFreezeTime)
        {
            timeLeftStamp = PFExtension.GetTimestamp();
        }
    }

    public void StopTimer()
    {
        // Folds the elapsed time into timeLeft and clears the stamp, so later reads return this
        // frozen value until StartTimer runs again.
        timeLeft = Mathf.Max(0, timeLeft - (timeLeftStamp == 0 ? 0 : PFExtension.GetTimestamp() - timeLeftStamp));
        timeLeftStamp = 0;
    }

    /// <summary>
    /// A level with no conditions is complete only when the moves or time run out; otherwise every
    /// condition must be met.
    /// </summary>
    public bool TestConditionComplete(int stamp)
    {
        if (levelLib.conditions.allConditions.Count == 0)
        {
            return TestOutOfMoves(stamp);
        }

        else
        {
            return CheckAllCondition();
        }
    }

    /// <summary>
    /// Starts at true and ANDs in each goal the level has; goals that are absent do not block, and
    /// after the first false the &amp;&amp; skips the later tests.
    /// </summary>
    public bool CheckAllCondition()
    {
        var isTestConditionComplete = true;

        if (shellCondition != null)
        {
            isTestConditionComplete = isTestConditionComplete && TestShellGoalDone();
        }

        if (guideCondition != null)
        {
            isTestConditionComplete = isTestConditionComplete && TestGuideGoalDone();
        }

        if (colorCondition != null)
        {
            isTestConditionComplete = isTestConditionComplete && TestColorConditionComplete();
        }

        if (birdCondition != null)
        {
            isTestConditionComplete = isTestConditionComplete && TestBirdGoalDone();
        }

        if (colorBirdCondition != null)
        {
            isTestConditionComplete = isTestConditionComplete && TestColorBirdGoalDone();
        }

        if (timerBombCondition != null)
        {
            isTestConditionComplete = isTestConditionComplete && TestTimerBombGoalDone();
        }

        return isTestConditionComplete;
    }


    /// <summary>
    /// True if the level generates timer bombs or the cells or gems start with any.
    /// </summary>
    public bool hasTimerBombs
    {
        get { return levelLib.generateTimerBombs || cells.hasTimerBombsStartPositions || gems.hasTimerBombsStartPositions; }
    }

    /// <summary>
    /// The lookup needs a guide goal and an id that is part of it.
    /// </summary>
    public int GetRuneCountToCollect(GemLibItem gem)
    {
        return runeCountsToCollect[gem.id];
    }

    public int GetTotalRuneCountToCollect()
    {
        return GetTotalCollectedCount(runeCountsToCollect);
    }

    public int GetColorCountToCollect(ColorLibItem color)
    {
        return colorCountsToCollect[color.id];
    }

    public int GetTotalColorCountToCollect()
    {
        return GetTotalCollectedCount(colorCountsToCollect);
    }

    public int GetColorBirdCountToCollect(ColorLibItem color)
    {
        return colorBirdCountsToCollect[color.id];
    }

    public int GetTotalColorBirdCountToCollect()
    {
        return GetTotalCollectedCount(colorBirdCountsToCollect);
    }

    /// <summary>
    /// Also true when the level has no timer bomb goal.
    /// </summary>
    public bool TestTimerBombGoalDone()
    {
        return timerBombCondition == null || !(timerBombsDestroyed < timerBombCondition.value);
    }

    public int CalculateTimerBombRemainingCount()
    {
        // Goes negative if more bombs are destroyed than the goal asks for.
        return timerBombCondition.value - timerBombsDestroyed;
    }

    /// <summary>
    /// Every new bomb starts with the level's full countdown and joins the live list, where
    /// DecrementTimerBombsTurns and the expiry checks find it.
    /// </summary>
    public GemData PopTimerBombForGenerationByColor(ColorLibItem color)
    {
        var item = new GemData();
        item.LoadTimerBomb(color);
        item.turnsTillExplosion = levelLib.timerBombTurnsCount;

        timerBombs.Add(item);

        return item;
    }

    public bool CheckOutOfTurns()
    {
        return TestOutOfTurns();
    }

    /// <summary>
    /// Only the turn count is checked, whatever the level's restriction type.
    /// </summary>
    private bool TestOutOfTurns()
    {
        return turnLeftCount == 0;
    }

    public bool CheckOutOfMoves(int stamp)
    {
        return TestOutOfMoves(stamp);
    }

    /// <summary>
    /// An empty dictionary also counts as complete.
    /// </summary>
    public bool TestColorConditionComplete()
    {
        foreach (var value in colorCountsToCollect.Values)
        {
            if (value > 0)
            {
                return false;
            }
        }

        return true;
    }

    public int CalculateColorRemainingCount()
    {
        int count = 0;
        foreach (var value in colorCountsToCollect.Values)
        {
            count += value;
        }

        return count;
    }

    /// <summary>
    /// Sums the remaining counts: {1:3, 2:0, 5:2} gives 5.
    /// </summary>
    public int GetTotalCollectedCount(Dictionary<int, int> dict)
    {
        int count = 0;
        foreach (var value in dict.Values)
        {
            count += value;
        }

        return count;
    }

    public bool TestScoreGoalDone()
    {
        // The score goal is the first entry of gradingPoints.
        return score >= levelLib.gradingPoints[0];
    }

    /// <summary>
    /// Turn levels notify the move listener; time levels only zero timeLeft, and a running timer
    /// then reads 0 on the next check.
    /// </summary>
    public void SetCounterToZero()
    {
        if (levelLib.restriction.isTurnType)
        {
            turnLeftCount = 0;
            OnMoveCountChange.Invoke(turnLeftCount);
        }
        else
        {
            timeLeft = 0;
        }
    }

    private bool TestOutOfMoves(int stamp)
    {
        if (levelLib.restriction.isTurnType)
        {
            return turnLeftCount == 0;
        }
        else
        {
            return GetLeftTime(stamp) == 0;
        }
    }

    public bool TestVictory(int stamp)
    {
        return TestConditionComplete(stamp) && TestScoreGoalDone();
    }

    /// <summary>
    /// Expects Load to have run for the same level first: the queues and goal dictionaries it
    /// created decide what is restored.
    /// </summary>
    public void RestoreFromSave(LevelDataSaver save, Action callback)
    {
        score = save.score;
        currentScore = save.currentScore;
        restrictionIsBoosted = save.restrictionIsBoosted;
        nextRuneTurnsCount = save.nextRuneTurnsCount;
        runeAppearTurnsInterval = save.runeAppearTurnsInterval;
        nextBirdTurnsCount = save.nextBirdTurnsCount;
        birdAppearTurnsInterval = save.birdAppearTurnsInterval;
        timerBombAppearTurnsInterval = save.timerBombAppearTurnsInterval;
        timerBombsDestroyed = save.timerBombDestroed;
        nextTimerBombTurnsCount = save.nextTimerBombTurnsCount;
        // The timer bomb listener is told first so it shows the restored destroyed count.
        if (hasTimerBombs && onTimerBombCollectedCountChange != null)
        {
            onTimerBombCollectedCountChange();
        }

        // Only queues that Load created are refilled; the color bomb and the timer bomb queues are
        // not part of the save.
        TryRestoreSpecialGems(clewsToGenerate, save.clewsToGenerate);
        TryRestoreSpecialGems(coinsToGenerate, save.coinsToGenerate);
        TryRestoreSpecialGems(runesToGenerate, save.runeToGenerate);
        TryRestoreSpecialGems(birdsToGenerate, save.birdToGenerate);


        if (levelLib.restriction.isTurnType)
        {
            turnLeftCount = save.turnLeftCount;
            OnMoveCountChange.Invoke(turnLeftCount);
        }
        else
        {
            timeLeft = save.timeLeft;
            // The timer starts running from now with the saved remaining time.
            timeLeftStamp = PFExtension.GetTimestamp();
        }

        cells.RestoreFromSave(save);
        RestoreConditions(save);
        gems.RestoreFromSave(save);
        callback.Invoke();
    }

    private void TryRestoreSpecialGems(List<GemData> targetArray, GemListDataSaver savedGemDataList)
    {
        // Returns without change if either list is missing, so a level that lacks a feature keeps
        // its null queue.
        if (targetArray == null || savedGemDataList == null)
        {
            return;
        }

        // The queue built by Load is replaced entirely by the saved gems.
        targetArray.Clear();
        foreach (var gemSaver in savedGemDataList.saveList)
        {
            var gem = new GemData();
            gem.RestoreFromSave(gemSaver);
            targetArray.Add(gem);
        }
    }

    private void RestoreConditions(LevelDataSaver save)
    {
        // Copies of the saved dictionaries replace the loaded ones only for goals this level
        // actually has, so the save can be restored again.
        if (colorCountsToCollect != null)
            colorCountsToCollect = new Dictionary<int, int>(save.colorCountsToCollect);
        if (runeCountsToCollect != null)
            runeCountsToCollect = new Dictionary<int, int>(save.runeCountsToCollect);
        if (colorBirdCountsToCollect != null)
            colorBirdCountsToCollect = new Dictionary<int, int>(save.colorBirdCountToCollect);

        // Restored for every level, since the plain bird goal has no dictionary to check.
        birdCountToCollect = save.birdCountToCollect;
    }

    public LevelDataSaver CreateSave()
    {
        LevelDataSaver save = new LevelDataSaver();

        save.currentScore = currentScore;
        save.restrictionIsBoosted = restrictionIsBoosted;
        save.nextRuneTurnsCount = nextRuneTurnsCount;
        save.runeAppearTurnsInterval = runeAppearTurnsInterval;
        save.nextBirdTurnsCount = nextBirdTurnsCount;
        save.nextTimerBombTurnsCount = nextTimerBombTurnsCount;
        save.timerBombAppearTurnsInterval = timerBombAppearTurnsInterval;
        save.timerBombDestroed = timerBombsDestroyed;
        save.birdAppearTurnsInterval = birdAppearTurnsInterval;

        if (coinsToGenerate != null)
        {
            save.SaveCoins(coinsToGenerate);
        }

        if (clewsToGenerate != null)
        {
            save.SaveClews(clewsToGenerate);
        }

        if (runesToGenerate != null)
        {
            save.SaveRunes(runesToGenerate);
        }

        if (birdsToGenerate != null)
        {
            save.saveBirds(birdsToGenerate);
        }

        save.score = score;
        save.turnLeftCount = turnLeftCount;
        // The remaining time is computed at save time: timeLeft 60 with 15 elapsed is saved as 45,
        // and RestoreFromSave resumes from there.
        save.timeLeft = Mathf.Max(0, timeLeft - (timeLeftStamp == 0 ? 0 : PFExtension.GetTimestamp() - timeLeftStamp));
        save.SaveGems(gems.list);
        save.SaveCells(cells.list);
        save.cells.shellCount = cells.shellCount;
        save.gems.runeCount = gems.runeCount;
        save.gems.coinCount = gems.coinCount;
        save.gems.clewCount = gems.clewCount;
        save.gems.birdCount = gems.birdCount;
        save.gems.timerBombCount = gems.timerBombCount;

        if (colorCountsToCollect != null)
            save.saveColorCounts(colorCountsToCollect);
        if (runeCountsToCollect != null)
            save.saveRuneCounts(runeCountsToCollect);
        if (colorBirdCountsToCollect != null)
            save.saveColorBirdCounts(colorBirdCountsToCollect);
        save.birdCountToCollect = birdCountToCollect;

        return save;
    }


    /// <summary>
    /// The flag is set for any boost, even one that matches neither group below and so changes
    /// nothing else.
    /// </summary>
    public void ApplyRestrictionBoost(BoostLibItem boost, int count)
    {
        restrictionIsBoosted = true;

        if (boost.isAdditionalTimeAfterLose || boost.isAddTimeByFriendBoost || boost.isAddTimePlatformBoost)
        {
            // Time boosts are allowed to restart an expired timer, unlike a plain ForcedAddTime
            // call.
            ForcedAddTime(count, true);
        }
        else if (boost.isAdditionalTurnsAfterLose || boost.isAddTurnBoost || boost.isAddTurnByFriendBoost ||
                 boost.isAddTurnPlatformBoost || boost.isAdditionalTurnsByNotify)
        {
            ForcedAddTurns(count);
        }
    }

    public bool TestPlayerCanMakeMoves(int stamp)
    {
        return !TestOutOfMoves(stamp);
    }

    public bool TestShellGoalDone()
    {
        return !cells.hasShell;
    }

    public int GetShellRemainingCount()
    {
        return cells.shellCount;
    }

    public bool TestGuideGoalDone()
    {
        // The goal is met only when no rune is still waiting to be handed out and none is left on
        // the board.
        return runesToGenerate.Count == 0 && gems.runeCount == 0;
    }

    public int CalculateGuideRemainingCount()
    {
        return runesToGenerate.Count + gems.runeCount;
    }

    public bool TestBirdGoalDone()
    {
        // Uses the counter that RemoveBirdGem decrements, not the queue.
        return birdCountToCollect == 0;
    }

    public int GetBirdRemainingCount()
    {
        return birdCountToCollect;
    }

    public bool TestColorBirdGoalDone()
    {
        // Counts birds still queued plus those on the board, so it falls as birds are removed.
        return birdsToGenerate.Count == 0 && gems.birdCount == 0;
    }

    public int CalculateColorBirdRemainingCount()
    {
        return birdsToGenerate.Count + gems.birdCount;
    }

    /// <summary>
    /// Passing null lifts the restriction, and colors come from levelLib.colors again.
    /// </summary>
    public void SetProhibitedColor(ColorLibItem color)
    {
        if (color != null)
        {
            altColors = levelLib.colors;
            altColors.Remove(color.id);
        }
        else
        {
            altColors = null;
        }
    }

    /// <summary>
    /// Unlike DecrementTurnCount, there is no upper clamp or null check on the listener.
    /// </summary>
    private void ForcedAddTurns(int count)
    {
        turnLeftCount += count;
        OnMoveCountChange.Invoke(turnLeftCount);
    }

    public bool ChckOutOfMoves(int stamp)
    {
        return TestOutOfMoves(stamp);
    }

    public int GetBirdTotalCount()
    {
        return birdTotalCount;
    }

    /// <summary>
    /// Stops the timer before the gems go so timeLeft holds the remaining time; afterwards levelLib
    /// is null, so any method that reads the level needs a new Load first.
    /// </summary>
    public void Clear()
    {
        // Cleans up every gem in a list and returns null, so each queue field is both released and
        // reset in one assignment.
        System.Func<List<GemData>, List<GemData>> cleanAndNull = (list) =>
        {
            if (list != null)
                foreach (var g in list)
                    g.Cleanup();
            return null;
        };
        StopTimer();
        nextRuneTurnsCount = 0;
        runeAppearTurnsInterval = 0;
        nextBirdTurnsCount = 0;
        birdAppearTurnsInterval = 0;
        currentScore = 0;
        nextTimerBombTurnsCount = 0;

        cells.Clear();
        gems.Clear();

        runesToGenerate = cleanAndNull(runesToGenerate);
        clewsToGenerate = cleanAndNull(clewsToGenerate);
        coinsToGenerate = cleanAndNull(coinsToGenerate);
        birdsToGenerate = cleanAndNull(birdsToGenerate);

        birdCountToCollect = 0;

        if (colorBombToGenerate != null)
        {
            colorBombToGenerate.Cleanup();
            colorBombToGenerate = null;
        }

        levelLib = null;
        timerBombAppearTurnsInterval = 0;
        timerBombCondition = null;
        timerBombsDestroyed = 0;

        timerBombs = cleanAndNull(timerBombs);
    }
}
