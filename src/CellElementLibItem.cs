using UnityEngine;

/// <summary>
/// Something on a board cell. type tells CellElementLibrary which it is ("generator", "floor",
/// "fetter", "quicksand", "rune_receiver", "movable_garbage_start", "antiline_garbage_start",
/// "bird_start", "color_converter_portal", "timer_bomb_start", "shell", "block").
/// </summary>
[System.Serializable]
public class CellElementLibItem : BaseLibItem
{
	[SerializeField]
	public string type;

	/// <summary>
	/// A coloured shell takes the colour given for its cell.
	/// </summary>
	[SerializeField]
	public bool isColored = false;

	/// <summary>
	/// The element a shell or block becomes when hit; 0 means it is gone.
	/// </summary>
	[SerializeField]
	public int nextCellElement = 0;

	public bool isShell
	{
		get { return type == "shell"; }
	}

	public bool isBlock
	{
		get { return type == "block"; }
	}
}
