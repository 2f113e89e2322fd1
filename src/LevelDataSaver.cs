/*
 * Gathers a level's state into one object: the save methods wrap gem and cell lists in
 * GemListDataSaver and CellListDataSaver, while the counters are public fields with no setter
 * method here, so they are assigned directly.
 */
using System.Collections.Generic;

/// <summary>
/// Snapshot of a level in play, made by LevelData.CreateSave and read back by RestoreFromSave: the
/// board, the counters and the pieces still to be generated. The goal dictionaries are copies.
/// </summary>
public class LevelDataSaver
{
	public GemListDataSaver gems;
	public CellListDataSaver cells;

	public int score;
	public int currentScore;
	public bool restrictionIsBoosted;
	public int nextRuneTurnsCount;
	public int runeAppearTurnsInterval;
	public int nextBirdTurnsCount;
	public int birdAppearTurnsInterval;
	public int timerBombAppearTurnsInterval;
	public int timerBombDestroed;
	public int nextTimerBombTurnsCount;
	public int turnLeftCount;
	public int timeLeft;
	public int birdCountToCollect;

	/// <summary>
	/// Each of these stays null until its save method runs; nothing here fills it by default.
	/// </summary>
	public GemListDataSaver clewsToGenerate;
	public GemListDataSaver coinsToGenerate;
	public GemListDataSaver runeToGenerate;
	public GemListDataSaver birdToGenerate;

	public Dictionary<int, int> colorCountsToCollect;
	public Dictionary<int, int> runeCountsToCollect;
	public Dictionary<int, int> colorBirdCountToCollect;

	public void SaveGems(List<GemData> list)
	{
		// Calling this again replaces the earlier gem snapshot instead of adding to it.
		gems = new GemListDataSaver(list);
	}

	public void SaveCells(List<CellData> list)
	{
		cells = new CellListDataSaver(list);
	}

	public void SaveCoins(List<GemData> list)
	{
		coinsToGenerate = new GemListDataSaver(list);
	}

	public void SaveClews(List<GemData> list)
	{
		clewsToGenerate = new GemListDataSaver(list);
	}

	public void SaveRunes(List<GemData> list)
	{
		runeToGenerate = new GemListDataSaver(list);
	}

	public void saveBirds(List<GemData> list)
	{
		birdToGenerate = new GemListDataSaver(list);
	}

	public void saveColorCounts(Dictionary<int, int> counts)
	{
		// The copy constructor throws on a null counts, and it keeps later changes to the live
		// dictionary out of the snapshot.
		colorCountsToCollect = new Dictionary<int, int>(counts);
	}

	public void saveRuneCounts(Dictionary<int, int> counts)
	{
		runeCountsToCollect = new Dictionary<int, int>(counts);
	}

	public void saveColorBirdCounts(Dictionary<int, int> counts)
	{
		colorBirdCountToCollect = new Dictionary<int, int>(counts);
	}
}
