using UnityEngine;

/// <summary>
/// One key and value of a SerializeDictionary, kept as plain fields so that the pair serializes.
/// </summary>
[System.Serializable]
public class SerializeKeyAndValue<K, V>
{
	[SerializeField]
	public K key;

	[SerializeField]
	public V value;

	public SerializeKeyAndValue(K key, V value)
	{
		this.key = key;
		this.value = value;
	}
}
