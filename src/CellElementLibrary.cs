using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// Cell elements, by id. Each kind that the board looks for is found by its type once the items
/// are in; cells are told apart by comparing their elements with these.
/// </summary>
[System.Serializable]
public class CellElementLibrary : BaseLibrary
{
	public static CellElementLibrary instance;

	[SerializeField]
	public List<CellElementLibItem> items = new List<CellElementLibItem>();

	public CellElementLibItem generatorItem { get; private set; }
	public CellElementLibItem floorItem { get; private set; }
	public CellElementLibItem fetterItem { get; private set; }
	public CellElementLibItem quicksandItem { get; private set; }
	public CellElementLibItem runeRecieverItem { get; private set; }
	public CellElementLibItem movableGarbageStartPositionItem { get; private set; }
	public CellElementLibItem antilineGarbageStartPositionItem { get; private set; }
	public CellElementLibItem birdStartPosition { get; private set; }
	public CellElementLibItem colorConverterPortalItem { get; private set; }
	public CellElementLibItem timerBombStartPosition { get; private set; }

	/// <summary>
	/// The shells that take the colour of their cell.
	/// </summary>
	public List<CellElementLibItem> colorShellItems { get; private set; }

	public CellElementLibrary(JToken source)
	{
		items = source.ToObject<List<CellElementLibItem>>();
		Init();
	}

	public override void Init()
	{
		Init(items);

		generatorItem = FindByType("generator");
		floorItem = FindByType("floor");
		fetterItem = FindByType("fetter");
		quicksandItem = FindByType("quicksand");
		runeRecieverItem = FindByType("rune_receiver");
		movableGarbageStartPositionItem = FindByType("movable_garbage_start");
		antilineGarbageStartPositionItem = FindByType("antiline_garbage_start");
		birdStartPosition = FindByType("bird_start");
		colorConverterPortalItem = FindByType("color_converter_portal");
		timerBombStartPosition = FindByType("timer_bomb_start");

		colorShellItems = items.FindAll(item => item.isShell && item.isColored);
	}

	private CellElementLibItem FindByType(string type)
	{
		return items.Find(item => item.type == type);
	}

	/// <summary>
	/// Null for an unknown id, and for 0, which stands for no element.
	/// </summary>
	public CellElementLibItem GetItem(int id)
	{
		return GetBaseItem(id) as CellElementLibItem;
	}
}
