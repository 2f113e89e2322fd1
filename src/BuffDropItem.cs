using UnityEngine;

/// <summary>
/// The BuffLibrary item of this id.
/// </summary>
[System.Serializable]
public class BuffDropItem : BaseDropItem
{
	[SerializeField]
	public int id = 0;
}
