using System;
using UnityEngine;

/// <summary>
/// Watches the screen's orientation and raises ToLandscapeEvent or ToPortraitEvent when it turns,
/// while orientation checks are on.
/// </summary>
public class OrientationController : MonoBehaviour
{
	private static bool needToCheckOrientation = true;

	public event EventHandler ToLandscapeEvent;
	public event EventHandler ToPortraitEvent;

	private bool wasLandscape;

	public static void SetNeedToCheckOrientation(bool value)
	{
		needToCheckOrientation = value;
	}

	public bool IsLandscape()
	{
		return Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight;
	}

	private void Start()
	{
		wasLandscape = IsLandscape();
	}

	private void Update()
	{
		if (needToCheckOrientation && IsLandscape() != wasLandscape)
			UpdateOrientation();
	}

	/// <summary>
	/// Raises the event of the current orientation.
	/// </summary>
	public void UpdateOrientation()
	{
		wasLandscape = IsLandscape();
		EventHandler handler = wasLandscape ? ToLandscapeEvent : ToPortraitEvent;
		if (handler != null)
			handler(this, EventArgs.Empty);
	}
}
