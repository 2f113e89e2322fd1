using System.Collections.Generic;

/// <summary>
/// The window before a level: its number, stars, goals, description, start boosts and the friends'
/// top. Play loads the level with the boosts toggled on, each taken from the player's stock; Close
/// leaves the player where the window was opened, or on the map when that was a finished level.
/// </summary>
public class StartLevelWindowController : SocialFriendsWindowController
{
	[UnityEngine.SerializeField] private StartLevelBoostContentController boostContent;

	public LevelLibItem levelLib { get; private set; }

	public void Load(LevelLibItem levelLib)
	{
		this.levelLib = levelLib;
	}

	protected override void OnClosed()
	{
		base.OnClosed();
		if (((StartLevelButtonsController)MainPartButtonsController).ToPlay)
		{
			List<int> boosts = new List<int>(boostContent.StartBoosts);
			foreach (int id in boosts)
				UserData.instance.AddBoost(id, -1);
			UserData.instance.Save();
			GlobalSceneManager.instance.ShowLevel(levelLib, boosts);
		}
		else if (GlobalSceneManager.instance.IsLevelScene())
		{
			GlobalSceneManager.instance.ShowMap();
		}
	}
}
