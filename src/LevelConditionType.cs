/// <summary>
/// Level goal types: the first number of a condition in the level data.
/// </summary>
public static class LevelConditionType
{
	/// <summary>
	/// Collect gems of the colours in counts.
	/// </summary>
	public const int COLOR = 1;

	/// <summary>
	/// Break every shell on the board; value is how many there are.
	/// </summary>
	public const int SHELL = 2;

	/// <summary>
	/// Guide the runes in counts (by gem id) down to the rune receivers.
	/// </summary>
	public const int GUIDE = 3;

	/// <summary>
	/// Free value birds of any colour.
	/// </summary>
	public const int BIRD = 4;

	/// <summary>
	/// Free the birds of the colours in counts.
	/// </summary>
	public const int COLOR_BIRD = 5;

	/// <summary>
	/// Defuse value timer bombs.
	/// </summary>
	public const int TIMER_BOMB = 6;
}
