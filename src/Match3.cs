/// <summary>
/// Counts of the matches made in a level, by kind, for the level log.
/// </summary>
public class Match3
{
	public int match3;
	public int matchLine;
	public int matchBomb;
	public int matchColor;
}
