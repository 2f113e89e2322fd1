using System.Collections.Generic;
using UnityEngine;

namespace LevelLibraryData
{
	/// <summary>
	/// A map: the ids of its zones, in the order they are played.
	/// </summary>
	[System.Serializable]
	public class MapLibItem : BaseLibItem
	{
		[SerializeField]
		public List<int> zones = new List<int>();
	}
}
