using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// Buffs, by id. The ID_ constants are the ids of the buffs in the library data.
/// </summary>
[System.Serializable]
public class BuffLibrary : BaseLibrary
{
	public const int ID_MAX_LIFE				= 1;
	public const int ID_TIME_ALL_LEVEL			= 2;
	public const int ID_MOVES_ALL_LEVEL			= 3;
	public const int ID_INFINITY_LIFE_DAY		= 4;
	public const int ID_INFINITY_LIFE_3DAY		= 5;
	public const int ID_INFINITY_LIFE_WEEKLY	= 6;

	public static BuffLibrary instance;

	[SerializeField]
	public List<BuffLibItem> items = new List<BuffLibItem>();

	public BuffLibrary(JToken source)
	{
		items = source.ToObject<List<BuffLibItem>>();
		Init();
	}

	public override void Init()
	{
		Init(items);
	}

	public BuffLibItem GetItem(int id)
	{
		return GetBaseItem(id) as BuffLibItem;
	}
}
