using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// A gem that a level places itself instead of leaving the cell to the random fill. Source is an
/// array: row, col, colour id, then optionally gem id (0 or absent: a plain gem) and, for a line
/// gem, 2 for vertical. For example [4, 2, 1] or [4, 3, 1, 2, 2].
/// </summary>
[System.Serializable]
public class CustomFillColorStruct
{
	[SerializeField]
	public int row;

	[SerializeField]
	public int col;

	[SerializeField]
	public int color;

	[SerializeField]
	public int gem;

	[SerializeField]
	public int isVerticalLine;

	public CustomFillColorStruct(JToken source)
	{
		JArray values = (JArray)source;
		row = (int)values[0];
		col = (int)values[1];
		color = (int)values[2];
		gem = values.Count > 3 ? (int)values[3] : 0;
		isVerticalLine = values.Count > 4 ? (int)values[4] : 0;
	}

	/// <summary>
	/// Birds, runes and timer bombs are taken from the level's own stock, not made here.
	/// </summary>
	public bool isBird
	{
		get { return gem != 0 && GemLibrary.instance.GetItem(gem) == GemLibrary.instance.birdItem; }
	}

	public bool isRune
	{
		get { return gem != 0 && GemLibrary.instance.GetItem(gem).isGuidable; }
	}

	public bool isTimerBomb
	{
		get { return gem != 0 && GemLibrary.instance.GetItem(gem) == GemLibrary.instance.timerBombItem; }
	}
}
