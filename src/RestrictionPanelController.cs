/*
 * Shows the level's limit as a title and a number. Turn-limited levels show the moves left and
 * update on the level's move-count event. Time-limited levels poll GetLeftTime with the current
 * timestamp. UpdateTime reschedules itself through the Invoke extension until the seconds left
 * reach zero.
 */
using UnityEngine;
using PFExtensions;

public class RestrictionPanelController : MonoBehaviour
{
	protected RestrictionsType type;
	
	[SerializeField]
	protected UILabel labelTitle;
	[SerializeField]
	protected UILabel labelCount;
	
	void Awake () {

	}
	
	void Start () {
		if(LevelScene.levelData.levelLib.restriction.isTurnType) {
			labelTitle.text = LocaleManager.instance.GetItem("restriction-moves");

			UpdateMoveCount(LevelScene.levelData.turnLeftCount);
			// Only turn-limited levels subscribe, and OnDestroy unsubscribes under the same check.
			LevelScene.levelData.OnMoveCountChange += UpdateMoveCount;
		} else {
			labelTitle.text = LocaleManager.instance.GetItem("restriction-time");
			UpdateTime();
		}
	}

	void OnEnable ()
	{
		if(LevelScene.levelData.levelLib.restriction.isTurnType) {
			UpdateMoveCount(LevelScene.levelData.turnLeftCount);
		} else {
			UpdateTime();
		}
	}

	void OnDestroy ()
	{
		if(LevelScene.levelData.levelLib.restriction.isTurnType) {
			LevelScene.levelData.OnMoveCountChange -= UpdateMoveCount;
		}
	}

	void UpdateMoveCount(int moveCountLeft)
	{
		labelCount.text = moveCountLeft.ToString();
	}
	
	public void UpdateTime () 
	{
		int time = PFExtension.GetTimestamp();
		int seconds = LevelScene.levelData.GetLeftTime(time);
		
		labelCount.text = seconds.ToString();
		
		// The loop ends at zero seconds. After that, only another UpdateTime or ForcedUpdateTime
		// call starts it again.
		if(seconds > 0)
			this.Invoke(1, UpdateTime);
	}
	public void ForcedUpdateTime () 
	{
		// Schedules UpdateTime whatever the current time, so it can restart polling that has
		// stopped.
		this.Invoke(1, UpdateTime);
	}
}
