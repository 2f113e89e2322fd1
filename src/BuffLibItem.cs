/*
 * Serializable buff entry with its bonus, max count and time. The is* properties compare the id
 * with the BuffLibrary constants 1 to 6 to tell which buff it is. Bonus groups the bonus time,
 * bonus moves and max living values.
 */
using UnityEngine;

[System.Serializable]
public class BuffLibItem : BaseLibItem
{
	[SerializeField]
	public string			description;

	[SerializeField]
	public Bonus			bonus				= null;

	[SerializeField]
	public int				maxCount			= 0;
	
	[SerializeField]
	public int				time;
	
	public bool isMaxLife
	{
		get{ return 			id == BuffLibrary.ID_MAX_LIFE;}
	}
	
	public bool isTimeAllLevel
	{
		get{ return 			id == BuffLibrary.ID_TIME_ALL_LEVEL;}
	}
	
	public bool isMovesAllLevel
	{
		get{ return 			id == BuffLibrary.ID_MOVES_ALL_LEVEL;}
	}
	
	public bool isInfinityLifeDay
	{
		get{ return 			id == BuffLibrary.ID_INFINITY_LIFE_DAY;}
	}
	
	public bool isInfinityLife3Day
	{
		get{ return 			id == BuffLibrary.ID_INFINITY_LIFE_3DAY;}
	}
	
	public bool isInfinityLifeWeekly
	{
		get{ return 			id == BuffLibrary.ID_INFINITY_LIFE_WEEKLY;}
	}
}

[System.Serializable]
public class Bonus
{
	[SerializeField]
	public int					bonusTime			= 0;
	
	[SerializeField]
	public int					bonusMoves			= 0;	
	
	[SerializeField]
	public int					maxLiving			= 0;
}
