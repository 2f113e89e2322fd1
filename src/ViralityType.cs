/// <summary>
/// Virality types that the code names.
/// </summary>
public static class ViralityType
{
	/// <summary>
	/// A friend asked to help with extra moves or time after a lost level.
	/// </summary>
	public const int FRIEND_INTEGRATION = 20;
}
