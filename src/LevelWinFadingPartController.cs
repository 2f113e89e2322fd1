/*
 * Shows one of three results in the window's fading part. Each Show method activates its panel,
 * starts the fade tween, plays the fading-part star animation and enables the buttons controller.
 */
using UnityEngine;

public class LevelWinFadingPartController : MonoBehaviour {

	[SerializeField]
	private LevelWinStarsContentController starsController;
	
	[SerializeField]
	private LevelWinButtonsController fadingPartButtonsController;
	
	[SerializeField]
	private TweenAlpha animationFade;
	
	[SerializeField]
	private GameObject uiFirstPlace;
	
	[SerializeField]
	private GameObject uiFriendsScoreOutrun;
	
	[SerializeField]
	private GameObject uiFriendsLevelOutrun;
	
	private EventDelegate animationFadeCallback;

    void Awake()
    {
		// This is disabled here so that the buttons controller's Start, which sets up and
		// subscribes its buttons, runs only once a Show method enables it.
		fadingPartButtonsController.enabled = false;
	}
	
    public void ShowFirstPlace()
    {
		uiFirstPlace.SetActive(true);
		animationFade.enabled = true;
		starsController.AnimateStarsForFadingPart();
		fadingPartButtonsController.enabled = true;
	}
	
	public void ShowFriendsScoreOutrun()
	{
		uiFriendsScoreOutrun.SetActive(true);
		animationFade.enabled = true;
		starsController.AnimateStarsForFadingPart();
		fadingPartButtonsController.enabled = true;
	}
	
	public void ShowFriendsLevelOutrun()
	{
		uiFriendsLevelOutrun.SetActive(true);
		animationFade.enabled = true;
		starsController.AnimateStarsForFadingPart();
		fadingPartButtonsController.enabled = true;
	}
}
