/*
 * Requires the player's total stars from usual and bonus levels, as GetTotalStarCount computes
 * them, to reach "total_stars". A missing key gives 0, which marks the item empty and means any
 * player meets it.
 */
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;

[Serializable]
public class StarTotalCountNeedItem : BaseNeedItem
{
    [SerializeField]
    public int starCount;

    public StarTotalCountNeedItem(JToken source) : base(source) {
        starCount = (source["total_stars"] != null ) ? (int)source["total_stars"] : 0;
    }

    /// <summary>
    /// Equal counts meet the requirement: needing 30 with 30 earned passes.
    /// </summary>
    public override bool TestPlayerMeets(UserData userData) {
        if (userData.levelStatistics.GetTotalStarCount() >= starCount)
            return true;

        return false;
    }

    public override bool isEmpty {
        get {
            return starCount == 0;
        }
    }
}
