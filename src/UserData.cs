/*
 * Holds the player's state in one shared instance and moves it to and from JSON. A server payload,
 * given directly or stored first with DataForLoad, goes through Load. Without one, Load falls back
 * to LoadFromSave, which reads the saved copy from PlayerPrefs or UserDataManager and runs
 * ParseData and its Parse helpers. Save runs the reverse path, with MakeJsonData writing the keys
 * ParseData reads. Boost and message count changes are announced through two delegate fields, and
 * static helpers read another saved user's money and level scores by platform and id.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json.Linq;

// 
// Sharing, save and load user data here.
// 
public class UserData
{	
	/// <summary>
	/// Created once, when the class is first used; its constructor runs Init, so the defaults are
	/// in place before any Load.
	/// </summary>
	private static readonly UserData _instance = new UserData();

	public delegate void BoostCountChangeDelegate();
	/// <summary>
	/// Invoked with no arguments after AddBoost and DecrementBoost change a count; while it is
	/// null, nothing is called.
	/// </summary>
	public BoostCountChangeDelegate onBoostCountChange;
    
    public delegate void MessageCountChangeDelegate();
    /// <summary>
    /// Invoked by the viralityCount setter on every assignment, including the reset to zero in
    /// Clean and the value set by ParseVirality.
    /// </summary>
    public MessageCountChangeDelegate onMessageCountChange;
    
    /// <summary>
    /// Backing value of viralityCount; write it through the property so that listeners hear of the
    /// change.
    /// </summary>
    private int messageCount = 0;

	/// <summary>
	/// Holds the text of DateTime.Now from when the invite queue was last filled; Init sets it
	/// empty, which makes InitializeViralityFriends fill the queue at once.
	/// </summary>
	private string viralityFriendsUpdateTime;
	/// <summary>
	/// Payload kept by DataForLoad until a Load call without an argument uses it.
	/// </summary>
	private JToken dataForLoad;

	/// <summary>
	/// Read from session_count on both load paths and written back by MakeJsonData; a missing key
	/// means 0.
	/// </summary>
	public int session = 0;

	// --- Public Properties ---
	
	public Dictionary<int, int> boosts { get; private set; }
	public Dictionary<int, int> buffs  { get; private set; }

	public PlayerLifeData life { get; private set; }
	public PlayerMoneyData money { get; private set; }
	public LevelStatisticsData levelStatistics { get; private set; }
	public PlayerTutorialData tutorial { get; private set; }
	
	public string name { get; private set; }
	
	public int buffTurnsBonus { get; private set; }

	public bool bulbulyatorActive { get; set; }
    public bool appRateDone { get; set; }
    public bool likeGroupDone { get; set; }
    public bool shareFriendsDone { get; set; }
    public bool notificationAllowDone { get; set; }
    public bool mainNotification { get; set; }
    public bool liveNotification { get; set; }
    public bool newsNotification { get; set; }
    public bool specialNotification { get; set; }
    public bool postsNotification { get; set; }


    string _socialID = "0";

	public string[] mapAlert = new string[2];

	// Unique id on server.
	public string uid { get; private set; }
	//  id on social
	public string socialUID { get; private set; }
	// True if first run app.
	public bool justRegister { get; private set; }
	
	public bool isFirstRunVK { get; set; }
	public string firstName  { get; set; }
	public string lastName   { get; set; }
	public string bdate      { get; set; }
	public string sex        { get; set; }
	public string avatar     { get; set; }

	/// <summary>
	/// Timestamp from PFExtension.GetTimestamp that starts the request window checked by
	/// CheckLocalTimestamp; 0 means no window has started yet.
	/// </summary>
	public int initTimestamp { get; set; }
	public double serverTimestamp { get; set; }
	public double deltaTime { get; set; }
	/// <summary>
	/// Requests sent in the current window; CheckLocalTimestamp sets it back to 0 once the window
	/// has run out.
	/// </summary>
	public int sendRequestCount { get; set; }
	public int secondaryPanel_requestCount { get; set; }
	public DateTime secondaryPanel_lastRequest { get; set; }

	/// <summary>
	/// Social ids still to invite, taken from the front by GetViralityFriend; saved as one
	/// comma-joined string.
	/// </summary>
	private List<string> viralityFriends { get; set; }
	/// <summary>
	/// Starts at 1 in Init, and is set to 1 when the saved key is missing.
	/// </summary>
	public int dailyBonusGrade { get; set; }
	public DateTime dailyBonusLastTaken { get; set; }
	public DateTime dailyBonusLastSeen { get; set; }
	public DateTime dailyBonusLastInc { get; set; }
	public bool showNotificationWindow { get; set; } 
	public int lastShowNotification { get; set; }
    public bool showRateApp { get; set; }
    public int lastShowRateApp { get; set; }

	/// <summary>
	/// Starts at 1 and keeps its current value when the saved key is missing.
	/// </summary>
	public int iLastLevelOpenedFromMap { get; set; }

    /// <summary>
    /// Ids already handed out by GetViralityFriend, so the same friend is not returned twice; saved
    /// comma-joined and cleared whenever the queue is refilled.
    /// </summary>
    public List<string> notAppInvites   = new List<string>();

	
	public UserData ()
	{
		Init ();
	}

	/**
	 * Singleton instance.
	 */
	public static UserData instance {
		get {
			return _instance;
		}
	}
	
    //мани для первого захода
	private int MONEY_FOR_1_START = 30;
	//мани для захода после начала уровня
	private int MONEY_FOR_1_LOGIN = 20;
	

	/**
	 * Load user data from outer JSON or from local file.
	 * 
	 * @param source JToken
	 */
	public void DataForLoad(JToken source)
	{
		// Only stores the payload; nothing is parsed until Load runs.
		dataForLoad = source;
	}

	/// <summary>
	/// An explicit argument wins over the stored payload; with neither, the saved copy is read
	/// instead and the server path is skipped.
	/// </summary>
	public void Load(JToken source = null)
	{
		if (source == null)
			source = dataForLoad;

		if (source == null) {
			LoadFromSave ();
			return;
		}

		// The bonus goes into money before Clean runs, and Clean resets only level statistics and
		// the message count, so the bonus survives. The value is parsed from its text, so a
		// non-numeric value throws FormatException.
		if (source ["add_currency"] != null) {
			CurrencyLibItem currency = CurrencyLibrary.instance.GetItem (CurrencyType.MONEY);
			int addCount = int.Parse (source ["add_currency"].ToString ());
			instance.money.AddCount (currency.name, addCount);
		}

		Clean ();

		// Load level statistics
		LoadLevelStatistics (source);
		
		// Load other data
		uid = (string)source ["uid"];
		socialUID = (string)source ["social_uid"];
		Debug.Log ("UID: " + uid);

		name = (string)source ["name"];
		
		justRegister = (source ["just_registered"] == null) ? false : (bool)source ["just_registered"];
		// On the local platform a new player gets 30 and justRegister stays true; on any other
		// platform the player gets 20 and the flag is cleared at once, so later code sees false.
		if (justRegister) {
			CurrencyLibItem currency = CurrencyLibrary.instance.GetItem (CurrencyType.MONEY);

			if(SettingsManager.GetSettingValue(SettingsManager.SETTINGS.platform) == "local"){
				instance.money.AddCount(currency.name, MONEY_FOR_1_START);
			} else {
				instance.money.AddCount(currency.name, MONEY_FOR_1_LOGIN);
				justRegister = false;
			}
		}

        // Only the text "0" turns the flag on; any other value turns it off, and a missing key
        // leaves the current value.
        if (source["settings"]["prompt_referal_level"] != null) {
            bulbulyatorActive = (source["settings"]["prompt_referal_level"].ToString() == "0") ? true : false;
        }

		// A missing count means 0.
		session = (source ["session_count"] != null) ? (int)source ["session_count"] : 0;

        if(source["integrations"] != null)
        {
            // The server's list replaces the one an earlier sync gave.
            integrations.Clear();
            foreach (JToken action in source["integrations"])
            {
                integrations.Add((int)action);
            }
        }
    }
	

	/// <summary>
	/// Hands the level_statistics part to the fresh LevelStatisticsData that Clean has just
	/// created.
	/// </summary>
	private void LoadLevelStatistics (JToken source)
	{
		levelStatistics.Load (source ["level_statistics"]);
	}

	public void LoadFromSave ()
	{
		Clean ();

		// Emptied so that the three starting whip boosts from Init are dropped and only the saved
		// counts remain.
		boosts.Clear ();
		buffs.Clear ();
		
		JObject data = new JObject ();
        // A PlayerPrefs entry under the platform key is preferred; without it the copy comes from
        // UserDataManager, and a null result there leaves every value as it was after Clean.
        if (PlayerPrefs.HasKey(UserDataManager.GetCurrentUserDataPlatform())) {
            data = JObject.Parse(PlayerPrefs.GetString(UserDataManager.GetCurrentUserDataPlatform()));
        }
        else
        {
            data = LoadData();
        }

		if (data != null)
			ParseData (data);
	}

	/// <summary>
	/// Fills the fields from a saved object. Most missing keys fall back to the Init defaults, but
	/// the five notification flags, LastLevelOpenedOnMap, uid and socialUID keep whatever they held
	/// before.
	/// </summary>
	protected void ParseData (JObject data)
	{
		ParseBoosts (data);
		ParseBuff (data);
		ParseLife (data);
		ParseMoney (data);
		ParseLevelStatistics (data);
		ParseVirality (data);
		ParseTutorial (data);

		if (data.GetValue ("uid") != null) {
			uid = (string)data.GetValue ("uid");
		}

		if (data.GetValue ("socialUID") != null) {
			socialUID = (string)data.GetValue ("socialUID");
		}
		// Personal fields from the save are taken only while localSave is true; otherwise the
		// values already set are kept.
		if (data.GetValue ("socialID") != null && localSave) {
			socialID = (string)data.GetValue ("socialID");
		}
		if (data.GetValue ("isFirstRunVK") == null) {
			isFirstRunVK = false;
		} else {
			isFirstRunVK = (bool)data ["isFirstRunVK"];
		}
		
		name = (string)data ["name"];

        // The referral flag defaults to true when missing, unlike the done flags below, which
        // default to false.
        if (data.GetValue("bulbulyator") == null)
        {
            bulbulyatorActive = true;
        }
        else
        {
            bulbulyatorActive = (bool)data["bulbulyator"];
        }

        if (data.GetValue("appRate") == null)
        {
            appRateDone = false;
        }
        else
        {
            appRateDone = (bool)data["appRate"];
        }

        if (data.GetValue("notificationIOS") == null)
        {
            notificationAllowDone = false;
        }
        else
        {
            notificationAllowDone = (bool)data["notificationIOS"];
        }

        if (data.GetValue("likeGroup") == null)
        {
            likeGroupDone = false;
        }
        else
        {
            likeGroupDone = (bool)data["likeGroup"];
        }

        if (data.GetValue("shareFriends") == null)
        {
            shareFriendsDone = false;
        }
        else
        {
            shareFriendsDone = (bool)data["shareFriends"];
        }

        if (data.GetValue ("firstName") != null && localSave) {
			firstName = (string)data.GetValue ("firstName");
		}

		if (data.GetValue ("lastName") != null && localSave) {
			lastName = (string)data.GetValue ("lastName");
		}

		if (data.GetValue ("bdate") != null && localSave) {
			bdate = (string)data.GetValue ("bdate");
		}

		if (data.GetValue ("sex") != null && localSave) {
			sex = (string)data.GetValue ("sex");
		}

		if (data.GetValue ("avatar") != null && localSave) {
			avatar = (string)data.GetValue ("avatar");
		}

		// Reset before reading, so a save without the key leaves an empty list. RemoveEmptyEntries
		// makes an empty saved string give an empty list rather than one empty id, and "a,b" gives
		// a and b.
		viralityFriends = new List<string> ();
		
		if (data.GetValue ("viralityFriends") != null) {
			viralityFriends = data.GetValue ("viralityFriends").ToString ().Split (new [] {','}, StringSplitOptions.RemoveEmptyEntries).ToList ();
		}

		notAppInvites = new List<string> ();
		
		if (data.GetValue ("notAppInvites") != null) {
			notAppInvites = data.GetValue ("notAppInvites").ToString ().Split (new [] {','}, StringSplitOptions.RemoveEmptyEntries).ToList ();
		}

		if (data.GetValue ("viralityFriendsUpdateTime") != null) {
			viralityFriendsUpdateTime = (string)data.GetValue ("viralityFriendsUpdateTime");
		}

		// A value of 0 tells CheckLocalTimestamp to start a new window from now.
		if (data.GetValue ("localTimestamp") == null) {
			initTimestamp = 0;
		} else {
			initTimestamp = (int)data.GetValue ("localTimestamp");
		}

		if (data.GetValue ("sendRequestCount") == null) {
			sendRequestCount = 0;
		} else {
			sendRequestCount = (int)data.GetValue ("sendRequestCount");
		}
		// The requests of a day: the count starts again once a day has passed.
		CheckLocalTimestamp (24 * 60);

		if (data.GetValue ("secondaryPanel_reqCount") == null) {
			secondaryPanel_requestCount = 0;
		} else {
			secondaryPanel_requestCount = (int)data.GetValue ("secondaryPanel_reqCount");
		}

		// Dates are stored as tick counts; new DateTime(0) is the zero date used when a key is
		// missing.
		if (data.GetValue ("dailyBonusLastTaken") == null) {
			dailyBonusLastTaken = new DateTime (0);
		} else {
			dailyBonusLastTaken = new DateTime ((long)data.GetValue ("dailyBonusLastTaken"));
		}

		if (data.GetValue ("dailyBonusLastSeen") == null) {
			dailyBonusLastSeen = new DateTime (0);
		} else {
			dailyBonusLastSeen = new DateTime ((long)data.GetValue ("dailyBonusLastSeen"));
		}

		if (data.GetValue ("dailyBonusLastInc") == null) {
			dailyBonusLastInc = new DateTime (0);
		} else {
			dailyBonusLastInc = new DateTime ((long)data.GetValue ("dailyBonusLastInc"));
		}
		
		if (data.GetValue ("secondaryPanelLastReq") == null) {
			secondaryPanel_lastRequest = new DateTime (0);
		} else {
			secondaryPanel_lastRequest = new DateTime ((long)data.GetValue ("secondaryPanelLastReq"));
		}

		if (data.GetValue ("dailyBonusGrade") == null) {
			dailyBonusGrade = 1;
		} else {
			dailyBonusGrade = (int)data.GetValue ("dailyBonusGrade");
		}

		if (data.GetValue ("showNotificationWindow") != null) {
			showNotificationWindow = (bool)data.GetValue ("showNotificationWindow");
		} else {
			showNotificationWindow = false;
		}
		// The last-shown value is read only while the window is enabled; otherwise it keeps its
		// previous value.
		if (showNotificationWindow && data.GetValue ("lastShowNotification") != null){
			lastShowNotification = (int)data.GetValue ("lastShowNotification");
		}

        if (data.GetValue("showRateApp") != null)
        {
            showRateApp = (bool)data.GetValue("showRateApp");
        }
        else
        {
            // Unlike the notification window, the rate prompt defaults to on.
            showRateApp = true;
        }
        if (showRateApp && data.GetValue("lastShowRateApp") != null)
        {
            lastShowRateApp = (int)data.GetValue("lastShowRateApp");
        }
        
        // Each flag is overwritten only when its key exists; Init sets all five to true.
        if (data.GetValue("MainNotification") != null)
        {
            mainNotification = (bool)data.GetValue("MainNotification");
        }
        if (data.GetValue("LiveNotification") != null)
        {
            liveNotification = (bool)data.GetValue("LiveNotification");
        }
        if (data.GetValue("NewsNotification") != null)
        {
            newsNotification = (bool)data.GetValue("NewsNotification");
        }
        if (data.GetValue("SpecialNotification") != null)
        {
            specialNotification = (bool)data.GetValue("SpecialNotification");
        }
        if (data.GetValue("PostsNotification") != null)
        {
            postsNotification = (bool)data.GetValue("PostsNotification");
        }

        if (data.GetValue("LastLevelOpenedOnMap") != null)
        {
            iLastLevelOpenedFromMap = (int)data.GetValue("LastLevelOpenedOnMap");
        }




        // A missing key means 0, the same rule Load uses for session_count.
        session = (data.GetValue ("session_count") != null) ? (int)data.GetValue ("session_count") : 0;
	}

	/// <summary>
	/// The saved value is an object of id to count, with counts written as strings by
	/// SerializeBoosts. Convert.ToInt32 reads both strings and numbers, so {"12":"3"} gives
	/// boosts[12] = 3. Each entry replaces any existing count for its id.
	/// </summary>
	protected void ParseBoosts (JObject data)
	{
		JToken boosts = data ["boosts"];
		JObject boostsData = JObject.Parse (boosts.ToString ());
		foreach(var boost in boostsData) {
			int boostId = System.Convert.ToInt32 (boost.Key);
			int boostCount = System.Convert.ToInt32 (boost.Value);
			instance.boosts [boostId] = boostCount;
		}
	}

	/// <summary>
	/// Same layout as boosts, but each value is the timestamp AddBuff stored: 0 for buffs that are
	/// not infinity-life ones.
	/// </summary>
	protected void ParseBuff (JObject data)
	{
		JToken buffs = data ["buffs"];
		// With no buffs key the dictionary stays empty, because LoadFromSave cleared it.
		if (buffs == null)
			return;

		JObject buffsData = JObject.Parse (buffs.ToString ());
		foreach(var buff in buffsData) {
			int buffId = System.Convert.ToInt32 (buff.Key);
			int timestamp = Convert.ToInt32(buff.Value);
			instance.buffs [buffId] = timestamp;
		}
	}

	protected void ParseLife (JObject data)
	{
		JToken lifeData = data ["life"];		
		instance.life.LoadFromSave (lifeData);
	}

	protected void ParseMoney (JObject data)
	{
		JToken moneyData = data ["money"];
		instance.money.LoadFromSave (moneyData);
	}

	protected void ParseLevelStatistics (JObject data)
	{
		JToken levelStatisticsData = data ["levelStatistics"];
		instance.levelStatistics.LoadFromSave (levelStatisticsData);
	}
	
	protected void ParseVirality (JObject data)
	{
		// Convert.ToInt32 of a null token is 0, so a save without virality sets the count to 0.
		// The setter fires onMessageCountChange either way.
		int messageCount = System.Convert.ToInt32 (data ["virality"]);
		instance.viralityCount = messageCount;
	}

	private void ParseTutorial (JObject data)
	{
		JToken tutorialData = data ["tutorial"];
		tutorial.LoadFromSave (tutorialData);
    }

    /// <summary>
    /// Writes the whole current state each time, building a new JSON string through MakeJsonData.
    /// </summary>
    public void Save ()
	{
        

        string jsonData = MakeJsonData();
        SaveData(jsonData);
	}
	/// <summary>
	/// Counts are written as strings; ParseBoosts converts them back.
	/// </summary>
	protected JObject SerializeBoosts ()
	{
		JObject res = new JObject ();
		
		foreach(var boost in instance.boosts) {
			string boostId = boost.Key.ToString ();
			string boostCount = boost.Value.ToString ();
			res.Add (boostId, boostCount);
		}
		
		return res;
	}

	protected JObject SerializeBuffs ()
	{
		JObject res = new JObject ();
		
		foreach(var buff in instance.buffs) {
			string buffId = buff.Key.ToString ();
			string timestamp = buff.Value.ToString();
			res.Add (buffId, timestamp);
		}
		
		return res;
	}

	protected JObject SerializeLife ()
	{
		return instance.life.ToJson();
	}

	protected JObject SerializeMoney ()
	{
		return instance.money.ToJson();
	}

	public JObject SerializeLevelStatistics ()
	{
		return instance.levelStatistics.ToJson ();
	}
	
	protected int SerializeViralityCount ()
	{
		return instance.viralityCount;
	}
	
	private string SerializeTutorial ()
	{
		return instance.tutorial.ToJson ();
	}

	private string SerializeFriends ()
	{
		return Concat (instance.viralityFriends);
	}

	/// <summary>
	/// Joins the items with commas and trims the trailing one: ["a","b"] gives "a,b", and an empty
	/// list gives the empty string. ParseData splits the result back with RemoveEmptyEntries.
	/// </summary>
	public static string Concat (IEnumerable<String> array)
	{
		var result = new StringBuilder ();
		foreach (var i in array) {
			result.Append (i + ",");
		}
		if (result.Length > 0)
			result.Remove (result.Length - 1, 1);

		return result.ToString ();
	}

	/// <summary>
	/// Every key here is one that ParseData reads, so a name must change in both places together;
	/// JObject.Add throws if a key is added twice.
	/// </summary>
	public string MakeJsonData ()
	{
		JObject data = new JObject ();
		data.Add ("session_count", session);

		data.Add ("boosts", SerializeBoosts());
		data.Add ("buffs", SerializeBuffs());
		data.Add ("life", SerializeLife());
		data.Add ("money", SerializeMoney());
		data.Add ("levelStatistics", SerializeLevelStatistics());
		data.Add ("virality", SerializeViralityCount());
		data.Add ("tutorial", SerializeTutorial());
		data.Add ("uid", uid);
		data.Add ("socialID", socialID);
		data.Add ("socialUID", socialUID);
		data.Add ("isFirstRunVK", isFirstRunVK);
		
		data.Add ("name", name);
        data.Add ("bulbulyator", bulbulyatorActive);
        data.Add("appRate", appRateDone);
        data.Add("notificationIOS", notificationAllowDone);
        data.Add("likeGroup", likeGroupDone);
        data.Add("shareFriends", shareFriendsDone);
        data.Add ("firstName", firstName);
		data.Add ("lastName", lastName);
		data.Add ("bdate", bdate);
		data.Add ("sex", sex);
		data.Add ("avatar", avatar);
		data.Add ("localTimestamp", initTimestamp);
		data.Add ("sendRequestCount", sendRequestCount);
		data.Add("secondaryPanel_reqCount", secondaryPanel_requestCount);
		data.Add ("viralityFriends", SerializeFriends());
		data.Add ("notAppInvites", Concat(notAppInvites));
		data.Add ("viralityFriendsUpdateTime", viralityFriendsUpdateTime);
		// DateTime values go out as Ticks and come back through new DateTime(long).
		data.Add ("dailyBonusLastTaken", dailyBonusLastTaken.Ticks);
		data.Add ("dailyBonusLastSeen", dailyBonusLastSeen.Ticks);
		data.Add ("dailyBonusLastInc", dailyBonusLastInc.Ticks);
		data.Add ("dailyBonusGrade", dailyBonusGrade);
		data.Add ("secondaryPanelLastReq", secondaryPanel_lastRequest.Ticks);
		data.Add ("showNotificationWindow", showNotificationWindow);
		data.Add ("lastShowNotification", lastShowNotification);
		data.Add ("showRateApp", showRateApp);
		data.Add ("lastShowRateApp", lastShowRateApp);

        data.Add ("MainNotification", mainNotification);
        data.Add ("LiveNotification", liveNotification);
        data.Add ("NewsNotification", newsNotification);
        data.Add ("SpecialNotification", specialNotification);
        data.Add ("PostsNotification", postsNotification);

        data.Add("LastLevelOpenedOnMap", iLastLevelOpenedFromMap);

        return data.ToString ();
	}
	
	/// <summary>
	/// Hands the JSON text to UserDataManager.SetUserData, the same store LoadData reads through
	/// GetUserData.
	/// </summary>
	protected void SaveData (string data)
	{
		UserDataManager.SetUserData (data);
	}

	public void AddBoost (int id, int count)
	{		
		int current = (boosts.ContainsKey (id)) ? boosts [id] : 0;		
		// A stored count of 0 or below is replaced rather than added to. With 3 stored, adding 2
		// gives 5; with 0 stored or no entry, it gives 2.
		boosts [id] = (current > 0) ? (current + count) : count;
		
		if (onBoostCountChange != null)
			onBoostCountChange.Invoke ();
	}

	/// <summary>
	/// The id must be known to BuffLibrary, because its item's flags are read right away.
	/// </summary>
	public void AddBuff (int id)
	{
		BuffLibItem buff = BuffLibrary.instance.GetItem(id);
		
		int timestamp = 0;
		
		// Raises the temporary maximum lives by the buff's maxLiving bonus at the moment the buff
		// is granted.
		if (buff.isMaxLife) {
			instance.life.ChangeTempMaxCount (buff.bonus.maxLiving);
		}

		// Only the infinity-life buffs record when they started; other buffs are stored with 0.
		if (buff.isInfinityLifeDay || buff.isInfinityLife3Day || buff.isInfinityLifeWeekly) {
            timestamp = PFExtensions.PFExtension.GetTimestamp();
		}
		
		// A buff granted again replaces the one held.
		instance.buffs [id] = timestamp;
	}

    /// <summary>
    /// Removes the first matching id; an id not in the list is ignored.
    /// </summary>
    public void RemoveIntegration(int integrationID)
    {
        
        integrations.Remove(integrationID);
    }

    /// <summary>
    /// Integration ids, replaced from the server payload in Load; they are not part of the saved
    /// JSON.
    /// </summary>
    public List<int> integrations = new List<int>();


    public void DecrementBoost (int boost)
	{
		// The id must already be in boosts, since reading an absent key throws
		// KeyNotFoundException; the count never goes below 0.
		int count = boosts [boost];
		boosts [boost] = (count > 0) ? (count - 1) : 0;
		
		if (onBoostCountChange != null)
			onBoostCountChange.Invoke ();
	}
	
	/// <summary>
	/// Looks up the level whose id is levelStatistics.currentLevel, so the result changes whenever
	/// the statistics are reloaded.
	/// </summary>
	public LevelLibItem CurrentUnlockedLevel {
		get {
			return LevelLibrary.instance.GetItem (levelStatistics.currentLevel);
		}
	}

	protected static string GetCurrentUserFilePath ()
	{
		return GetUserFilePath (
			SettingsManager.GetSettingValue(SettingsManager.SETTINGS.platform),
			SettingsManager.GetSettingValue(SettingsManager.SETTINGS.id)
			);
	}
	
	/// <summary>
	/// Builds the per-user path: platform "local" and id "5" give the persistent data path followed
	/// by /UserData/local_5.
	/// </summary>
	protected static string GetUserFilePath (string platform, string id)
	{
		string filepath = FileManager.GetPersistentDataPath () + "/" + "UserData" + "/" + platform + "_" + id;

		return filepath;
	}
	
	/// <summary>
	/// Returns null when UserDataManager has nothing stored, which LoadFromSave treats as no saved
	/// data.
	/// </summary>
	protected static JObject LoadData ()
	{
		string fileData = UserDataManager.GetUserData ();
		
		JObject data = null;
	
		if(fileData != null)
		    data = JObject.Parse(fileData);
		
		return data;
	}

	/// <summary>
	/// True when a PlayerPrefs entry exists under the current platform key; otherwise it checks for
	/// the file at GetCurrentUserFilePath.
	/// </summary>
	public static bool HasLocalCopy ()
	{
        if (PlayerPrefs.HasKey(UserDataManager.GetCurrentUserDataPlatform())) {
            return PlayerPrefs.HasKey(UserDataManager.GetCurrentUserDataPlatform());
        }
		return FileManager.GetFileExists (GetCurrentUserFilePath ());
	}

	public string GetLevelStatistics()
	{
		return levelStatistics.ToAuthorizeJson ();
	}

    public void ApplyDrops (Drops drops)
	{
		foreach (BaseDropItem drop in drops.items) {
			ApplyDrop(drop);
		}
	}
	
	/// <summary>
	/// Dispatches on the drop's runtime type; a drop of any other type changes nothing.
	/// </summary>
	public void ApplyDrop (BaseDropItem drop)
	{
		if (drop is MoneyDropItem) {
			MoneyDropItem moneyDrop = drop as MoneyDropItem;
			money.AddCount(moneyDrop.currency, moneyDrop.count);	
		}
		else if (drop is LifeDropItem) {
			LifeDropItem lifeDrop = drop as LifeDropItem;
			life.ChangeCount(lifeDrop.count);
			// The auto-increment clock restarts after a drop adds lives.
			instance.life.UpdateLastAutoIncrementTime();
		}
		else if (drop is BoostDropItem) {			
			BoostDropItem boostDrop = drop as BoostDropItem;
			AddBoost(boostDrop.libItem, boostDrop.count);
		}
		else if (drop is BuffDropItem) {
			BuffDropItem buffDrop = drop as BuffDropItem;
			AddBuff(buffDrop.id);
		}
	}

	/// <summary>
	/// Resets only level statistics and the message count; boosts, buffs, money and life are
	/// handled by their own load steps.
	/// </summary>
	private void Clean ()
	{
		levelStatistics = new LevelStatisticsData ();
		viralityCount = 0;
    }

    /// <summary>
    /// Reads another saved user's money without touching this instance, and returns 0 when neither
    /// a file nor a PlayerPrefs entry exists for that platform and id.
    /// </summary>
    public static int GetMoneyToAuthorizeFromJson (string platform, string id)
	{
		if(!FileManager.GetFileExists(GetUserFilePath(platform, id)) &&
             !PlayerPrefs.HasKey(platform + "_" + id))
		{
			Debug.Log("User file \"" + GetUserFilePath(platform, id) + "\" not found!");
			return 0;
		}	

        string modelData = "0";
        // The PlayerPrefs entry, keyed platform_id, wins over the stored file.
        if (PlayerPrefs.HasKey(platform + "_" + id))
        {
            modelData = PlayerPrefs.GetString(platform + "_" + id);
        }
		else
            modelData = UserDataManager.GetUserData(platform, id);

        JObject data = JObject.Parse (modelData);

		JToken moneyData = data ["money"];

        JObject moneyResult = JObject.Parse(moneyData.ToString());

        // Returns the count of the first currency in the money object and ignores the rest; an
        // empty object gives 0.
        foreach (var currency in moneyResult)
        {
            int moneyCount = System.Convert.ToInt32(currency.Value);

            return moneyCount;
        }
				
		return 0;
	}

	/// <summary>
	/// Builds a compact array of level and bestScore pairs from levelStatistics.lastData of another
	/// saved user, or returns "[]" when no copy exists.
	/// </summary>
	public static string GetLevelStatisticToAuthorizeFromJson (string platform, string id)
	{
        if (!FileManager.GetFileExists(GetUserFilePath(platform, id)) && !PlayerPrefs.HasKey(platform + "_" + id))
		{
			Debug.Log("User file \"" + GetUserFilePath(platform, id) + "\" not found!");
			return "[]";
		}

        string modelData = "[]";
        if (PlayerPrefs.HasKey(platform + "_" + id))
        {
            modelData = PlayerPrefs.GetString(platform + "_" + id);
        }
        else
            modelData = UserDataManager.GetUserData(platform, id);
        
		JObject data = JObject.Parse (modelData);

		JToken levelStatisticsData = data ["levelStatistics"]["lastData"];

        JObject levelStatisticsResult = JObject.Parse(levelStatisticsData.ToString());

		// For example, two levels with scores 500 and 320 give [[1,500],[2,320]] once the
		// whitespace is stripped below.
		JArray result = new JArray ();
        foreach (var levelData in levelStatisticsResult)
        {
           JArray levelResult = new JArray();
            levelResult.Add(levelData.Value["level"]);
            levelResult.Add(levelData.Value["bestScore"]);

            result.Add(levelResult);
        }
		
        
		string resultString = result.ToString();
		
		string newString;
		
		// Removes every space, newline and carriage return that ToString's indented output adds,
		// leaving one compact line.
		newString = resultString.Replace(" ", string.Empty);
		newString = newString.Replace("\n", string.Empty);
		newString = newString.Replace("\r", string.Empty);
		
		return newString;
	}

	/// <summary>
	/// The interval is in minutes, and a zero initTimestamp starts a window now. Once now passes
	/// the start plus the interval, the window restarts and sendRequestCount returns to 0. With an
	/// interval of 1440 and a start 25 hours ago the count resets; at 23 hours it stays.
	/// </summary>
	public void CheckLocalTimestamp (double interval)
	{
		if (instance.initTimestamp == 0) {
            instance.initTimestamp = PFExtensions.PFExtension.GetTimestamp();
		}

		DateTime initTimestamp = PFExtensions.PFExtension.TimestampToDateTime (instance.initTimestamp);
		DateTime nextSendTimestamp = initTimestamp.AddMinutes (interval);
		
		DateTime now = PFExtensions.PFExtension.TimestampToDateTime (PFExtensions.PFExtension.GetTimestamp ());

		if (now > nextSendTimestamp) {
            instance.initTimestamp = PFExtensions.PFExtension.GetTimestamp();
			instance.sendRequestCount = 0;
		}
	}
	
	/// <summary>
	/// Rebuilds the invite queue from a shuffled copy of FriendsManager.notAppFriends, so the
	/// shared list keeps its own order. Earlier invites are forgotten and the refresh time is
	/// stamped with DateTime.Now.
	/// </summary>
	private void PopulateViralityFriends ()
	{
		List<BaseFriendData> notAppFriends = new List<BaseFriendData> (FriendsManager.notAppFriends);
		
		ArrayHelper.Shuffle (notAppFriends);
		
		instance.viralityFriends = new List<string> ();
		instance.notAppInvites.Clear ();
		
		foreach (BaseFriendData friend in notAppFriends) {
			instance.viralityFriends.Add (friend.soicalID);
		}
		
		instance.viralityFriendsUpdateTime = DateTime.Now.ToString ();
	}
	
	/// <summary>
	/// Refills the queue when it has never been filled or when the last fill is at least 24 hours
	/// old; otherwise the saved queue is kept.
	/// </summary>
	public void InitializeViralityFriends ()
	{
		if (instance.viralityFriendsUpdateTime == string.Empty) {
			PopulateViralityFriends ();
			
			return;
		}
		
		// The stamp is parsed with the current culture, the same culture that wrote it with
		// ToString.
		DateTime timestamp = DateTime.Parse (instance.viralityFriendsUpdateTime);
		
		if (DateTime.Now.Subtract (timestamp) >= new TimeSpan (24, 0, 0)) {
			PopulateViralityFriends ();
		}
	}
	
	public bool HasViralityFriends ()
	{
		return instance.viralityFriends.Count > 0;
	}
	
	/// <summary>
	/// Takes ids from the front until one not yet in notAppInvites turns up, records it there and
	/// returns it. With queue [a, b] and a already invited, a is dropped and b is returned. The
	/// empty string means the queue is used up.
	/// </summary>
	public string GetViralityFriend ()
	{
        if (viralityFriends.Count > 0)
        {


            string friendID = viralityFriends[0];
            viralityFriends.RemoveAt(0);

            if(notAppInvites.IndexOf(friendID) >= 0)
            {

                return GetViralityFriend();
            }
            notAppInvites.Add(friendID);

            return friendID;
        }
        else
        {
            return string.Empty;
        }
		
	}
	
	/// <summary>
	/// Sets every field to its starting value: the player begins with three whip boosts and daily
	/// bonus grade 1, and Main.dailyBonusShown is cleared as well.
	/// </summary>
	public void Init ()
	{
		life = new PlayerLifeData ();
		money = new PlayerMoneyData ();
		boosts = new Dictionary<int, int> ();
		boosts.Add (BoostLibrary.ID_WHIP, 3);
		buffs = new Dictionary<int, int> ();
		levelStatistics = new LevelStatisticsData ();
		tutorial = new PlayerTutorialData ();

		name = "GarmeRel";

        bulbulyatorActive = true;
        appRateDone = false;
        likeGroupDone = false;
        shareFriendsDone = false;
		
		initTimestamp = 0;
		sendRequestCount = 0;
		secondaryPanel_requestCount = 0;

		viralityFriends = new List<string> ();
		viralityFriendsUpdateTime = string.Empty;

		dailyBonusGrade = 1;
		dailyBonusLastTaken = new DateTime (0);
		dailyBonusLastSeen = new DateTime (0);
		dailyBonusLastInc = new DateTime (0);
		Main.dailyBonusShown = false;

		showRateApp = true;
		lastShowRateApp = 0;

		iLastLevelOpenedFromMap = 1;

		mainNotification = true;
		showNotificationWindow = false;

		newsNotification = true;
		liveNotification = true;
		specialNotification = true;
		postsNotification = true;

		lastShowNotification = 0;

	}

    /// <summary>
    /// The setter fires onMessageCountChange on every assignment, even when the value is unchanged.
    /// </summary>
    public int viralityCount
    {
        set
        {
            messageCount = value;

            if (onMessageCountChange != null)
                onMessageCountChange.Invoke();
        }

        get
        {
            return messageCount;
        }
    }

    /// <summary>
    /// A null assignment stores "0", so the getter never returns null.
    /// </summary>
    public string socialID {
		set{ 
			if(value != null)
				_socialID = value;
			else 
				_socialID = "0";
		}

		get {
			return _socialID;
		}
	}

	/// <summary>
	/// When false, ParseData keeps the current socialID, names, birth date, sex and avatar instead
	/// of the values in the save.
	/// </summary>
	public bool localSave = true;
}
