using UnityEngine;

/// <summary>
/// The limit of a level: count turns, or count seconds.
/// </summary>
[System.Serializable]
public class LevelRestriction
{
	[SerializeField]
	public RestrictionsType type = RestrictionsType.TURNS;

	[SerializeField]
	public int count = 0;

	public bool isTurnType
	{
		get { return type == RestrictionsType.TURNS; }
	}
}
