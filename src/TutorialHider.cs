/*
 * Draws a tutorial frame inside the first active PlayPanel from a prefab with eight named
 * children: four strips and four corners. Show instantiates the prefab, and HiderResize places the
 * corners on the rectangle's edges and stretches each strip to span between them. The last
 * rectangle is kept, so an orientation change re-runs the layout while the frame is visible. Hide
 * destroys the current frame.
 */
using System;
using UnityEngine;

public class TutorialHider
{
	private GameObject hider;
	private Rect lastRect;
	private bool isVisible;
	private static readonly TutorialHider _instance = new TutorialHider();

	public static TutorialHider instance
	{
		get
		{
			return TutorialHider._instance;
		}
	}

	public TutorialHider()
	{
		// The subscription lasts until Clear.
		GlobalSceneManager.instance.onScreenOrientationChange += UpdateOrientation;
	}

	public void Clear()
	{
		GlobalSceneManager.instance.onScreenOrientationChange -= UpdateOrientation;
	}

	public void UpdateOrientation(ScreenOrientation newOrientation)
	{
		if (isVisible)
		{
			// Reapplies the stored rect to the existing frame, without creating a new one.
			HiderResize(lastRect);
		}
	}

	public void Show(Rect rect)
	{
		lastRect = rect;
		isVisible = true;
		// Throws if no PlayPanel is active.
		PlayPanel playPanel = NGUITools.FindActive<PlayPanel>()[0];
		hider = PrefabHelper.InstantiatePrefab("Tutorial/TutorialHider2", playPanel.gameObject, true);
		hider.transform.localPosition = Vector3.zero;
		hider.transform.localScale = Vector3.one;
		hider.layer = LayerMask.NameToLayer("TransparentFX");
		HiderResize(rect);
	}

	private void HiderResize(Rect rect)
	{
		// Each named child must exist in the prefab, or FindChild returns null and GetComponent
		// throws.
		tk2dSprite leftStrip = hider.transform.FindChild("LeftTexture").GetComponent<tk2dSprite>();
		// Edges and corners sharing an edge share its coordinate: xMin or xMax horizontally, and
		// -yMin or -yMax vertically, with y negated as for the arrow.
		leftStrip.transform.localPosition = new Vector3(rect.xMin, -rect.yMin, -50f);
		tk2dSprite rightStrip = hider.transform.FindChild("RightTexture").GetComponent<tk2dSprite>();
		rightStrip.transform.localPosition = new Vector3(rect.xMax, -rect.yMin, -50f);
		tk2dSprite topStrip = hider.transform.FindChild("TopTexture").GetComponent<tk2dSprite>();
		topStrip.transform.localPosition = new Vector3(rect.xMin, -rect.yMin, -50f);
		tk2dSprite bottomStrip = hider.transform.FindChild("BottomTexture").GetComponent<tk2dSprite>();
		bottomStrip.transform.localPosition = new Vector3(rect.xMin, -rect.yMax, -50f);
		tk2dSprite topLeftCorner = hider.transform.FindChild("TopLeftTexture").GetComponent<tk2dSprite>();
		topLeftCorner.transform.localPosition = new Vector3(rect.xMin, -rect.yMin, -50f);
		tk2dSprite topRightCorner = hider.transform.FindChild("TopRightTexture").GetComponent<tk2dSprite>();
		topRightCorner.transform.localPosition = new Vector3(rect.xMax, -rect.yMin, -50f);
		tk2dSprite bottomLeftCorner = hider.transform.FindChild("BottomLeftTexture").GetComponent<tk2dSprite>();
		bottomLeftCorner.transform.localPosition = new Vector3(rect.xMin, -rect.yMax, -50f);
		tk2dSprite bottomRightCorner = hider.transform.FindChild("BottomRightTexture").GetComponent<tk2dSprite>();
		bottomRightCorner.transform.localPosition = new Vector3(rect.xMax, -rect.yMax, -50f);
		// The stretch is the vertical span between the left strip and the bottom-left corner
		// divided by the sprite's native height. For example, yMin 0 and yMax 100 give 0 - (-100)
		// = 100, and a bounds height of 10 gives a scale of 10. The other axis is fixed at 100.
		float stretch = (leftStrip.transform.localPosition.y - bottomLeftCorner.transform.localPosition.y) / leftStrip.CurrentSprite.GetBounds().size.y;
		leftStrip.scale = new Vector3(100f, Math.Abs(stretch));
		stretch = (rightStrip.transform.localPosition.y - bottomRightCorner.transform.localPosition.y) / rightStrip.CurrentSprite.GetBounds().size.y;
		rightStrip.scale = new Vector3(100f, Math.Abs(stretch));
		// For the horizontal strips, xMin - xMax is negative, so Math.Abs keeps the scale
		// positive.
		stretch = (topStrip.transform.localPosition.x - topRightCorner.transform.localPosition.x) / topStrip.CurrentSprite.GetBounds().size.x;
		topStrip.scale = new Vector3(Math.Abs(stretch), 100f);
		stretch = (bottomStrip.transform.localPosition.x - bottomRightCorner.transform.localPosition.x) / bottomStrip.CurrentSprite.GetBounds().size.x;
		bottomStrip.scale = new Vector3(Math.Abs(stretch), 100f);
	}

	public void Hide()
	{
		isVisible = false;
		// Clearing isVisible stops orientation changes from resizing the destroyed frame.
		NGUITools.Destroy(hider);
	}
}
