/// <summary>
/// What limits a level: a number of turns or a number of seconds.
/// </summary>
public enum RestrictionsType
{
	TURNS,
	TIME
}
