using UnityEngine;

/// <summary>
/// A kind of gem. type tells GemLibrary which of its special items this is ("simple", "line",
/// "bomb", "color_bomb", "clew", "coin", "bird", "timer_bomb", "movable_garbage",
/// "antiline_garbage", "rune").
/// </summary>
[System.Serializable]
public class GemLibItem : BaseLibItem
{
	[SerializeField]
	public string type;

	/// <summary>
	/// A coloured gem takes a colour and matches gems of the same colour.
	/// </summary>
	[SerializeField]
	public bool isColored = false;

	/// <summary>
	/// A rune: it is guided down to a rune receiver for the guide goal.
	/// </summary>
	[SerializeField]
	public bool isGuidable = false;
}
