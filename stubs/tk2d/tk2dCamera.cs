// Stand-in for the 2D Toolkit sprite plug-in's camera: it keeps its zoom and gives the screen
// size as its resolution; nothing is rendered.
using System.Globalization;
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	float zoomFactor = 1f;

	public float ZoomFactor
	{
		get { return zoomFactor; }
		set { zoomFactor = value; }
	}

	public Vector2 resolution
	{
		get { return new Vector2(Screen.width, Screen.height); }
	}

	public override string Describe()
	{
		return "zoom " + zoomFactor.ToString("0.##", CultureInfo.InvariantCulture);
	}
}
