/*
 * Keeps one level's completion record: the level id, best score, star count derived from that best
 * score, number of completions and last completion time. CreateNew builds it on a first completion
 * and AddCompletionResult updates it on later ones. Load restores it from a positional server
 * array and recomputes stars through the level library, while LoadFromSave restores it from the
 * named object that ToJson writes and takes the stored star count as is.
 */
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;
using PFExtensions;

public class CompletedLevelStatisticsStruct
{
    public int level {
        get;
        private set;
    }

    public int bestScore {
        get;
        private set;
    }

    public int bestStarCount {
        get;
        private set;
    }

    public int count {
        get;
        private set;
    }

    public int lastTimestamp {
        get;
        private set;
    }
   
    public CompletedLevelStatisticsStruct()
    {        
    }

    /// <summary>
    /// Count starts at 1 because the record is made on a completion, and stars are derived only
    /// after bestScore is set, since UpdateBestStarCount reads it.
    /// </summary>
    public static CompletedLevelStatisticsStruct CreateNew(int level, int score)
    {
        CompletedLevelStatisticsStruct stats = new CompletedLevelStatisticsStruct();
        stats.level = level;
        stats.bestScore = score;
        stats.count = 1;
        stats.UpdateBestStarCount();
        stats.lastTimestamp = PFExtension.GetTimestamp();
        return stats;
    }

    /// <summary>
    /// The array order is fixed as [level, bestScore, count, lastTimestamp]. Stars are not in it,
    /// so they are derived. A level of 0 skips that step, and LevelStatisticsData.Load drops such
    /// entries.
    /// </summary>
    public void Load(JToken source)
    {
        level = (int)source[0];
        bestScore = (int)source[1];
        count = (int)source[2];       
        lastTimestamp = (int)source[3];

        if (level != 0)
            UpdateBestStarCount();
    }

    /// <summary>
    /// Unlike Load, the star count is taken from the save rather than recomputed from the level
    /// library.
    /// </summary>
    public void LoadFromSave(JToken source)
    {
        level = Convert.ToInt32(source["level"]);      
        bestScore = Convert.ToInt32(source["bestScore"]);
        bestStarCount = Convert.ToInt32(source["bestStarCount"]);
        count = Convert.ToInt32(source["count"]);
        lastTimestamp = Convert.ToInt32(source["lastTimestamp"]);        
    }

    /// <summary>
    /// When the library has no such level, only a log line is written and bestStarCount keeps its
    /// previous value, which is 0 for a new record.
    /// </summary>
    private void UpdateBestStarCount()
    {
        if (LevelLibrary.instance.GetItem(level) == null)
            Debug.Log("Level is null. ID: " + level);
        else
        {
            bestStarCount = LevelLibrary.instance.GetItem(level).GetCompleteStarsCount(bestScore);
        }
    }

    /// <summary>
    /// The best score only rises. For example, with a best of 1200, a score of 900 increments count
    /// and leaves the best at 1200. Stars are recomputed from bestScore on every call.
    /// </summary>
    public void AddCompletionResult(int score)
    {
        count++;
        if (score > bestScore)
            bestScore = score;
        lastTimestamp = PFExtension.GetTimestamp();
        UpdateBestStarCount();
    }

    /// <summary>
    /// These keys are the ones LoadFromSave reads back.
    /// </summary>
    public JObject ToJson()
    {
        JObject json = new JObject();
        json.Add("level", level);
        json.Add("bestScore", bestScore);
        json.Add("bestStarCount", bestStarCount);
        json.Add("count", count);
        json.Add("lastTimestamp", lastTimestamp);
        return json;
    }

    public override string ToString()
    {
        string str = string.Format("level: {0}\nbestScore: {1}\nbestStarCount: {2}\ncount: {3}\nlastTimestamp: {4}", 
                                level, bestScore, bestStarCount, count, lastTimestamp);
        return str;
    }
}
