// Stand-in for the game's server: game.php of the mobile and social servers (sync, contacts and
// tops, gifts between players, the partner offers, the event log), as src/TALTETRA and PFEvents send
// them. A plain HTTP server on loopback, not the real server's code: it keeps what the requests tell
// it (players, their level statistics, gifts, offers taken), in memory or, given a file, in that file
// across runs, and answers each method and action with the JSON fields the client reads, as
// {"response": ...}; an error answer holds an "error" key. The friends in the Facebook stand-in's file
// (FACEBOOK_STANDIN) are players too, with the scores listed under their "levels" ([[level, score],
// ...]) and the gifts waiting for the file's player under their "gifts" ("give" a life sent, "ask" a
// life asked), taken in once, when the stand-in first meets the friend. It serves the game's library
// at the library_url it hands out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

public sealed class GameServer : IDisposable
{
	/// <summary>A player: social id "0" when they have no social account.</summary>
	public class Player
	{
		public string uid, socialId = "0", firstName = "", lastName = "", avatar = "", promptReferal = "1";
		public int sessions, lastSeen;
		public bool mobile;
		/// <summary>Level id to its best score and the time it was made.</summary>
		public SortedDictionary<int, int[]> levels = new SortedDictionary<int, int[]>();
		/// <summary>The library's integrations (partner offers) the player has taken.</summary>
		public HashSet<int> integrations = new HashSet<int>();
	}

	public class Gift
	{
		public int id, virality, creation;
		public string from, to, action;
		public bool done;
	}

	/// <summary>The library's virality of a life, which a given life becomes for its receiver.</summary>
	const int LIFE_GIFT = 1;
	/// <summary>The library's virality of a life asked for.</summary>
	const int LIFE_REQUEST = 2;

	public readonly string address;
	/// <summary>When set, every game.php call answers this error.</summary>
	public string error;
	/// <summary>By social id, or "device:" and the device id for a player with no social account.</summary>
	public readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
	public readonly List<Gift> gifts = new List<Gift>();
	public readonly JArray log = new JArray();
	readonly Dictionary<string, HashSet<string>> filters = new Dictionary<string, HashSet<string>>();
	readonly Dictionary<int, int[]> gradingPoints = new Dictionary<int, int[]>();
	readonly List<int> integrations = new List<int>();
	readonly byte[] library;
	readonly HttpListener listener = new HttpListener();
	/// <summary>The file it keeps what it holds in, or null to keep it in memory.</summary>
	readonly string file;
	int lastUid = 1000, lastGift;

