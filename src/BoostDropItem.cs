using UnityEngine;

/// <summary>
/// count boosts of the BoostLibrary item whose id is libItem.
/// </summary>
[System.Serializable]
public class BoostDropItem : BaseDropItem
{
	[SerializeField]
	public int libItem = 0;

	[SerializeField]
	public int count = 0;
}
