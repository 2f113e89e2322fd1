using System;
using UnityEngine;

/// <summary>
/// Base of a scene's UI: follows the orientation through the OrientationController on its object.
/// </summary>
public class BaseUI : MonoBehaviour
{
	protected OrientationController orientationController;

	/// <summary>
	/// UI units per screen pixel.
	/// </summary>
	protected float Ratio
	{
		get { return GlobalSceneManager.instance.ratio; }
	}

	protected virtual void Awake()
	{
		orientationController = GetComponent<OrientationController>();
		orientationController.ToLandscapeEvent += OnChangeOrientationToLandscape;
		orientationController.ToPortraitEvent += OnChangeOrientationToPortrait;
	}

	protected virtual void Start()
	{
	}

	protected virtual void OnDestroy()
	{
		orientationController.ToLandscapeEvent -= OnChangeOrientationToLandscape;
		orientationController.ToPortraitEvent -= OnChangeOrientationToPortrait;
	}

	protected virtual void OnChangeOrientationToLandscape(object sender, EventArgs e)
	{
	}

	protected virtual void OnChangeOrientationToPortrait(object sender, EventArgs e)
	{
	}
}
