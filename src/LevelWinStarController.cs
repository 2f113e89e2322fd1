/*
 * Drives one star in the win window: a main sprite on this object and a ghost child, each with its
 * own position and scale tweens. The main part plays the ghost tweens after a delay, and the
 * fading part plays the main star's tweens. SetToGold and SetToSmall swap the main sprite by name.
 */
using UnityEngine;
using System.Collections;

public class LevelWinStarController : MonoBehaviour {

	private const string goldBigStarSpriteName = "ico_star_full_182x182-04";
	private const string silverBigStarSpriteName = "star_210x210";
	private const string goldSmallStarSpriteName = "ico_star_full_70x70";
	private const string silverSmallStarSpriteName = "ico_star_70x70";
	
	private UISprite mainStarSprite;
	private UISprite ghostStarSprite;
	
	[SerializeField]
	private TweenPosition mainStarPositionAnimator;
	
	[SerializeField]
	private TweenScale mainStarScalingAnimator;
	
	[SerializeField]
	private TweenPosition ghostStarPositionAnimator;
	
	[SerializeField]
	private TweenScale ghostStarScalingAnimator;

	void Awake()
    {
		mainStarSprite = gameObject.GetComponent<UISprite>();
		// The ghost is the child sprite that the ghost's scaling animator scales.
		ghostStarSprite = ghostStarScalingAnimator.GetComponent<UISprite>();
	}
	
	public void SetToGold()
    {
		mainStarSprite.spriteName = goldBigStarSpriteName;
		ghostStarSprite.enabled = false;
	}
	
	public void SetToSmall()
    {
        // Only the two big sprite names are mapped to the small sprite of the same colour; any
        // other sprite name is left unchanged.
        if(mainStarSprite.spriteName == goldBigStarSpriteName)
        {
            mainStarSprite.spriteName = goldSmallStarSpriteName;
        }
        
        // !!! SET STAR TO SILVER - must be small
		if(mainStarSprite.spriteName == silverBigStarSpriteName)
        { 
            mainStarSprite.spriteName = silverSmallStarSpriteName;
        }    
	}
	
	public IEnumerator AnimateStarForMainPart(float waitingTime)
    {
		// The delay lets a caller stagger several stars; the ghost object is activated before its
		// tweens are enabled.
		yield return new WaitForSeconds(waitingTime);
		ghostStarPositionAnimator.gameObject.SetActive(true);
		ghostStarPositionAnimator.enabled = true;
		ghostStarScalingAnimator.enabled = true;
	}
	
	public void AnimateStarForFadingPart()
    {
		mainStarPositionAnimator.enabled = true;
		mainStarScalingAnimator.enabled = true;
	}
}
