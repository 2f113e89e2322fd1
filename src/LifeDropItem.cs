/*
 * A drop item with a count, which Unity serializes with zero as the default.
 */
using UnityEngine;

[System.Serializable]
public class LifeDropItem : BaseDropItem
{
	[SerializeField]
	public int count = 0;
}