	/// <summary>Starts listening on a free loopback port; address says where. Given a file, it starts
	/// from what the file holds and writes there what it holds after each call.</summary>
	public GameServer(string facebookFile = null, string file = null)
	{
		library = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "library.json"));
		JObject libraryData = JObject.Parse(Encoding.UTF8.GetString(library));
		foreach (JToken level in libraryData["levels"])
			gradingPoints[(int)level["id"]] = level["gradingPoints"].ToObject<int[]>();
		integrations.AddRange(libraryData["integrations"].Select(i => (int)i["id"]));
		this.file = file;
		if (File.Exists(file))
		{
			JObject saved = JObject.Parse(File.ReadAllText(file));
			foreach (KeyValuePair<string, Player> p in saved["players"].ToObject<Dictionary<string, Player>>())
				players.Add(p.Key, p.Value);
			gifts.AddRange(saved["gifts"].ToObject<List<Gift>>());
			log.Merge(saved["log"]);
			foreach (KeyValuePair<string, HashSet<string>> filter in saved["filters"].ToObject<Dictionary<string, HashSet<string>>>())
				filters.Add(filter.Key, filter.Value);
			lastUid = (int)saved["lastUid"];
			lastGift = (int)saved["lastGift"];
		}
		facebookFile = facebookFile ?? Environment.GetEnvironmentVariable("FACEBOOK_STANDIN");
		if (File.Exists(facebookFile))
		{
			JObject facebook = JObject.Parse(File.ReadAllText(facebookFile));
			foreach (JToken friend in facebook["friends"] ?? new JArray())
			{
				if (players.ContainsKey((string)friend["id"]))
					continue;
				Player p = players[(string)friend["id"]] = new Player { uid = (++lastUid).ToString(), socialId = (string)friend["id"],
					firstName = (string)friend["first_name"] ?? "", lastName = (string)friend["last_name"] ?? "",
					avatar = (string)friend["picture"] ?? "", mobile = friend["devices"] != null };
				foreach (JToken level in friend["levels"] ?? new JArray())
					p.levels[(int)level[0]] = new[] { (int)level[1], 0 };
				foreach (string action in friend["gifts"] ?? new JArray())
					gifts.Add(new Gift { id = ++lastGift, virality = action == "give" ? LIFE_GIFT : LIFE_REQUEST, from = p.socialId,
						to = (string)facebook["me"]["id"], action = action, creation = Now() });
			}
		}
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		listener.Prefixes.Add(address + "/");
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Dispose()
	{
		listener.Close();
	}

	void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			byte[] answer;
			lock (players)
			{
				answer = Answer(context.Request);
				if (file != null)
					Save();
			}
			if (answer == null)
				context.Response.StatusCode = 404;
			else
				context.Response.OutputStream.Write(answer, 0, answer.Length);
			context.Response.Close();
		}
	}

	/// <summary>Writes a new file and then puts it in place, so a run that ends meanwhile leaves the last one whole.</summary>
	void Save()
	{
		File.WriteAllText(file + ".new", new JObject { { "players", JObject.FromObject(players) }, { "gifts", JArray.FromObject(gifts) },
			{ "log", log.DeepClone() }, { "filters", JObject.FromObject(filters) }, { "lastUid", lastUid }, { "lastGift", lastGift } }.ToString());
		File.Move(file + ".new", file, true);
	}

	byte[] Answer(HttpListenerRequest request)
	{
		string path = request.Url.AbsolutePath;
		if (path.StartsWith("/lib_"))
			return library;
		Dictionary<string, string> form = new Dictionary<string, string>();
		foreach (string pair in new StreamReader(request.InputStream).ReadToEnd().Split('&'))
			if (pair.IndexOf('=') > 0)
				form[WebUtility.UrlDecode(pair.Substring(0, pair.IndexOf('=')))] = WebUtility.UrlDecode(pair.Substring(pair.IndexOf('=') + 1));
		return path == "/game.php" ? Encoding.UTF8.GetBytes(Call(form)) : null;
	}

	string Call(Dictionary<string, string> q)
	{
		if (error != null)
			return Error(error);
		string call = Get(q, "method") + "/" + Get(q, "action");
		if (call == "sync/default")
			return Sync(q);
		if (call == "advertising/drop")
		{
			// The offer is taken: later syncs no longer list it.
			Player taker = players.GetValueOrDefault(Key(q));
			int offer = int.Parse(Get(q, "integration_id", "0"));
			if (taker == null || !integrations.Contains(offer))
				return Error("unknown player or integration " + offer);
			taker.integrations.Add(offer);
			return Reply(true);
		}
		if (call == "log/send")
		{
			foreach (JToken entry in JArray.Parse(Get(q, "data", "[]")))
				log.Add(entry);
			return Reply(new JObject { { "count", log.Count } });
		}
		Player me;
		if (!players.TryGetValue(Get(q, "uid"), out me))
			return Error("unknown player " + Get(q, "uid"));
		me.lastSeen = Now();
		List<Player> friends = Get(q, "pids").Split(',').Where(players.ContainsKey).Select(id => players[id]).Where(p => p != me).ToList();
		List<string> ids = Get(q, "ids").Split(',').ToList();
		int level = int.Parse(Get(q, "level", Get(q, "id", "0")));
		string type = me.socialId + "/" + Get(q, "type");
		if (!filters.ContainsKey(type))
			filters[type] = new HashSet<string>();
		switch (call)
		{
			case "mobile_contacts/get":
				return Reply(new JObject { { "contacts", new JArray(friends.Select(Contact)) } });
			case "mobile_contacts/top":
				return Reply(new JArray(friends.Where(p => p.levels.ContainsKey(level)).OrderByDescending(p => p.levels[level][0])
					.Select(p => new JObject { { "id", p.socialId }, { "point", p.levels[level][0] } })));
			case "mobile_contacts/previous_score":
				// The friend this score has just passed: at or above the player's best before it.
				int points = int.Parse(Get(q, "points", "0")), before = me.levels.ContainsKey(level) ? me.levels[level][0] : 0;
				Player passed = friends.Where(p => p.levels.ContainsKey(level) && p.levels[level][0] >= before && p.levels[level][0] < points)
					.OrderByDescending(p => p.levels[level][0]).FirstOrDefault();
				if (points > before)
					me.levels[level] = new[] { points, Now() };
				return Reply(passed == null ? (JToken)new JArray() : new JObject { { "id", passed.socialId }, { "score", passed.levels[level][0] } });
			case "mobile_virality/get":
				return Reply(new JArray(gifts.Where(g => g.to == me.socialId && !g.done).Select(g => new JObject {
					{ "id", g.id }, { "virality_id", g.virality }, { "from_user_id", g.from }, { "action", g.action }, { "creation", g.creation } })));
			case "mobile_virality/accept":
			case "mobile_virality/cancel":
				foreach (Gift gift in gifts.Where(g => g.to == me.socialId && ids.Contains(g.id.ToString())))
					gift.done = true;
				return Reply(new JArray(ids));
			case "mobile_virality/give_life":
			case "mobile_virality/ask_life":
				bool give = call.EndsWith("give_life");
				foreach (Player friend in friends)
					gifts.Add(new Gift { id = ++lastGift, virality = give ? LIFE_GIFT : LIFE_REQUEST, from = me.socialId, to = friend.socialId, action = give ? "give" : "ask", creation = Now() });
				return Reply(new JArray(friends.Select(p => p.socialId)));
			case "mobile_virality/set_filter":
				filters[type].UnionWith(Get(q, "pids").Split(','));
				return Reply(true);
			case "mobile_virality/get_filter":
				return Reply(new JArray(Get(q, "pids").Split(',').Where(id => id != "" && !filters[type].Contains(id)).Take(int.Parse(Get(q, "count", "1")))));
		}
		return Error("unknown call " + call);
	}

	/// <summary>sync/default: makes or finds the player, keeps their profile and best scores, and answers them.</summary>
	string Sync(Dictionary<string, string> q)
	{
		string social = Get(q, "social_id", "0");
		Player p;
		bool created = !players.TryGetValue(Key(q), out p);
		if (created)
			p = players[Key(q)] = new Player { uid = (++lastUid).ToString(), socialId = social == "" ? "0" : social };
		p.sessions++;
		p.lastSeen = Now();
		p.mobile = true;
		p.firstName = Get(q, "first_name", p.firstName);
		p.lastName = Get(q, "last_name", p.lastName);
		// The goal's prompt, once done ("1"), stays done: its reward is paid once.
		if (created || p.promptReferal != "1")
			p.promptReferal = Get(q, "prompt_referal_level", p.promptReferal);
		JToken avatar = JToken.Parse(Get(q, "avatar_info", "[]")).FirstOrDefault();
		if (avatar != null)
			p.avatar = (string)avatar["link"];
		foreach (JToken level in JArray.Parse(Get(q, "level_statistics", "[]")))
		{
			int id = level is JArray ? (int)level[0] : (int)level["id"], score = level is JArray ? (int)level[1] : (int)level["point"];
			if (!p.levels.ContainsKey(id) || p.levels[id][0] < score)
				p.levels[id] = new[] { score, Now() };
		}
		JObject user = new JObject {
			{ "uid", p.uid }, { "social_uid", p.socialId }, { "name", (p.firstName + " " + p.lastName).Trim() }, { "just_registered", created },
			{ "settings", new JObject { { "prompt_referal_level", p.promptReferal } } }, { "session_count", p.sessions },
			{ "integrations", new JArray(integrations.Where(i => !p.integrations.Contains(i))) },
			{ "level_statistics", new JArray(p.levels.Select(l => new JArray(l.Key, l.Value[0], 1, l.Value[1]))) } };
		string libraryUrl = address + "/lib_1_en.json";
		return Reply(new JObject { { "library_url", libraryUrl }, { "try_library_url", libraryUrl }, { "user", user } });
	}

	/// <summary>The player a sync or an offer is for: by social id, or by device with none.</summary>
	static string Key(Dictionary<string, string> q)
	{
		string social = Get(q, "social_id", "0");
		return social != "0" && social != "" ? social : "device:" + Get(q, "platform_id");
	}

	JObject Contact(Player p)
	{
		int stars = p.levels.Sum(l => gradingPoints.ContainsKey(l.Key) ? gradingPoints[l.Key].Count(g => l.Value[0] >= g) : 0);
		return new JObject {
			{ "platform_id", p.socialId }, { "platform_first_name", p.firstName }, { "platform_last_name", p.lastName },
			{ "online", Now() - p.lastSeen < 300 ? "yes" : "no" }, { "level", p.levels.Keys.DefaultIfEmpty(0).Max() }, { "summary_stars", stars },
			{ "platform_avatar_info", p.avatar == "" ? new JArray() : new JArray(new JObject { { "link", p.avatar } }) },
			{ "mobile", p.mobile }, { "social", true } };
	}

	static string Get(Dictionary<string, string> q, string name, string otherwise = "")
	{
		string value;
		return q.TryGetValue(name, out value) && value != "" ? value : otherwise;
	}

	static int Now()
	{
		return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	static string Reply(JToken data)
	{
		return new JObject { { "response", new JObject { { "system", new JObject { { "time", Now() } } }, { "data", data } } } }.ToString();
	}

	static string Error(string message)
	{
		return new JObject { { "response", new JObject { { "error", new JObject { { "code", 1 }, { "message", message } } } } } }.ToString();
	}
}
