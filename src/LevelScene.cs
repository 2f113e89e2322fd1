public class LevelScene : BaseScene
{
	/// <summary>
	/// True once the level has been won or lost.
	/// </summary>
	public static bool playDone;
}
