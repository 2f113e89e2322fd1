/*
 * Renders the level's dotID in bitmap digits with a spacing of -10 when the start-level window
 * starts.
 */
using UnityEngine;

public class StartLevelLevelIdController : MonoBehaviour
{
	[SerializeField] private StartLevelWindowController windowController;
	[SerializeField] private BitmapNumber levelId;

	void Start ()
	{
		LoadLevelId ();
	}
	
	private void LoadLevelId ()
	{
		levelId.value = windowController.levelLib.dotID;
		levelId.spacing = -10;
		levelId.Render ();
	}
}
