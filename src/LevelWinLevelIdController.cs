/*
 * Renders the won level's dotID as a bitmap number with -10 spacing, adding one when
 * bIncreaseByOne is set.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class LevelWinLevelIdController : MonoBehaviour {

	[SerializeField]
	private LevelWinWindowController windowController;
	
	[SerializeField]
	private BitmapNumber levelId;

    [SerializeField]
    private bool bIncreaseByOne;

	void Start()
	{
		LoadLevelId();
	}
	
	private void LoadLevelId()
    {
        levelId.value = windowController.LevelData.levelLib.dotID + (this.bIncreaseByOne ? 1 : 0);
		levelId.spacing = -10;
		levelId.Render();
	}
}
