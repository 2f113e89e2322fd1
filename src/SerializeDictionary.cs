using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dictionary kept as a list of pairs, so that it serializes. Keys are unique: Set replaces the
/// pair of the same key.
/// </summary>
[System.Serializable]
public class SerializeDictionary<K, V, Pair> where Pair : SerializeKeyAndValue<K, V>
{
	[SerializeField]
	private List<Pair> pairs = new List<Pair>();

	public void Set(Pair pair)
	{
		int index = pairs.FindIndex(item => EqualityComparer<K>.Default.Equals(item.key, pair.key));
		if (index >= 0)
			pairs[index] = pair;
		else
			pairs.Add(pair);
	}

	/// <summary>
	/// The default of V (0 for numbers) when the key is absent.
	/// </summary>
	public V GetValue(K key)
	{
		foreach (Pair pair in pairs)
		{
			if (EqualityComparer<K>.Default.Equals(pair.key, key))
				return pair.value;
		}
		return default(V);
	}

	/// <summary>
	/// A copy, in the order the keys were first set.
	/// </summary>
	public List<K> Keys
	{
		get { return pairs.ConvertAll(pair => pair.key); }
	}

	public List<V> Values
	{
		get { return pairs.ConvertAll(pair => pair.value); }
	}

	/// <summary>
	/// A new dictionary of the pairs; changing it leaves this one as it is.
	/// </summary>
	public Dictionary<K, V> GetDict()
	{
		Dictionary<K, V> result = new Dictionary<K, V>();
		foreach (Pair pair in pairs)
			result[pair.key] = pair.value;
		return result;
	}
}
