using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One enabled cell of a level board: its place, the ids of its cell elements, its portal (id 0
/// means none) and the colour of its coloured shell (0 means none).
/// </summary>
[System.Serializable]
public class FieldCellStruct
{
	[SerializeField]
	public int row;

	[SerializeField]
	public int col;

	[SerializeField]
	public List<int> elements = new List<int>();

	[SerializeField]
	public Portal portal = new Portal();

	[SerializeField]
	public ColorShell colorShell = new ColorShell();

	/// <summary>
	/// Gems falling into an input portal come out of the output portal of the same id.
	/// </summary>
	[System.Serializable]
	public class Portal
	{
		[SerializeField]
		public int id = 0;

		[SerializeField]
		public bool isInput = false;
	}

	[System.Serializable]
	public class ColorShell
	{
		[SerializeField]
		public int color = 0;
	}
}
