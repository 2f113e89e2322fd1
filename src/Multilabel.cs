using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A line of text made of runs that differ in size or colour; Render lays one label per run side by
/// side.
/// </summary>
public class Multilabel : MonoBehaviour
{
	public List<MultilabelItem> items = new List<MultilabelItem>();

	public void Render()
	{
		float x = 0;
		foreach (MultilabelItem item in items)
		{
			UILabel label = NGUITools.AddChild(gameObject, null).AddComponent<UILabel>();
			label.text = item.text;
			label.fontSize = item.size;
			// A character is taken as about half the font size wide.
			label.width = item.text.Length * item.size / 2;
			label.transform.localPosition = new Vector3(x, 0, 0);
			x += label.width;
		}
	}
}
