/// <summary>
/// Social friends controller for the start-level window. It reads the level from that window before
/// the base Start runs, reports the level id as the level number, and shows the top panel whenever
/// Show is called.
/// </summary>
public class StartLevelSocialFriendsController : SocialFriendsBaseController
{
	private LevelLibItem levelLib;

	public override void Start()
	{
		levelLib = ((StartLevelWindowController)windowController).levelLib;

		base.Start();
	}

	protected override int GetLevelNumber()
	{
		return levelLib.id;
	}

	protected override void Show()
	{
		ShowTopPanel();
	}
}
