/*
 * Shows the player's saved best score for the won level's id in a label, or 0 when no statistics
 * exist for that level.
 */
using UnityEngine;

public class LevelWinRecordLabelController : MonoBehaviour {

	[SerializeField]
	private LevelWinWindowController windowController;
	
	[SerializeField]
	private UILabel recordLabel;
	
	void Start () {
		LoadRecord();
	}
	
	protected void LoadRecord()
    { 
		CompletedLevelStatisticsStruct currentStatistics = UserData.instance.levelStatistics.GetStatistics(windowController.LevelData.levelLib.id);
		recordLabel.text = (currentStatistics != null ? currentStatistics.bestScore : 0).ToString();
	}
}
