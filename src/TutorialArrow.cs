/*
 * Provides one shared tutorial arrow. It is placed either on a grid rectangle inside the first
 * active PlayPanel or at a ratio-scaled position under the first UIRoot. The last rectangle and a
 * visibility flag are kept so that an orientation change can put the arrow back. Hide destroys the
 * object that the field currently refers to.
 */
using UnityEngine;

public class TutorialArrow
{
	private GameObject arrow;
	private Rect lastRect;
	private bool isVisible;
	/// <summary>
	/// The constructor subscribes to GlobalSceneManager.instance, so that manager must exist before
	/// the first access to this singleton.
	/// </summary>
	private static readonly TutorialArrow _instance = new TutorialArrow();

	public static TutorialArrow instance
	{
		get
		{
			return TutorialArrow._instance;
		}
	}

	public TutorialArrow()
	{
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
			// Without a vector, Resize repositions the arrow from lastRect.
			Resize(default(Vector3), false);
		}
	}

	public void Show(Rect rect, int rotation)
	{
		lastRect = rect;
		isVisible = true;
		// Takes the first active PlayPanel and throws if none is active.
		PlayPanel playPanel = NGUITools.FindActive<PlayPanel>()[0];
		// The field keeps only this newest arrow, so Hide destroys only the latest one shown.
		arrow = PrefabHelper.InstantiatePrefab("Tutorial/TutorialArrow2", playPanel.gameObject, true);
		// The y value is negated so that a larger rect y, meaning a higher row, places the arrow
		// lower. The z of -50 is the same depth offset that the hider uses.
		arrow.transform.localPosition = new Vector3(rect.xMin, -rect.yMin, -50f);
		// Rotates about z by the given degrees. The tutorial steps pass 0 or -90.
		arrow.transform.Rotate(new Vector3(0f, 0f, rotation));
	}

	public void Resize(Vector3 newPosition = default(Vector3), bool useVector = false)
	{
		if (isVisible)
		{
			if (!useVector)
			{
				arrow.transform.localPosition = new Vector3(lastRect.xMin, -lastRect.yMin, -50f);
			}
			else
			{
				// Scaled by the same ratio that Show(Vector3) applies.
				arrow.transform.localPosition = newPosition * GlobalSceneManager.instance.ratio;
			}
		}
	}

	public void Show(Vector3 position)
	{
		isVisible = true;
		arrow = PrefabHelper.InstantiatePrefab("Tutorial/TutorialArrow", NGUITools.FindActive<UIRoot>()[0].gameObject, true);
		arrow.transform.localPosition = position * GlobalSceneManager.instance.ratio;
		arrow.transform.localScale = new Vector3(1f, 1f, 1f);
		arrow.layer = LayerMask.NameToLayer("UI");
	}

	public void Hide()
	{
		isVisible = false;
		// Clearing isVisible first stops later orientation changes from moving the destroyed
		// arrow.
		NGUITools.Destroy(arrow);
	}
}
