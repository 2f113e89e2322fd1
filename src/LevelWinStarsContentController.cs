/*
 * Plays the win window's gold stars. On Start it reads the star count for the score and staggers
 * each star's main-part animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelWinStarsContentController : MonoBehaviour {
	
	private const float waitingInterval = 0.5f;

	[SerializeField]
	private LevelWinWindowController windowController;
	
	[SerializeField]
	private List<LevelWinStarController> starsList;

    void Start()
    {
		LoadGoldStars(windowController.LevelData);
	}
	
	public void LoadGoldStars(LevelData levelData)
    {
		int goldStars = levelData.levelLib.GetCompleteStarsCount(levelData.score);
		float waitingTime = WindowAnimationSlide.dropWindowDuration;
		
		// The first star waits for the window drop, and each later star waits 0.5 s longer: with 3
		// stars and drop time d, the waits are d, d+0.5 and d+1. starsList must hold at least
		// goldStars entries.
		for(int i = 0; i < goldStars; i++)
        {	
			StartCoroutine(starsList[i].AnimateStarForMainPart(waitingTime));
			waitingTime +=  waitingInterval;
		}
	}	
	
	public void AnimateStarsForFadingPart()
    {
		// starsList must hold at least three stars.
		starsList[0].AnimateStarForFadingPart();
		starsList[1].AnimateStarForFadingPart();
		starsList[2].AnimateStarForFadingPart();
	}
}
