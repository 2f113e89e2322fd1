using System;
using UnityEngine;

/// <summary>
/// Dark overlay around an open rectangle on the board; it rebuilds the edge pieces from the stored
/// rect after a rotation.
/// </summary>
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
		// The singleton subscribes on first use, so GlobalSceneManager.instance must exist first.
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
			HiderResize(lastRect);
		}
	}

	public void Show(Rect rect)
	{
		lastRect = rect;
		isVisible = true;
		PlayPanel playPanel = NGUITools.FindActive<PlayPanel>()[0];
		hider = PrefabHelper.InstantiatePrefab("Tutorial/TutorialHider2", playPanel.gameObject, true);
		hider.transform.localPosition = Vector3.zero;
		hider.transform.localScale = Vector3.one;
		// TransparentFX layer keeps the shade apart from the UI layer used by the free-position
		// arrow.
		hider.layer = LayerMask.NameToLayer("TransparentFX");
		HiderResize(rect);
	}

	private void HiderResize(Rect rect)
	{
		tk2dSprite component = hider.transform.FindChild("LeftTexture").GetComponent<tk2dSprite>();
		// Rect y grows downward while local y grows upward, hence the negated y; z of -50 keeps
		// the pieces in front of the cells.
		component.transform.localPosition = new Vector3(rect.xMin, 0f - rect.yMin, -50f);
		tk2dSprite component2 = hider.transform.FindChild("RightTexture").GetComponent<tk2dSprite>();
		component2.transform.localPosition = new Vector3(rect.xMax, 0f - rect.yMin, -50f);
		tk2dSprite component3 = hider.transform.FindChild("TopTexture").GetComponent<tk2dSprite>();
		component3.transform.localPosition = new Vector3(rect.xMin, 0f - rect.yMin, -50f);
		tk2dSprite component4 = hider.transform.FindChild("BottomTexture").GetComponent<tk2dSprite>();
		component4.transform.localPosition = new Vector3(rect.xMin, 0f - rect.yMax, -50f);
		tk2dSprite component5 = hider.transform.FindChild("TopLeftTexture").GetComponent<tk2dSprite>();
		component5.transform.localPosition = new Vector3(rect.xMin, 0f - rect.yMin, -50f);
		tk2dSprite component6 = hider.transform.FindChild("TopRightTexture").GetComponent<tk2dSprite>();
		component6.transform.localPosition = new Vector3(rect.xMax, 0f - rect.yMin, -50f);
		tk2dSprite component7 = hider.transform.FindChild("BottomLeftTexture").GetComponent<tk2dSprite>();
		component7.transform.localPosition = new Vector3(rect.xMin, 0f - rect.yMax, -50f);
		tk2dSprite component8 = hider.transform.FindChild("BottomRightTexture").GetComponent<tk2dSprite>();
		component8.transform.localPosition = new Vector3(rect.xMax, 0f - rect.yMax, -50f);
		// Side strips are stretched to cover the opening height: the distance between corner
		// pieces divided by the sprite height, e.g. 160 / 16 = 10. Abs keeps the scale positive
		// whatever the order.
		float num = (component.transform.localPosition.y - component7.transform.localPosition.y) / component.CurrentSprite.GetBounds().size.y;
		// The fixed 100 on the other axis makes each strip reach far past the screen edge.
		component.scale = new Vector3(100f, Math.Abs(num));
		num = (component2.transform.localPosition.y - component8.transform.localPosition.y) / component2.CurrentSprite.GetBounds().size.y;
		component2.scale = new Vector3(100f, Math.Abs(num));
		// Top and bottom strips use the same rule on the width, between the left and right
		// corners.
		num = (component3.transform.localPosition.x - component6.transform.localPosition.x) / component3.CurrentSprite.GetBounds().size.x;
		component3.scale = new Vector3(Math.Abs(num), 100f);
		num = (component4.transform.localPosition.x - component8.transform.localPosition.x) / component4.CurrentSprite.GetBounds().size.x;
		component4.scale = new Vector3(Math.Abs(num), 100f);
	}

	public void Hide()
	{
		isVisible = false;
		NGUITools.Destroy(hider);
	}
}
