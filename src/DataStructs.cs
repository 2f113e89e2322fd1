/*
 * Gathers the unlock requirements parsed from one JSON token, a list of levels to complete and a
 * total star count, and tests a player against them. items builds a fresh list in the fixed order
 * levels then stars, and every test walks that list. BaseNeedItem is the contract each requirement
 * implements: isEmpty and TestPlayerMeets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

[Serializable]
public class Needs
{
    [SerializeField]
    private LevelCompleteListNeedItem _levels;

    [SerializeField]
    private StarTotalCountNeedItem _stars;

    /// <summary>
    /// Both items read the same token, and each picks its own keys; the star item reads
    /// "total_stars".
    /// </summary>
    public Needs(JToken source)
    {
        _levels = new LevelCompleteListNeedItem(source);
        _stars = new StarTotalCountNeedItem(source);

    }

    /// <summary>
    /// A new list is built on every access, so changing it does not change this object.
    /// </summary>
    public List<BaseNeedItem> items
    {
        get
        {
            return new List<BaseNeedItem> { _levels, _stars };
        }
    }

    /// <summary>
    /// Returns the failing items in the order levels, stars. The list is empty when every
    /// requirement is met.
    /// </summary>
    public List<BaseNeedItem> GetNotMetByPlayerItems(UserData userData)
    {
        List<BaseNeedItem> result = new List<BaseNeedItem>();

        foreach (var info in items)
        {
            if (!info.TestPlayerMeets(userData))
                result.Add(info);
        }
        return result;
    }

    /// <summary>
    /// Stops at the first failing item.
    /// </summary>
    public bool TestIsPlayerMeets(UserData userData)
    {
        foreach (var info in items)
        {
            if (!info.TestPlayerMeets(userData))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Skips the star requirement by its type. Because items holds only the two fields, this in
    /// effect tests the level list alone.
    /// </summary>
    public bool TestIsPlayerMeetsExceptStars(UserData userData) {
        foreach (var info in items) {
            if (info is StarTotalCountNeedItem)
            continue;

            if (!info.TestPlayerMeets(userData))
                return false;
        }
        return true;
    }

    public LevelCompleteListNeedItem GetLevelCompleteNeedItem()
    {
        return _levels;
    }

    public StarTotalCountNeedItem GetStarTotalCountNeedItem()
    {
        return _stars;
    }
}

public abstract class BaseNeedItem
{
    /// <summary>
    /// The base ignores the token; each subclass parses its own fields.
    /// </summary>
    public BaseNeedItem(JToken source)
    {
    }

    public abstract bool isEmpty {
        get;
    }

    public abstract bool TestPlayerMeets(UserData userData);
}
