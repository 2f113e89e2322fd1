using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A part of the map: the ids of its levels.
/// </summary>
[System.Serializable]
public class ZoneLibItem : BaseLibItem
{
	[SerializeField]
	public List<int> levels = new List<int>();
}
