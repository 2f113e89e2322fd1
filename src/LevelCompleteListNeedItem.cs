using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// Condition met once the player has completed every level of levels. They are read from
/// complete_levels, beside total_stars in the same token.
/// </summary>
[Serializable]
public class LevelCompleteListNeedItem : BaseNeedItem
{
    [SerializeField]
    public List<int> levels = new List<int>();

    public LevelCompleteListNeedItem(JToken source) : base(source) {
        // A missing complete_levels means no level is needed, which makes the condition empty and
        // always met.
        if (source["complete_levels"] != null)
            levels = source["complete_levels"].ToObject<List<int>>();
    }

    public override bool TestPlayerMeets(UserData userData) {
        foreach (int level in levels) {
            if (userData.levelStatistics.GetStatistics(level) == null)
                return false;
        }
        return true;
    }

    public override bool isEmpty {
        get {
            return levels.Count == 0;
        }
    }
}
