/*
 * Keeps the player's balance per currency name, with "currency2" present from the start at 0. The
 * server load reads only names listed in CurrencyLibrary.CURRENCY, while the save load takes every
 * key it finds. Prices are tested and deducted currency by currency, and every AddCount raises
 * onMoneyChange.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class PlayerMoneyData
{
    public delegate void MoneyChangeDelegate();

    public MoneyChangeDelegate onMoneyChange;

    Dictionary<string, int> counts = new Dictionary<string, int>();

    public PlayerMoneyData()
    {
        counts.Add("currency2", 0);
    }

    /// <summary>
    /// Nothing is cleared; currencies absent from the source keep their current value.
    /// </summary>
    public void Load(JToken source)
    {
        foreach (string currency in CurrencyLibrary.CURRENCY)
        {
            if (source[currency] == null)
                continue;

            counts[currency] = (int)source[currency];
        }
    }

    /// <summary>
    /// ToJson writes the counts as strings, and Convert.ToInt32 turns them back. Existing keys are
    /// overwritten and all others are left alone.
    /// </summary>
    public void LoadFromSave(JToken source)
    {
        JObject jobject = JObject.Parse(source.ToString());
        foreach (KeyValuePair<string, JToken> kvp in jobject)
        {
            int count = Convert.ToInt32(kvp.Value);
            counts[kvp.Key] = count;
        }
    }

    public int GetCount(CurrencyLibItem currency)
    {
        if (counts.ContainsKey(currency.name))
            return counts[currency.name];
        return 0;
    }

    public int GetCount(string currencyName)
    {
        if (counts.ContainsKey(currencyName))
            return counts[currencyName];
        return 0;
    }

    public void AddCount(string currency, int delta)
    {
        // A currency with no entry yet starts from 0.
        counts[currency] = GetCount(currency) + delta;
        if (onMoneyChange != null)
            onMoneyChange();
    }

    /// <summary>
    /// Only currencies listed in the price are checked, so an empty price returns true.
    /// </summary>
    public bool TestCovers(Price price)
    {
        foreach (string currency in price.counts.Keys)
        {
            // A currency this player has no entry for counts as 0.
            if (GetCount(currency) < price.GetCount(currency))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Coverage is not tested here, so a balance goes below zero if the price exceeds it.
    /// onMoneyChange fires once per currency.
    /// </summary>
    public void SubtractMoney(Price price)
    {
        foreach (string currency in price.counts.Keys)
        {
            AddCount(currency, -price.GetCount(currency));
        }
    }

    /// <summary>
    /// Counts are written as strings, which LoadFromSave converts back.
    /// </summary>
    public JObject ToJson()
    {
        JObject json = new JObject();
        foreach (KeyValuePair<string, int> kvp in counts)
        {
            string key = kvp.Key.ToString();
            string count = kvp.Value.ToString();
            json.Add(key, count);
        }
        return json;
    }

}
