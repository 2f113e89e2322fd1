/*
 * Models regenerating lives: count runs up to maxCount, which is the base cap plus a temporary
 * one, and autoIncrementDelta lives are added every autoIncrementPeriod seconds after
 * lastAutoIncrementTime while not full. CheckAutoIncrement credits every elapsed period and
 * schedules itself through Main.instance.Invoke for the next due time. Each change of count or cap
 * runs that check and raises onLifesChange. ToJson and LoadFromSave round-trip the state, and on
 * load a nonzero quitTimestamp costs one life and restarts the timer from that stamp.
 */
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;
using PFExtensions;

public class PlayerLifeData
{
    public delegate void LifesChangeDelegate();

    /// <summary>
    /// Raised after every count or cap change. From CheckAutoIncrement it is raised only when the
    /// count actually changed.
    /// </summary>
    public LifesChangeDelegate onLifesChange;

    private int autoIncrementDelta;
    private int baseMaxCount;
    private int tempMaxCount;

    public int autoIncrementPeriod {
        get;
        private set;
    }

    public int count {
        get;
        private set;
    }

    public int lastAutoIncrementTime {
        get;
        private set;
    }

    public int maxCount {
        get {
            return baseMaxCount + tempMaxCount;
        }
    }

    public int quitTimestamp;

    /// <summary>
    /// Defaults: 5 of 5 lives, one life every 1800 seconds.
    /// </summary>
    public PlayerLifeData()
    {
        autoIncrementDelta = 1;
        autoIncrementPeriod = 1800;
        count = 5;
        baseMaxCount = 5;
        tempMaxCount = 0;        

        quitTimestamp = 0;
    }

    public void ChangeBaseMaxCount(int delta)
    {
        baseMaxCount += delta;
        CheckAutoIncrement();

        if (onLifesChange != null)
            onLifesChange();
    }

    public void ChangeTempMaxCount(int delta)
    {
        tempMaxCount += delta;
        CheckAutoIncrement();

        if (onLifesChange != null)
            onLifesChange();
    }

    /// <summary>
    /// If lives were full, the timer restarts from now, so a first loss waits a full period before
    /// regenerating. A delta of 0 returns without raising the event.
    /// </summary>
    public void ChangeCount(int delta)
    {
        if (delta == 0)
            return;

        if (isFull)
            lastAutoIncrementTime = PFExtension.GetTimestamp();
        count += delta;
        CheckAutoIncrement();

        if (onLifesChange != null)
            onLifesChange();
    }

    /// <summary>
    /// While full, this keeps moving the timer reference to the present.
    /// </summary>
    public void UpdateLastAutoIncrementTime()
    {   
        if (isFull)
            lastAutoIncrementTime = PFExtension.GetTimestamp();
    }

    public void LoadFromSave(JToken source)
    {   
        autoIncrementPeriod = Convert.ToInt32(source["autoIncrementPeriod"]);
        autoIncrementDelta = Convert.ToInt32(source["autoIncrementDelta"]);
        baseMaxCount = Convert.ToInt32(source["baseMaxCount"]);
        tempMaxCount = Convert.ToInt32(source["tempMaxCount"]);
        count = Convert.ToInt32(source["count"]);
        lastAutoIncrementTime = Convert.ToInt32(source["lastAutoIncrementTime"]);

        // A missing key is treated as 0.
        quitTimestamp = source["quitTimestamp"] != null ? Convert.ToInt32(source["quitTimestamp"]) : 0;

        // The timer counts from the quit stamp, the stamp is cleared so it applies only once, and
        // one life is removed. The check below then credits the time since.
        if (quitTimestamp != 0) {
            lastAutoIncrementTime = quitTimestamp;
            quitTimestamp = 0;
            --count;
        }

        CheckAutoIncrement();
    }

    public void CheckAutoIncrement()
    {        
        if (isFull)
            return;

        // Seconds until the next life is due; a value of zero or less means it is overdue.
        int timeToAdd = lastAutoIncrementTime + autoIncrementPeriod - PFExtension.GetTimestamp();
        int prevCount = count;
        int resCount = count;
        // Example: with a period of 1800 and timeToAdd of -2000, 2000/1800+1 gives 2 periods,
        // timeToAdd becomes 1600 and the timer advances by 3600. A timeToAdd of exactly 0 gives 1
        // period.
        int missedPeriodsCount = (timeToAdd > 0) ? 0 : -timeToAdd / autoIncrementPeriod + 1;
        if (missedPeriodsCount > 0)
        {
            // The result is capped at maxCount, but the timer still advances over every credited
            // period.
            resCount = Mathf.Min(resCount + missedPeriodsCount * autoIncrementDelta, maxCount);

            timeToAdd += autoIncrementPeriod * missedPeriodsCount;
            lastAutoIncrementTime += autoIncrementPeriod * missedPeriodsCount;           
        }

        // A callback is scheduled only while below the cap. It waits one second less than the
        // remainder when more than one second remains.
        if (resCount < maxCount)
        {
            if (timeToAdd > 1)
                timeToAdd--;
            Main.instance.Invoke(timeToAdd, CheckAutoIncrement);
        }

        // count is written, and the event raised, only on an actual change.
        if (resCount != prevCount)
        {
            count = resCount;
            if (onLifesChange != null)
                onLifesChange();
        }
    }

    /// <summary>
    /// Clamped at 0. While full, the timer reference may lie in the past, which also gives 0.
    /// </summary>
    public int GetTimeToNextAutoIncrement()
    {
        return Mathf.Max(0, lastAutoIncrementTime + autoIncrementPeriod - PFExtension.GetTimestamp());
    }

    public bool isFull {
        get {
            return count >= maxCount;
        }
    }

    public JObject ToJson()
    {
        JObject json = new JObject();
        json.Add("autoIncrementPeriod", autoIncrementPeriod);
        json.Add("autoIncrementDelta", autoIncrementDelta);
        json.Add("baseMaxCount", baseMaxCount);
        json.Add("tempMaxCount", tempMaxCount);
        json.Add("count", count);
        json.Add("lastAutoIncrementTime", lastAutoIncrementTime);

        json.Add("quitTimestamp", quitTimestamp);
        return json;
    }

}
