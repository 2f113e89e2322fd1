/*
 * Holds the maps from their JSON array, then Init hands the list to the base library, whose
 * GetBaseItem answers GetItem by id.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace LevelLibraryData
{
	[System.Serializable]
	public class MapLibrary : BaseLibrary
	{
		public static MapLibrary instance;

		[SerializeField]
		public List<MapLibItem> items = new List<MapLibItem>();

		public MapLibrary(JToken source)
		{
			// The whole array is deserialized at once, so the map fields are filled by name.
			items = source.ToObject<List<MapLibItem>>();
			Init();
		}

		public override void Init()
		{
			Init(items);
		}

		public MapLibItem GetItem(int id)
		{
			return GetBaseItem(id) as MapLibItem;
		}
	}
}
