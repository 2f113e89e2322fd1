using UnityEngine;

/// <summary>
/// One run of text in a Multilabel, with its own size, colour and outline.
/// </summary>
public class MultilabelItem
{
	public string text;
	public int size;
	public Color color;
	public Color outlineColor;
	public bool outline;
	public string font;
}
