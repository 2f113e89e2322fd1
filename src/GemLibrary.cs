using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// Gem kinds, by id. Each special kind is found by its type once the items are in; gems are told
/// apart by comparing their library item with these.
/// </summary>
[System.Serializable]
public class GemLibrary : BaseLibrary
{
	public static GemLibrary instance;

	[SerializeField]
	public List<GemLibItem> items = new List<GemLibItem>();

	public GemLibItem simpleItem { get; private set; }
	public GemLibItem lineItem { get; private set; }
	public GemLibItem bombItem { get; private set; }
	public GemLibItem colorBombItem { get; private set; }
	public GemLibItem clewItem { get; private set; }
	public GemLibItem coinItem { get; private set; }
	public GemLibItem birdItem { get; private set; }
	public GemLibItem timerBombItem { get; private set; }
	public GemLibItem movableGarbage { get; private set; }
	public GemLibItem antilineGarbage { get; private set; }

	/// <summary>
	/// The ids of the runes.
	/// </summary>
	public List<int> guidableGemList { get; private set; }

	public GemLibrary(JToken source)
	{
		items = source.ToObject<List<GemLibItem>>();
		Init();
	}

	public override void Init()
	{
		Init(items);

		simpleItem = FindByType("simple");
		lineItem = FindByType("line");
		bombItem = FindByType("bomb");
		colorBombItem = FindByType("color_bomb");
		clewItem = FindByType("clew");
		coinItem = FindByType("coin");
		birdItem = FindByType("bird");
		timerBombItem = FindByType("timer_bomb");
		movableGarbage = FindByType("movable_garbage");
		antilineGarbage = FindByType("antiline_garbage");

		guidableGemList = items.FindAll(item => item.isGuidable).ConvertAll(item => item.id);
	}

	private GemLibItem FindByType(string type)
	{
		return items.Find(item => item.type == type);
	}

	public GemLibItem GetItem(int id)
	{
		return GetBaseItem(id) as GemLibItem;
	}

	/// <summary>
	/// Lines, bombs and colour bombs fire together when swapped with one another.
	/// </summary>
	public bool TestItemCanMakeComboSwapWithSame(GemLibItem item)
	{
		return item == lineItem || item == bombItem || item == colorBombItem;
	}

	/// <summary>
	/// A swap of the two fires them without a line of three: two of the specials above, or a colour
	/// bomb and any coloured gem.
	/// </summary>
	public bool TestItemsCanMakeComboSwap(GemLibItem first, GemLibItem second)
	{
		if (TestItemCanMakeComboSwapWithSame(first) && TestItemCanMakeComboSwapWithSame(second))
			return true;
		if (first == colorBombItem && second != null && second.isColored)
			return true;
		if (second == colorBombItem && first != null && first.isColored)
			return true;
		return false;
	}
}
