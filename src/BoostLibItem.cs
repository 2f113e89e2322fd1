/*
 * Serializable boost entry holding its description, needs, type, points and effect counter. The
 * is* properties tell which special boost the entry is by comparing its id with the BoostLibrary
 * id constants. GetSpriteName maps the id to a sprite name.
 */
using UnityEngine;

[System.Serializable]
public class BoostLibItem : BaseLibItem
{
	[SerializeField]
	public string description;

	[SerializeField]
	public Needs needs = null;
	
	[SerializeField]
	public string type;
	
	[SerializeField]
	public int points = 0;
	
	[SerializeField]
	public int effectCounter = 0;
	
    /// <summary>
    /// Each is* property below is a plain id comparison, so which one holds depends only on the id
    /// in the data, not on any other field.
    /// </summary>
    public bool isCoin
    {
        get { return id == BoostLibrary.ID_GENERATE_COIN; }
    }     
    
    public bool isClew
    {
        get { return id == BoostLibrary.ID_GENERATE_CLEW; }
    }
	
	public bool isAdditionalTimeAfterLose
	{
		get { return id == BoostLibrary.ID_ADDITIONAL_TIME_AFTER_LOSE; }
	}
	
	public bool isAdditionalTurnsAfterLose
	{
		get { return id == BoostLibrary.ID_ADDITIONAL_TURNS_AFTER_LOSE; }
	}
	
	public bool isAdditionalTurnsByNotify
	{
		get { return id == BoostLibrary.ID_ADDITIONAL_TURNS_BY_NOTIFICATION; }
	}
    
    public bool isWhip
    {
        get { return id == BoostLibrary.ID_WHIP; }
    }
    
    public bool isPaw
    {
        get { return id == BoostLibrary.ID_PAW; }
    }
    
    public bool isLineTransformer
    {
        get { return id == BoostLibrary.ID_LINE_TRANSFORMER; }
    }
	
	public bool isAddTurnBoost
	{
		get { return id == BoostLibrary.ID_IN_GAME_ADDITIONAL_TURNS; }
	}
	
	public bool isAddTurnByFriendBoost
	{
		get { return id == BoostLibrary.ID_ADDITIONAL_TURNS_AFTER_LOSE_BY_FRIEND; }
	}
	
	public bool isAddTimeByFriendBoost
	{
		get { return id == BoostLibrary.ID_ADDITIONAL_TIME_AFTER_LOSE_BY_FRIEND; }
	}
	
	public bool isAddTurnPlatformBoost
	{
		get { return id == BoostLibrary.ID_ADDITIONAL_TURNS_AFTER_LOSE_PLATFORM_PRICE; }
	}
	
	public bool isAddTimePlatformBoost
	{
		get { return id == BoostLibrary.ID_ADDITIONAL_TIME_AFTER_LOSE_PLATFORM_PRICE; }
	}
	
	public bool isFreezeTimeBoost
	{
		get { return id == BoostLibrary.ID_FREEZE_TIME; }
	}
	
	public bool isCancelTurn
	{
		get { return id == BoostLibrary.ID_CANCEL_TURN; }
	}
	
	public bool isCBomb
	{
		get { return id == BoostLibrary.ID_GENERATE_COLOR_BOMB; }
	}
	
	public bool isPrestartAddTime
	{
		get { return id == BoostLibrary.ID_PRESTART_ADD_TIME_BOOST; }
	}
	
	public bool isReloadTimeOnBomb
	{
		get { return id == BoostLibrary.ID_RELOAD_TIME_ON_BOMB; }
	}
	
	/// <summary>
	/// Maps the id to a sprite name using literal ids rather than the BoostLibrary constants, so a
	/// new id needs its own case here. Ids 5, 20 and 21, and any id without a case, give an empty
	/// string. Several ids share one sprite: for example, 12, 13, 16 and 18 all give the same name.
	/// </summary>
	public string GetSpriteName() {
		// Starts empty, so an id matching no case returns string.Empty.
		string result = string.Empty;
		switch(id){
		case 1:
			result = "item_04_256x256";
			break;
		case 2:
			result = "item_02_256x256";
			break;
		case 3:
			result = "item_05_256x256";
			break;
		case 4:
			result = "item_13_256x256";
			break;
		case 5:
			result = string.Empty;
			break;
		case 6:
			result = "item_07_256x256";
			break;
		case 7:
			result = "item_09_256x256";
			break;
		case 8:
			result = "item_08_256x256";
			break;
		case 9:
			result = "item_03_256x256";
			break;
		case 10:
			result = "item_06_256x256";
			break;
		case 11:
			result = "item_10_256x256";
			break;
		case 12:
			result = "item_12_256x256";
			break;
		case 13:
			result = "item_12_256x256";
			break;
		case 14:
			result = "item_19_256x256";
			break;
		case 15:
			result = "item_13_256x256";
			break;
		case 16:
			result = "item_12_256x256";
			break;
		case 17:
			result = "item_13_256x256";
			break;
		case 18:
			result = "item_12_256x256";
			break;
		case 19:
			result = "item_13_256x256";
			break;
		case 20:
			result = string.Empty;
			break;
		case 21:
			result = string.Empty;
			break;
		case 22:
			result = "item_23_256x256";
			break;
		}
		return result;
	}
}
