/*
 * Tracks the player's per-level records keyed by level id, plus two progress pointers,
 * currentLevel and lastPassedLevel. Load builds records from a server array and then derives the
 * pointers from the level library, while LoadFromSave takes the pointers straight from the save.
 * AddCompletionResult merges a result and moves currentLevel forward when the current level is
 * finished. Star totals and a map's current level are computed from the records together with the
 * level, zone and map libraries. ToJson pairs with LoadFromSave, and ToAuthorizeJson writes the
 * same records as a compact array under other key names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using LevelLibraryData;

public class LevelStatisticsData
{
    /// <summary>
    /// Before any load, play starts at level 1 with no passed level (0).
    /// </summary>
    public LevelStatisticsData() {
        currentLevel = 1;
    }

    public int currentLevel {
        get;
        private set;
    }

    public int lastPassedLevel {
        get;
        private set;
    }

    /// <summary>
    /// Load inserts with Add, so a duplicate id in its source throws. LoadFromSave uses the
    /// indexer, so a repeated key replaces the earlier record.
    /// </summary>
    public Dictionary<int, CompletedLevelStatisticsStruct> dict = new Dictionary<int, CompletedLevelStatisticsStruct>();

    /// <summary>
    /// The dict is not cleared first. Entries whose level is 0 are skipped.
    /// </summary>
    public void Load(JToken source)
    {
        foreach (JToken levelStatisticToken in source)
        {
            CompletedLevelStatisticsStruct statistics = new CompletedLevelStatisticsStruct();
            statistics.Load(levelStatisticToken);
            if (statistics.level != 0)
                dict.Add(statistics.level, statistics);
        }

        LoadLastPassedAndCurrentLevels();
    }

    public void LoadFromSave(JToken source)
    {     
        currentLevel = Convert.ToInt32(source["currentLevel"]);

        lastPassedLevel = Convert.ToInt32(source["lastPassedLevel"]);

        // lastData is parsed again from its text. Its keys are level ids as strings, as ToJson
        // writes them.
        JObject lastData = JObject.Parse(source["lastData"].ToString());
        foreach (KeyValuePair<string, JToken> kvp in lastData)
        {
            int key = Convert.ToInt32(kvp.Key);
            CompletedLevelStatisticsStruct statistics = new CompletedLevelStatisticsStruct();
            statistics.LoadFromSave(kvp.Value);

            dict[key] = statistics;
        }
    }

    /// <summary>
    /// lastPassedLevel becomes the completed usual-type level with the highest dotID; levels
    /// missing from the library or of another type are ignored. currentLevel is the usual level at
    /// the next dotID, falling back to the usual level at the same dotID and then to
    /// lastPassedLevel. For example, completed usual levels at dotIDs 3 and 7 give the dotID 7
    /// level as passed and the dotID 8 level as current.
    /// </summary>
    private void LoadLastPassedAndCurrentLevels()
    {
        lastPassedLevel = 0;
        foreach (int levelID in dict.Keys)
        {
            LevelLibItem item = LevelLibrary.instance.GetItem(levelID);
            if (item == null)
            {
                Debug.Log("Level is null. ID: " + levelID);
                continue;
            }
            if (!item.isUsualType)
                continue;
            // A value of 0 means none yet, so the first eligible level seeds the comparison.
            if (lastPassedLevel == 0 || item.dotID > LevelLibrary.instance.GetItem(lastPassedLevel).dotID)
                lastPassedLevel = levelID;
        }

        if (lastPassedLevel == 0)
        {
            currentLevel = 1;
        }
        else
        {
            LevelLibItem curLevelItem = LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, LevelLibrary.instance.GetItem(lastPassedLevel).dotID + 1);
            currentLevel = (curLevelItem != null) ? curLevelItem.id : 0;

            if (currentLevel == 0)
            {
                LevelLibItem lastLevelItem = LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, LevelLibrary.instance.GetItem(lastPassedLevel).dotID);
                currentLevel = (lastLevelItem != null) ? lastLevelItem.id : lastPassedLevel;
            }
        }
    }

    /// <summary>
    /// Walks the map's zones in order, with each zone's levels sorted by dotID, and reads records
    /// through UserData.instance.levelStatistics. If the first level visited has no record, it is
    /// returned at once. Otherwise the walk tracks the highest-dotID completed level and returns
    /// the first uncompleted level exactly one dotID past it, or that completed level when none
    /// follows. For example, levels at dotIDs 1, 2 and 3 with the first two done return the dotID 3
    /// level.
    /// </summary>
    public LevelLibItem GetCurrentLevelForMap(int mapID)
    {
        MapLibItem mapLibItem = MapLibrary.instance.GetItem(mapID);
        LevelLibItem selectedLevel = null;

        foreach (int zoneID in mapLibItem.zones)
        {
            ZoneLibItem item = ZoneLibrary.instance.GetItem(zoneID);
            List<int> list = new List<int>(item.levels);
            // Sorts ascending by dotID.
            list.Sort((int a, int b) => {
                var lvl1 = LevelLibrary.instance.GetItem(a);
                var lvl2 = LevelLibrary.instance.GetItem(b);
                return lvl1.dotID - lvl2.dotID;
            });
            foreach (int levelID in list)
            {
                LevelLibItem levelLibItem = LevelLibrary.instance.GetItem(levelID);
                if (selectedLevel == null)
                {
                    if (UserData.instance.levelStatistics.GetStatistics(levelLibItem.id) == null)
                        return levelLibItem;
                    else
                        selectedLevel = levelLibItem;
                }

                if (levelLibItem.dotID >= selectedLevel.dotID)
                {
                    if (UserData.instance.levelStatistics.GetStatistics(levelLibItem.id) != null)
                        selectedLevel = levelLibItem;
                    else if (selectedLevel.dotID + 1 == levelLibItem.dotID)
                        return levelLibItem;
                }
            }
        }

        return selectedLevel;
    }

    public CompletedLevelStatisticsStruct GetStatistics(int level)
    {
        if (dict.ContainsKey(level))
            return dict[level];
        return null;
    }

    /// <summary>
    /// Only usual and bonus levels count. Ids missing from the library are skipped.
    /// </summary>
    public int GetTotalStarCount()
    {
        int result = 0;
        foreach (int key in dict.Keys)
        {
            LevelLibItem item = LevelLibrary.instance.GetItem(key);
            if (item == null)
                continue;
            if (!item.isUsualType && !item.isBonusType)
                continue;           
            CompletedLevelStatisticsStruct statistics = dict[item.id];
            
            result += statistics.bestStarCount;
        }
        return result;
    }

    /// <summary>
    /// Unlike GetTotalStarCount, this counts every recorded level listed in the map's zones,
    /// whatever its type.
    /// </summary>
    public int GetTotalStarCountForMap(int mapID)
    {
        int result = 0;
        MapLibItem currentMapLibItem = MapLibrary.instance.GetItem(mapID);
        foreach (int zoneID in currentMapLibItem.zones)
        {
            ZoneLibItem zoneLibItem = ZoneLibrary.instance.GetItem(zoneID);
            foreach (int levelID in zoneLibItem.levels)
            {
                if (dict.ContainsKey(levelID))
                {
                    CompletedLevelStatisticsStruct statistics = dict[levelID];
                    result += statistics.bestStarCount;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// A first completion creates the record, and later ones merge into it. The pointers move only
    /// when the finished level is currentLevel: it becomes lastPassedLevel, and currentLevel moves
    /// to the usual level at the next dotID or stays put if there is none. Replaying an older level
    /// leaves both pointers unchanged.
    /// </summary>
    public void AddCompletionResult(LevelLibItem level, int score)
    {
        CompletedLevelStatisticsStruct statistics = GetStatistics(level.id);
        if (statistics != null)
            statistics.AddCompletionResult(score);
        else
        {
            statistics = CompletedLevelStatisticsStruct.CreateNew(level.id, score);
            dict.Add(level.id, statistics);
        }

        if (level.id == currentLevel)
        {
            lastPassedLevel = currentLevel;

            LevelLibItem curLevelItem = LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, level.dotID + 1);
            currentLevel = (curLevelItem != null) ? curLevelItem.id : currentLevel;
        }
    }

    public JObject ToJson()
    {
        JObject json = new JObject();
        // A currentLevel of 0 is saved as 1.
        json.Add("currentLevel", currentLevel != 0 ? currentLevel : 1);
        json.Add("lastPassedLevel", lastPassedLevel != 0 ? lastPassedLevel : 0);
        JObject lastData = new JObject();
        foreach (KeyValuePair<int, CompletedLevelStatisticsStruct> kvp in dict)
        {
            lastData.Add(kvp.Key.ToString(), kvp.Value.ToJson());
        }
        json.Add("lastData", lastData);
        
        return json;
    }

    /// <summary>
    /// Writes the same records with the server's field names. Spaces and newline characters are
    /// stripped from the indented output to give a compact string; the values are all integers, so
    /// no data text is altered.
    /// </summary>
    public string ToAuthorizeJson()
    {
        JArray jArray = new JArray();
        foreach (KeyValuePair<int, CompletedLevelStatisticsStruct> kvp in dict)
        {
            JObject jO = new JObject();
            jO.Add("id", kvp.Key);
            jO.Add("point", kvp.Value.bestScore);
            jO.Add("count", kvp.Value.count);
            jO.Add("new_stars", kvp.Value.bestStarCount);
            jO.Add("stamp", kvp.Value.lastTimestamp);
            jArray.Add(jO);
        }

        string str = jArray.ToString();
        str = str.Replace(" ", string.Empty);
        str = str.Replace("\n", string.Empty);

        return str;
    }

}
