using UnityEngine;

/// <summary>
/// The game's tuning values, read from the "controls" section of the library data by field name.
/// </summary>
[System.Serializable]
public class Controls
{
	public static Controls instance;

	/// <summary>
	/// Log events are kept and sent to the server.
	/// </summary>
	[SerializeField]
	public bool logAvailable = false;

	/// <summary>
	/// The game is closed for maintenance: the start menu says so and quits.
	/// </summary>
	[SerializeField]
	public bool technicalWorks = false;

	/// <summary>
	/// The first dotID not designed yet: winning the level before it shows the end-of-levels
	/// alert instead of the next level.
	/// </summary>
	[SerializeField]
	public int level_desing = 0;

	// Windows that follow a won level of that dotID.
	[SerializeField]
	public bool bongTriggerEnabled = false;

	[SerializeField]
	public int bongTriggerLevel = 0;

	[SerializeField]
	public bool authTriggerEnabled = false;

	[SerializeField]
	public int authTriggerLevel = 0;

	[SerializeField]
	public bool rateTriggerEnabled = false;

	[SerializeField]
	public int rateTriggerLevel = 0;

	// Special gems in play.
	[SerializeField]
	public int runeAppearTurnsMaxInterval = 5;

	[SerializeField]
	public int birdAppearTurnsMaxInterval = 5;

	[SerializeField]
	public int coinGenerationCount = 0;

	[SerializeField]
	public int clewGenerationCount = 0;

	/// <summary>
	/// Chances, 0 to 1, that a new gem is garbage (on levels with that garbage) or carries extra
	/// time (on time levels).
	/// </summary>
	[SerializeField]
	public float movableGarbageGenerationChance = 0f;

	[SerializeField]
	public float antilineGarbageGenerationChance = 0f;

	[SerializeField]
	public float extraTimeGenerationChance = 0f;

	/// <summary>
	/// Seconds a gem carrying extra time adds to the clock when it is removed.
	/// </summary>
	[SerializeField]
	public int extraTimeCount = 0;

	/// <summary>
	/// How much more than their market price extra turns, time or a bomb reload after a lost level
	/// cost. It starts at 0 and grows by the deltas below with each purchase.
	/// </summary>
	[SerializeField]
	public int restrictionFailedBoostPriceDelta = 0;

	[SerializeField]
	public int turnRestrictionFailedBoostPriceDelta = 0;

	[SerializeField]
	public int timeRestrictionFailedBoostPriceDelta = 0;

	[SerializeField]
	public int bombTimerReloadBoostPriceDelta = 0;

	// Friends and gifts.
	[SerializeField]
	public int sendRequestLimit = 0;

	/// <summary>
	/// Seconds a gift waits to be accepted.
	/// </summary>
	[SerializeField]
	public int viralityLifetime = 0;

	[SerializeField]
	public bool viralityLevelWonBest = false;

	[SerializeField]
	public bool daily_bonus_invite_enabled = false;

	[SerializeField]
	public int daily_bonus_invite_reward = 0;

	[SerializeField]
	public int window_return_friend_reward_count = 0;

	public bool GenerateMovableGarbageGenerationDecision()
	{
		return Random.value < movableGarbageGenerationChance;
	}

	public bool GenerateAntilineGarbageGenerationDecision()
	{
		return Random.value < antilineGarbageGenerationChance;
	}

	public bool GenerateExtraTimeGenerationDecision()
	{
		return Random.value < extraTimeGenerationChance;
	}
}
