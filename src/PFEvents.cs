/*
 * Sends purchase checks and batched analytics log records to a game server through Unity's WWW,
 * and keeps unsent log records in a JSON file between runs. Purchase and PurchaseAndroid post a
 * form to billing.php, and a coroutine calls the purchase callback only when the request succeeds
 * and the body is not "ERROR". LogTable's AddTransaction* and AddUser methods each build one
 * JObject and append it to the shared static LogTable.jarr, which drops its oldest record once it
 * holds MAX_TABLES. LogSend runs on pause and quit: it merges the file's records with the
 * in-memory ones, then either posts them to game.php or, when offline or when the request fails,
 * trims them to the newest MAX_TABLES and writes them back to the file.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Newtonsoft.Json.Linq;

public class PFEvents
	: MonoBehaviour
{
	/// <summary>
	/// Both URL properties call TALTETRA.ServerAddress.Of on every access, so the address is
	/// resolved again for each request.
	/// </summary>
	private static string PF_API_ANDROID_URL { get { return TALTETRA.ServerAddress.Of("http://game-api.example"); } }
	private static string PF_API_ANDROID_TRY_URL { get { return TALTETRA.ServerAddress.Of("http://game-api.example"); } }
	private const int MAX_EVENTS = 30;
	
	private int PF_API_VERSION = 1;
	
	/// <summary>
	/// Used only to turn UtcNow into whole Unix seconds for payment_stamp.
	/// </summary>
	System.DateTime UNIX_EPOCH = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
	
	public void Init()
	{
	}

	/// <summary>
	/// Maps productIdentifier to the numeric bank id for the form, but the callback later receives
	/// the identifier string, not that id.
	/// </summary>
	public void Purchase(string reciept, string productIdentifier, System.Action<string> purchaseCallback)
	{
		WWWForm form = new WWWForm();
		form.AddField ("version", PF_API_VERSION);
		form.AddField ("user_id", UserData.instance.uid);
		form.AddField ("hash", reciept);

		int productId = BankLibrary.instance.GetByIdentifier(productIdentifier).id;
		form.AddField ("bank_id", productId);

		WWW www = new WWW(PF_API_ANDROID_URL+"/billing.php", form);

		StartCoroutine(WaitForPurchaseRequest(www, purchaseCallback, reciept, productIdentifier));
	}
	
	/// <summary>
	/// Starts the same coroutine as Purchase, passing an empty receipt and the sku as the value
	/// that the callback receives on success.
	/// </summary>
	public void PurchaseAndroid(string purchaseToken, string packageName, string sku, System.Action<string> purchaseCallback)
	{
		WWWForm form = new WWWForm();
		form.AddField ("version", PF_API_VERSION);
		form.AddField ("user_id", UserData.instance.uid);
		form.AddField ("sku", sku);
		form.AddField ("package_name", packageName);
		form.AddField ("purchase_token", purchaseToken);
		// The int cast truncates, so a moment 1700000000.9 seconds after the epoch is sent as
		// 1700000000.
		form.AddField ("payment_stamp", (int)(System.DateTime.UtcNow - UNIX_EPOCH).TotalSeconds);

		WWW www = new WWW(PF_API_ANDROID_URL+"/billing.php", form);

        StartCoroutine(WaitForPurchaseRequest(www, purchaseCallback, string.Empty, sku));
	}

	/// <summary>
	/// A request counts as successful when WWW reports no transport error and the body is anything
	/// other than exactly "ERROR". Both kinds of failure show the localized "purchase-error" popup
	/// and skip the callback.
	/// </summary>
	private IEnumerator WaitForPurchaseRequest(WWW www, System.Action<string> purchaseCallback, string reciept, string productIdentifier)
	{
		yield return www;

		if (www.error == null)
		{
			Debug.Log("TALTETRA Purchase request Text: " + www.text);	
			if(www.text != "ERROR")
			{
				if (purchaseCallback != null) {
					purchaseCallback(productIdentifier);
				}
			}
			else
			{
				WindowsManager.instance.ShowPopup(LocaleManager.instance.GetItem("purchase-error"));
			}
		}
		else
		{	
			Debug.Log("TALTETRA Purchase request Error: " + www.error);	
			WindowsManager.instance.ShowPopup(LocaleManager.instance.GetItem("purchase-error"));
		}
	}
	
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
	
	/// <summary>
	/// Only the pausing edge (pauseState true) queues a user snapshot and flushes, and this is
	/// skipped while GlobalSceneManager reports isLoad.
	/// </summary>
	void OnApplicationPause(bool pauseState)
	{
		if (pauseState == true)
		{
			if (GlobalSceneManager.instance.isLoad == false)
			{
				LogTable.AddUser();
				LogSend();
			}
		}
	}
	
	/// <summary>
	/// Unlike the pause handler, quitting queues the snapshot and flushes without checking isLoad.
	/// </summary>
	void OnApplicationQuit()
	{
		LogTable.AddUser();
		LogSend();
	}
	
	
	
	/// <summary>
	/// Does nothing when logging is disabled, and also when there are no records in the file or in
	/// memory.
	/// </summary>
	public void LogSend()
	{
		if (Controls.instance.logAvailable == false) return;
		
		JArray readedJarr = new JArray();
		// ReadFromFile also resets the file to an empty array, so from here on the records exist
		// only in memory until they are sent or written back.
		readedJarr = LogTable.ReadFromFile();
		if (LogTable.jarr != null && LogTable.jarr.Count > 0)
		{
			// File records come first and in-memory records after them, so the list stays
			// oldest-first and the trimming below keeps the newest.
			readedJarr = new JArray(readedJarr.Concat(LogTable.jarr));
		}
		
		if (readedJarr.Count == 0) return;
		LogTable.jarr = readedJarr;
		
		if (!InternetHelper.Available())
		{
			// Offline trimming keeps the last MAX_TABLES records: with 130 records,
			// Skip(30).Take(100) keeps records 31 to 130. WriteToFile then saves them and empties
			// jarr.
			if (LogTable.jarr.Count > LogTable.MAX_TABLES*1)
			{
				LogTable.jarr = new JArray(LogTable.jarr.Skip(LogTable.jarr.Count - LogTable.MAX_TABLES*1).Take(LogTable.MAX_TABLES*1));
			}
			LogTable.WriteToFile();
			
			return;
		}
		
		WWWForm form = new WWWForm();
		form.AddField ("method", "log");
		form.AddField ("action", "send");
		form.AddField ("data", LogTable.jarr.ToString());
		
		string url = string.Empty;
		// Debug builds post to the TRY address property and release builds to the main one.
		if (Debug.isDebugBuild == true)
		{
			url = PF_API_ANDROID_TRY_URL;
		}
		else
		{
			url = PF_API_ANDROID_URL;
		}
		
		WWW www = new WWW(url+"/game.php", form);
		// The list holds the exact tokens being sent, so a later success removes only those, and
		// records queued while the request is in flight stay in jarr.
		StartCoroutine(WaitForLogSendRequest(www, LogTable.jarr.ToList()));
	}
	
	private IEnumerator WaitForLogSendRequest(WWW www, List<JToken> sent)
	{
		yield return www;
		
		if (www.error == null)
		{
			// A server-reported error is only logged, and the sent records are removed anyway, so
			// they are not sent again.
			JToken resp = JToken.Parse(www.text)["response"];
			
			if (resp["error"] != null)
			{
				Debug.LogError("TALTETRA LogSend request Error: " + resp["error"]);	
			}
			
			foreach (JToken table in sent)
				LogTable.jarr.Remove(table);
		}
		else
		{	
			Debug.LogError("TALTETRA LogSend request Error: " + www.error);	
			
			// On a transport error every pending record, including any added during the request,
			// is trimmed to the newest MAX_TABLES and written to the file for the next LogSend.
			if (LogTable.jarr.Count > LogTable.MAX_TABLES*1)
			{
				LogTable.jarr = new JArray(LogTable.jarr.Skip(LogTable.jarr.Count - LogTable.MAX_TABLES*1).Take(LogTable.MAX_TABLES*1));
			}
			
			LogTable.WriteToFile();
		}
	}
}

/// <summary>
/// Holds the queue of pending analytics records in memory and in a file, and builds one record per
/// tracked event.
/// </summary>
public class LogTable
{
	public const int MAX_TABLES = 100;
	
	/// <summary>
	/// Computed once in the static initializer. The file holds the queue as JSON array text.
	/// </summary>
	private static string PATH = Application.persistentDataPath + "/LogTable.bin";
	
	/// <summary>
	/// Shared with PFEvents. WriteToFile and LogSend replace this array rather than clearing it, so
	/// a reference taken earlier can go stale.
	/// </summary>
	public static JArray jarr = new JArray();
	
	/// <summary>
	/// Bounded FIFO: at 100 records the oldest (index 0) is removed before the add, so the count
	/// never exceeds MAX_TABLES through this path.
	/// </summary>
	static void AddToList(JObject table)
	{
		if (jarr.Count >= MAX_TABLES)
		{
			jarr.RemoveAt(0);
		}
		
		jarr.Add(table);
	}
	
	/// <summary>
	/// Overwrites the file with the whole queue and then empties memory, leaving the file as the
	/// only copy. If the write throws, the exception is ignored and jarr stays unchanged, because
	/// the reset comes after the write.
	/// </summary>
	public static void WriteToFile()
	{
		try
		{
			if (File.Exists(PATH) == false)
			{
				FileStream file_stream = File.Create(PATH);
				file_stream.Close();
			}
			
			File.WriteAllText(PATH, jarr.ToString());
			jarr = new JArray();
		}
		catch
		{
			
		}
	}
	
	/// <summary>
	/// Returns the stored records and then resets the file so the same records are not read twice.
	/// A missing file yields an empty array. Unparsable content also yields an empty array and
	/// resets the file, so those records are dropped.
	/// </summary>
	public static JArray ReadFromFile()
	{
		JArray result = new JArray();
		
		try
		{
			if (File.Exists(PATH))
			{
				result = JArray.Parse(File.ReadAllText(PATH));
				CleanupFile();
			}
		}
		catch
		{
			CleanupFile();
		}
		
		return result;
	}
	
	/// <summary>
	/// Writes an empty JSON array only when the file already exists. Errors are ignored.
	/// </summary>
	public static void CleanupFile()
	{
		try
		{
			if (File.Exists(PATH))
			{
				File.WriteAllText(PATH, new JArray().ToString());	
			}
		}
		catch
		{
			
		}
	}
	
	/// <summary>
	/// With deltaTime 0 the device's local clock is used. Otherwise deltaTime is added to
	/// GetTimestamp before conversion: for example, 5 plus 1000 converts 1005.
	/// </summary>
	static DateTime GetCreationDate()
	{
		if (UserData.instance.deltaTime == 0)
		{
			return System.DateTime.Now;
		}
		else
		{
			double date = UserData.instance.deltaTime + PFExtensions.PFExtension.GetTimestamp();
			var time = PFExtensions.PFExtension.TimestampToDateTime(date);
			return time;
				
		}
	}
	
	public struct TransactionType
	{
		public static int CURRENCY2 = 2;
		public static int VIRALITY = 4;
		
		public static int BOOST = 55;
		public static int DAILY_BONUS = 63;
		public static int MARKET = 66;
		
		public static int LEVEL_LOSING = 37;
		public static int LEVEL_START = 40;
		public static int LEVEL_COMPLETE = 41;
	}
	
	/// <summary>
	/// When logging is disabled, returns an empty JObject and queues nothing, as every Add* method
	/// here does. Numeric fields are stored as strings.
	/// </summary>
	public static JObject AddTransactionBuy(int levelID, int objectType, int objectID, int amount)
	{
		var obj = new JObject();
		
		if (Controls.instance.logAvailable == false) return obj;
		
		obj.Add("table", "log_transaction_buy");
		obj.Add("user_id", UserData.instance.uid);
		obj.Add("level_id", levelID.ToString());
		
		var li = LevelLibrary.instance.GetItem(levelID);
		// A usual level with dotID 12 gives "12". Any other level gets its type, an underscore and
		// the dotID, such as type "X" with dotID 3 giving "X_3".
		obj.Add("real_level", li.isUsualType ? "" + li.dotID.ToString() : li.type + "_" + li.dotID.ToString());
		
		obj.Add("object_type", objectType.ToString());
		obj.Add("object_id", objectID.ToString());
		obj.Add("amount", amount.ToString());

		obj.Add("sid", UserData.instance.session.ToString());
		obj.Add("paid", "server::user.paid");

		obj.Add("user_level", UserData.instance.levelStatistics.currentLevel.ToString()); // =(select user.currentlevel)

		obj.Add("creation", GetCreationDate().ToString("yyyy-MM-dd HH:mm:ss")); // Дата создания
		obj.Add("device_id", SystemInfo.deviceUniqueIdentifier); // ID устройства по которыму произошли данная транзакция
		
		AddToList(obj);
		Debug.Log("LOG: " + obj["table"]);
		return obj;
	}
	/// <summary>
	/// level_id comes from the user's current level rather than from a parameter, and objectType is
	/// stored under "type", not "object_type".
	/// </summary>
	public static JObject AddTransactionGifts(int objectType, int objectID, int amount)
	{
		var obj = new JObject();

		if (Controls.instance.logAvailable == false) return obj;

		obj.Add("table", "log_transaction_gifts");
		obj.Add("user_id", UserData.instance.uid);
		obj.Add("level_id", UserData.instance.levelStatistics.currentLevel.ToString());
		
		var li = LevelLibrary.instance.GetItem(UserData.instance.levelStatistics.currentLevel);
		obj.Add("real_level", li.isUsualType ? "" + li.dotID.ToString() : li.type + "_" + li.dotID.ToString());
		
		obj.Add("sid", UserData.instance.session.ToString());
		obj.Add("paid", "server::user.paid");

		obj.Add("type", objectType.ToString());
		obj.Add("object_id", objectID.ToString());
		obj.Add("amount", amount.ToString());

		obj.Add("creation", GetCreationDate().ToString("yyyy-MM-dd HH:mm:ss")); // Дата создания
		obj.Add("device_id", SystemInfo.deviceUniqueIdentifier); // ID устройства по которыму произошли данная транзакция
		
		AddToList(obj);
		Debug.Log("LOG: " + obj["table"]);
		return obj;
	}
	/// <summary>
	/// level_time and the eight match counters are added as values of their own types, not as
	/// strings. The bool ToString calls produce "True" or "False".
	/// </summary>
	public static JObject AddTransactionLevel(int levelID, bool useBoost, bool useTurns, int turns, int status, int starsCount, int earnedPoints, int levelTime, Match3 natchSelf, Match3 matchAll)
	{
		var obj = new JObject();

		if (Controls.instance.logAvailable == false) return obj;

		obj.Add("table", "log_transaction_level");
		obj.Add("user_id", UserData.instance.uid);
		obj.Add("level_id", levelID.ToString());
		
		var li = LevelLibrary.instance.GetItem(levelID);
		obj.Add("real_level", li.isUsualType ? "" + li.dotID.ToString() : li.type + "_" + li.dotID.ToString());
		
		obj.Add("sid", UserData.instance.session.ToString());

		obj.Add("currency", UserData.instance.money.GetCount(CurrencyLibrary.instance.GetItem(CurrencyType.MONEY)).ToString());
		obj.Add("user_level", UserData.instance.levelStatistics.currentLevel.ToString()); // =(select user.currentlevel)
		obj.Add("life_count", UserData.instance.life.count.ToString());
		
		obj.Add("use_boost", useBoost.ToString());
		obj.Add("use_turns", useTurns.ToString());
		obj.Add("turns", turns.ToString());
		obj.Add("status", status.ToString()); // =(select levelstat.status)
		obj.Add("stars_count", starsCount.ToString()); // =(select levelstat.stars)
		obj.Add("earned_points", earnedPoints.ToString()); // =(select levelstat.totalscores)
		obj.Add("paid", "server::user.paid");

		obj.Add("creation", GetCreationDate().ToString("yyyy-MM-dd HH:mm:ss")); // Дата создания
		obj.Add("device_id", SystemInfo.deviceUniqueIdentifier); // ID устройства по которыму произошли данная транзакция
		obj.Add("level_time", levelTime);

		obj.Add("match_3_self", natchSelf.match3);
		obj.Add("match_line_self", natchSelf.matchLine);
		obj.Add("match_bomb_self", natchSelf.matchBomb);
		obj.Add("match_color_self", natchSelf.matchColor);

		obj.Add("match_3_all", matchAll.match3);
		obj.Add("match_line_all", matchAll.matchLine);
		obj.Add("match_bomb_all", matchAll.matchBomb);
		obj.Add("match_color_all", matchAll.matchColor);
		
		AddToList(obj);
		Debug.Log("LOG: " + obj["table"]);
		return obj;
	}	
	/// <summary>
	/// Records the use of an object on a level, with the same level fields as AddTransactionBuy but
	/// without type or amount.
	/// </summary>
	public static JObject AddTransactionSpend(int levelID, int objectID)
	{
		var obj = new JObject();

		if (Controls.instance.logAvailable == false) return obj;


		obj.Add("table", "log_transaction_spend");
		obj.Add("user_id", UserData.instance.uid);
		obj.Add("level_id", levelID.ToString());
		
		var li = LevelLibrary.instance.GetItem(levelID);
		obj.Add("real_level", li.isUsualType ? "" + li.dotID.ToString() : li.type + "_" + li.dotID.ToString());
		
		obj.Add("object_id", objectID.ToString());
		obj.Add("sid", UserData.instance.session.ToString());
		obj.Add("paid", "server::user.paid");

		obj.Add("user_level", UserData.instance.levelStatistics.currentLevel.ToString()); // =(select user.currentlevel)

		obj.Add("creation", GetCreationDate().ToString("yyyy-MM-dd HH:mm:ss")); // Дата создания
		obj.Add("device_id", SystemInfo.deviceUniqueIdentifier); // ID устройства по которыму произошли данная транзакция
		
		AddToList(obj);
		Debug.Log("LOG: " + obj["table"]);
		return obj;
	}

	/// <summary>
	/// Uses the current level, and stores dot_id in place of the real_level string that the other
	/// records carry.
	/// </summary>
	public static JObject AddTransactionPlatformAction(int objectID, bool appUser, string fromPID, string toPID, string objectType)
	{
		var obj = new JObject();

		if (Controls.instance.logAvailable == false) return obj;

		obj.Add("table", "platformAction");
		obj.Add("user_id", UserData.instance.uid);
		obj.Add("level_id", UserData.instance.levelStatistics.currentLevel.ToString());
		obj.Add("dot_id", LevelLibrary.instance.GetItem(UserData.instance.levelStatistics.currentLevel).dotID.ToString());
		obj.Add("sid", UserData.instance.session.ToString());
		obj.Add("paid", "server::user.paid");

		obj.Add("object_type", objectType);
		obj.Add("object_id", objectID.ToString());
		obj.Add("app_user", appUser.ToString());
		obj.Add("from_pid", fromPID);
		obj.Add("to_pid", toPID);

		obj.Add("creation", GetCreationDate().ToString("yyyy-MM-dd HH:mm:ss")); // Дата создания
		obj.Add("device_id", SystemInfo.deviceUniqueIdentifier); // ID устройства по которыму произошли данная транзакция
		
		AddToList(obj);
		Debug.Log("LOG: " + obj["table"]);
		return obj;
	}
	
	/// <summary>
	/// Snapshot of the user's currency, boosts and level, queued on every pause and quit.
	/// </summary>
	public static JObject AddUser()
	{
		var obj = new JObject();
		if (Controls.instance.logAvailable == false) return obj;
		
		UserData ud = UserData.instance;
		
		obj.Add("table", "log_user");
		obj.Add("user_id", ud.uid);
		obj.Add("currency", UserData.instance.money.GetCount(CurrencyLibrary.instance.GetItem(CurrencyType.MONEY)).ToString());
		obj.Add("device_language", Application.systemLanguage.ToString());
		
		int boostAll = 0;
		int boostPrices = 0;
		// Always writes keys boost1 to boost30. An id with no library entry, or a boost the user
		// lacks (TryGetValue sets count to 0), records "0".
		for (int i = 1; i <= 30; i++)
		{
			int count = 0;
			var boost = BoostLibrary.instance.GetItem(i);
			if (boost != null)
			{
				ud.boosts.TryGetValue(boost.id, out count);
				boostAll+=count;

				var product = MarketLibrary.instance.GetItemByBoost(boost.id);
				if (product != null)
				{
					// For a boost with count 2 and a market price of 50, this adds 100 to
					// boost_sum_price and 2 to boost_count.
					boostPrices+=product.price.count * count;
				}
			}
			obj.Add("boost"+i, count.ToString());
		}
		obj.Add("boost_count", boostAll.ToString());
		obj.Add("boost_sum_price", boostPrices.ToString());

		obj.Add("user_level", UserData.instance.levelStatistics.currentLevel.ToString()); 
		obj.Add("paid", "server::user.paid");
		obj.Add("sid", UserData.instance.session.ToString());
		
		obj.Add("register", "server::user.creation");
		
		obj.Add("date", GetCreationDate().ToString("yyyy-MM-dd")); // Дата создания
		obj.Add("creation", GetCreationDate().ToString("yyyy-MM-dd HH:mm:ss")); // Дата создания
		obj.Add("device_id", SystemInfo.deviceUniqueIdentifier); // ID устройства по которыму произошли данная транзакция
		
		AddToList(obj);
		Debug.Log("LOG: " + obj["table"]);
		return obj;
	}
}
