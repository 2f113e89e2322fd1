/*
 * Parses the boost list from library data into BoostLibItems and hands them to the base library,
 * after which GetItem looks boosts up by id. The ID_ constants are grouped by when a boost is
 * used, so ids are not in order within a group.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// Boosts, by id. The ID_ constants are the ids of the boosts in the library data.
/// </summary>
[System.Serializable]
public class BoostLibrary : BaseLibrary
{
	// In play.
	public const int ID_WHIP									= 1;
	public const int ID_PAW										= 2;
	public const int ID_LINE_TRANSFORMER						= 3;
	public const int ID_IN_GAME_ADDITIONAL_TURNS				= 6;
	public const int ID_FREEZE_TIME								= 11;
	public const int ID_CANCEL_TURN								= 14;

	// Before the start.
	public const int ID_GENERATE_COIN							= 7;
	public const int ID_GENERATE_CLEW							= 8;
	public const int ID_GENERATE_COLOR_BOMB						= 9;
	public const int ID_PRESTART_ADD_TIME_BOOST					= 10;
	public const int ID_ADDITIONAL_TIME_FOR_STUCK_FRIEND		= 12;
	public const int ID_ADDITIONAL_TURNS_FOR_STUCK_FRIEND		= 15;

	// After a lost level.
	public const int ID_ADDITIONAL_TURNS_AFTER_LOSE				= 4;
	public const int ID_RELOAD_TIME_ON_BOMB						= 5;
	public const int ID_ADDITIONAL_TIME_AFTER_LOSE_BY_FRIEND	= 13;
	public const int ID_ADDITIONAL_TIME_AFTER_LOSE				= 16;
	public const int ID_ADDITIONAL_TURNS_AFTER_LOSE_BY_FRIEND	= 17;
	public const int ID_ADDITIONAL_TIME_AFTER_LOSE_PLATFORM_PRICE	= 18;
	public const int ID_ADDITIONAL_TURNS_AFTER_LOSE_PLATFORM_PRICE	= 19;
	public const int ID_ADDITIONAL_TURNS_BY_NOTIFICATION		= 20;

	public static BoostLibrary instance;

	[SerializeField]
	public List<BoostLibItem> items = new List<BoostLibItem>();

	/// <summary>
	/// A boost with no needs is open from the start.
	/// </summary>
	public BoostLibrary(JToken source)
	{
		foreach (JToken item in source)
		{
			BoostLibItem boost = new BoostLibItem();
			// Points and effectCounter read as 0 when their keys are absent, whereas id is cast
			// directly and so cannot be left out.
			boost.id = (int)item["id"];
			boost.title = (string)item["title"];
			boost.description = (string)item["description"];
			boost.type = (string)item["type"];
			boost.points = item.Value<int>("points");
			boost.effectCounter = item.Value<int>("effectCounter");
			// A boost without a needs key gets an empty object, so Needs is never built from null.
			boost.needs = new Needs(item["needs"] ?? new JObject());
			items.Add(boost);
		}
		Init();
	}

	public override void Init()
	{
		Init(items);
	}

	public BoostLibItem GetItem(int id)
	{
		// The as cast returns null when the base lookup finds nothing or finds an item of another
		// type.
		return GetBaseItem(id) as BoostLibItem;
	}
}
