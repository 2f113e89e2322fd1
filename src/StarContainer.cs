/*
 * Places empty star sprites at the configured positions, and fills them one after another when
 * activated. Each filling star is delayed activateTimeout longer than the star before it.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarContainer : MonoBehaviour
{
	[SerializeField]
	protected Vector3[] starPositions;

	[SerializeField]
	protected float activateTimeout;

	protected List<GameObject> starsObjects;

	public void Start()
	{
		Init();
	}

	public void Init()
	{
		// The stars are created lazily, once. Activate calls Init too, so it also works before
		// Start has run.
		if (starsObjects == null)
		{
			starsObjects = new List<GameObject>();
			CreateStars();
		}
	}

	public void Activate()
	{
		float timeout = 0;
		Init();
		foreach (GameObject star in starsObjects)
		{
			star.GetComponent<StarController>().Activate(timeout);
			// Example: an activateTimeout of 0.2 and three stars give delays of 0, 0.2 and 0.4.
			timeout += activateTimeout;
		}
	}

	protected void CreateStars()
	{
		foreach (Vector3 starPosition in starPositions)
		{
			CreateStar(starPosition);
		}
	}

	protected void CreateStar(Vector3 starPosition)
	{
		GameObject starObj = PrefabHelper.InstantiatePrefab("Sprites/Star/StarEmpty", gameObject, true);
		starObj.transform.localPosition = starPosition;
		starObj.transform.localScale = new Vector3(0.3f, 0.3f, 1);
		// The empty stars are placed at depth 7 and scaled to 0.3 by 0.3.
		starObj.GetComponent<UIWidget>().depth = 7;
		starsObjects.Add(starObj);
	}
}
