/*
 * Holds a price as amounts per currency in a serializable dictionary. defaultCurrency tracks the
 * last currency set with a positive amount and is the one count reports. Zero or negative amounts
 * are never stored.
 */
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;

[Serializable]
public class Price 
{
    [SerializeField]
    private string defaultCurrency;

    [SerializeField]
    public PriceDict.StringIntDict counts;

    /// <summary>
    /// A null source gives an empty price. Only library currencies are read, so defaultCurrency
    /// ends up as the last of them with a positive amount in the source.
    /// </summary>
    public Price(JToken source = null) 
    {
        counts = new PriceDict.StringIntDict();
        if (source == null)
            return;
        foreach (string currency in CurrencyLibrary.CURRENCY) {
            if (source[currency] == null)
                continue;

            SetManual(currency, (int)source[currency]);
        }
    }

    /// <summary>
    /// Non-positive amounts are ignored and do not change defaultCurrency.
    /// </summary>
    public void SetManual(string currency, int count)
    {
        if (count > 0) {
            counts.Set(currency, count);
            defaultCurrency = currency;
        }
    }

    /// <summary>
    /// The amount in defaultCurrency.
    /// </summary>
    public int count {
        get {
            return (counts.GetValue(defaultCurrency) != default(int)) ? counts.GetValue(defaultCurrency) : 0;
        }
    }

    public int GetCount(string currency)
    {
        return (counts.GetValue(currency) != default(int)) ? counts.GetValue(currency) : 0;
    }
}

namespace PriceDict
{
    /// <summary>
    /// Adds a key-and-value overload that wraps the pair type.
    /// </summary>
    [Serializable]
    public class StringIntDict : SerializeDictionary<String, Int32, StringIntPair>
    {
        public void Set(string key, int value) {
            Set(new StringIntPair(key, value));
        }

    }

    [Serializable]
    public class StringIntPair : SerializeKeyAndValue<String, Int32>
    {
        public StringIntPair(String key, Int32 value)
            : base(key, value) { }
    }

}
