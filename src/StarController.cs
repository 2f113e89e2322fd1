/*
 * Turns an empty star into a full one after a delay. Once MonoBehaviour.Invoke fires Animate, it
 * plays the "star_got" sound and adds a full-star child at an offset. Over 0.3 seconds that child
 * then flies to the center and shrinks from scale 5 to 1.
 */
using UnityEngine;

public class StarController : MonoBehaviour
{
	protected GameObject starFull;
	protected TweenPosition starFullTweenPosition;
	protected TweenScale starFullTweenScale;

	public void Activate(float timeout)
	{
		// Invoke calls the method by name after the given delay in seconds.
		Invoke("Animate", timeout);
	}

	protected void CreateFullStar()
	{
		starFull = PrefabHelper.InstantiatePrefab("Sprites/Star/StarFull", gameObject, true);
		// Starts below and to the right. CreateTween takes this as its tween origin, so this must
		// run first.
		starFull.transform.localPosition = new Vector3(50, -100, -2);
	}

	protected void CreateTween()
	{
		starFullTweenPosition = starFull.AddComponent<TweenPosition>();
		starFullTweenPosition.from = starFull.transform.localPosition;
		starFullTweenPosition.to = new Vector3(0, -0, -2);
		starFullTweenPosition.duration = 0.3f;
		starFullTweenPosition.PlayForward();
		starFullTweenScale = starFull.AddComponent<TweenScale>();
		starFullTweenScale.from = new Vector3(5, 5, 5);
		starFullTweenScale.to = new Vector3(1, 1, 1);
		starFullTweenScale.duration = 0.3f;
		starFullTweenScale.PlayForward();
	}
	
	protected tk2dSpriteCollectionData GetCollectionData(){
		return gameObject.GetComponent<tk2dSprite> ().Collection;
	}
	
	protected void Animate()
	{
		AudioManager.instance.Play("star_got", false, null);
		CreateFullStar();
		CreateTween();
	}
}
