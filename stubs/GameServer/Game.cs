// Stand-in for the game's server (not the real one): the users it keeps in memory, its own small
// content from Content/*.json, and one handler per API path that fills the part the client reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer;

/// <summary>One player (or one of the content's stand-by players) as the server keeps it.</summary>
public class User
{
	public int Uid;
	public string Uuid = "";
	public string UserId = "";
	public string SessionKey = "";
	public string UserName = "";
	public string SelfIntro = "";
	public string Fuid = "";
	public bool Bot;
	public int Rank = 1;
	public long Exp;
	public int FriendPoint;
	public long ClearPoint;
	public long WeeklyClearPoint;
	public long WeekStart;
	public int Coin;
	public int FreeGem;
	public int PaidGem;
	public int EmptyShell;
	public int Energy;
	public long HealingTime;
	public int CurrentAreaId;
	/// <summary>The client's UserFreeData.FreeData as JSON text.</summary>
	public string FreeData = "{}";
	public List<int[]> Items = new List<int[]>();
	public string AccessoryData = "";
	public string MissionData = "";
	public HashSet<int> Friends = new HashSet<int>();
	public HashSet<int> RequestsIn = new HashSet<int>();
	public HashSet<int> RequestsOut = new HashSet<int>();
	public long SentDate;
	public Dictionary<int, long> EnergySendable = new Dictionary<int, long>();
	public List<JsonObject> Messages = new List<JsonObject>();
	public Dictionary<string, long> EventPoints = new Dictionary<string, long>();
	public Dictionary<string, long> DamagePoints = new Dictionary<string, long>();
	public Dictionary<string, JsonArray> EventDecks = new Dictionary<string, JsonArray>();
	public Dictionary<int, JsonObject> Challenges = new Dictionary<int, JsonObject>();
	public Dictionary<int, int> FeverPoints = new Dictionary<int, int>();
	public Dictionary<int, int> GachaDrawn = new Dictionary<int, int>();
	public JsonArray BotDeck;
	public int DailyDay;
	public long DailyNext;
	public int BeginnerPointer;
	public long BeginnerNext;
	public int LimitedPointer;
	public long LimitedNext;
	public string TransferId = "";
	public string TransferCode = "";
	public long TransferExpiry;
	public long Created;
	public long LastAccess;
	public bool ReplayBonus;

	public int TotalGem { get { return FreeGem + PaidGem; } }
}

public partial class Server
{
	JsonObject config = new JsonObject();
	JsonObject freeDataTemplate = new JsonObject();
	JsonObject shop = new JsonObject();
	JsonObject events = new JsonObject();
	JsonObject gifts = new JsonObject();
	int versionCode;
	long contentDay;

	readonly Dictionary<int, User> users = new Dictionary<int, User>();
	readonly Dictionary<string, long> challenges = new Dictionary<string, long>();
	readonly Dictionary<int, string> transactions = new Dictionary<int, string>();
	readonly Random random = new Random();
	int nextUid = 100001;
	int nextMessageId = 1;
	int nextTransaction = 1;

	const long Day = 24L * 60 * 60 * 1000;

	/// <summary>All users the server keeps, by uid (for tests and the host).</summary>
	public IReadOnlyDictionary<int, User> Users { get { return users; } }

	void RegisterRoutes()
	{
		// no session: the calls made before user/session/start (and the transfer and link asked from the title)
		Add("system/resolver", false, c => Part("ResolverResponse", new JsonObject { ["result"] = "" }));
		Add("system/version", false, Version);
		Add("user/challenge_token", false, ChallengeToken);
		Add("user/signup", false, SignUp);
		Add("user/session/start", false, SessionStart);
		Add("device/transfer", false, DeviceTransfer);
		Add("friend/verify", false, Verify);
		Add("friend/associate", false, Associate);
		// system
		Add("system/info", true, Info);
		Add("system/ping", true, c => new JsonObject());
		// user
		Add("user/status", true, c => Part("UserStatusResponse", Status(c.User)));
		Add("user/save", true, Save);
		Add("user/username/save", true, c => SaveText(c, true));
		Add("user/selfintro/save", true, c => SaveText(c, false));
		Add("user/deck", true, c => Part("DeckResponse", new JsonObject { ["deck"] = DeckOf(Target(c, "targetUid"), null) }));
		Add("user/medal", true, Medal);
		Add("user/dailybonus", true, DailyBonus);
		Add("user/limitedbonus", true, LimitedBonus);
		Add("user/beginnerbonus", true, BeginnerBonus);
		Add("user/replaybonus", true, ReplayBonus);
		Add("device/code", true, DeviceCode);
		// friends, energy
		Add("friend/list", true, FriendListPart);
		Add("friend/request", true, FriendRequest);
		Add("friend/accept", true, FriendAccept);
		Add("friend/unfriend", true, Unfriend);
		Add("friend/select", true, c => { Target(c, "selectedUid"); return new JsonObject(); });
		Add("energy/send", true, EnergySend);
		// gacha, gems, payment
		Add("gacha/list", true, c => Part("GachaResponse", new JsonObject { ["friendPoint"] = c.User.FriendPoint, ["gachaList"] = GachaList(c) }));
		Add("gacha/draw", true, Draw);
		Add("gacha/rate", true, Rate);
		Add("gem/balance", true, c => Part("GemBalanceResponse", new JsonObject { ["freeGem"] = c.User.FreeGem, ["paidGem"] = c.User.PaidGem }));
		Add("gem/spend", true, GemSpend);
		Add("payment/android/products", true, Products);
		Add("payment/android/check", true, PaymentCheck);
		Add("payment/android/purchase", true, c => throw new ServerError(ErrorReceipt, BehaviorDialog, "購入を確認できませんでした。"));
		Add("payment/android/abort", true, c => { transactions.Remove(Int(c.Body, "transactionId")); return new JsonObject(); });
		// messages, accessories, missions
		Add("message/list", true, c => Part("MessageResponse", new JsonObject { ["limit"] = Cfg("messageLimit", 100), ["messageList"] = new JsonArray(c.User.Messages.Select(m => m.DeepClone()).ToArray()) }));
		Add("message/read", true, MessageRead);
		Add("message/receive", true, MessageReceive);
		Add("accessory/status", true, c => Part("AccessoryStatusResponse", new JsonObject { ["accessoryData"] = c.User.AccessoryData }));
		Add("accessory/save", true, c => { c.User.AccessoryData = JsonText(c.Body, "accessoryData"); return new JsonObject(); });
		Add("mission/status", true, c => Part("MissionStatusResponse", new JsonObject { ["missionData"] = c.User.MissionData }));
		Add("mission/save", true, c => { c.User.MissionData = JsonText(c.Body, "missionData"); return new JsonObject(); });
		// events, challenge
		Add("event/info", true, EventInfo);
		Add("event/schedule", true, c => Part("EventScheduleResponse", new JsonObject { ["schedules"] = Schedules() }));
		Add("event/ranking", true, EventRanking);
		Add("event/reward", true, EventReward);
		Add("event/deck", true, c => Part("DeckResponse", new JsonObject { ["deck"] = DeckOf(Target(c, "deckUid"), Str(c.Body, "eventId")) }));
		Add("event/point", true, c => Part("EventPointResponse", new JsonObject { ["eventId"] = Str(c.Body, "eventId"), ["eventPoint"] = (int)Points(c.User, Str(c.Body, "eventId"), 0) }));
		Add("event/friend/ranking", true, c => new JsonObject());
		Add("event/simulate", true, EventSimulate);
		Add("event/status", true, EventStatus);
		Add("challenge/users", true, ChallengeUsers);
		// rankings
		Add("ranking/entire/clearpoint", true, c => EntireRanking(c, "RankingResponse"));
		Add("ranking/entire/star", true, c => EntireRanking(c, "StarRankingResponse"));
		Add("ranking/entire/wclearpoint", true, c => EntireRanking(c, "WeeklyRankingResponse"));
		Add("ranking/friend/clearpoint", true, c => FriendRanking(c, "RankingResponse"));
		Add("ranking/friend/star", true, c => FriendRanking(c, "StarRankingResponse"));
		Add("ranking/friend/wclearpoint", true, c => FriendRanking(c, "WeeklyRankingResponse"));
	}

	void Add(string path, bool session, Handler handler)
	{
		routes[path] = new Route { Session = session, Handle = handler };
	}

	static JsonObject Part(string name, JsonObject value)
	{
		return new JsonObject { [name] = value };
	}

	// ---- state kept between runs (only when StateFile is set) ----

	class State
	{
		public List<User> Users = new List<User>();
		public int NextUid;
		public int NextMessageId;
		public int NextTransaction;
	}

	static readonly JsonSerializerOptions StateOptions = new JsonSerializerOptions { IncludeFields = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	void LoadState()
	{
		if (string.IsNullOrEmpty(StateFile) || !File.Exists(StateFile))
		{
			return;
		}
		State state = JsonSerializer.Deserialize<State>(File.ReadAllText(StateFile), StateOptions);
		lock (gate)
		{
			foreach (User u in state.Users)
			{
				users[u.Uid] = u;
			}
			nextUid = Math.Max(nextUid, state.NextUid);
			nextMessageId = Math.Max(nextMessageId, state.NextMessageId);
			nextTransaction = Math.Max(nextTransaction, state.NextTransaction);
		}
	}

	void SaveState()
	{
		if (string.IsNullOrEmpty(StateFile))
		{
			return;
		}
		State state = new State { Users = users.Values.Where(u => !u.Bot).ToList(), NextUid = nextUid, NextMessageId = nextMessageId, NextTransaction = nextTransaction };
		File.WriteAllText(StateFile, JsonSerializer.Serialize(state, StateOptions));
	}

	// ---- content ----

	void LoadContent()
	{
		config = ReadContent("config.json");
		// The setting GAME_SERVER_CONFIG: a JSON object whose keys replace those of config.json (e.g. {"versionCode":1}).
		string settings = Environment.GetEnvironmentVariable("GAME_SERVER_CONFIG");
		if (!string.IsNullOrEmpty(settings) && JsonNode.Parse(settings) is JsonObject replaced)
		{
			foreach (KeyValuePair<string, JsonNode> pair in replaced.ToList())
			{
				config[pair.Key] = pair.Value == null ? null : pair.Value.DeepClone();
			}
		}
		freeDataTemplate = ReadContent("freeData.json");
		shop = ReadContent("shop.json");
		events = ReadContent("events.json");
		gifts = ReadContent("gifts.json");
		versionCode = Cfg("versionCode", 0);
		contentDay = DayStart(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
		lock (gate)
		{
			if (config["defaultUser"] is JsonObject d && !users.Values.Any(u => u.Uuid == Str(d, "uuid")))
			{
				User user = CreateUser(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
				user.Uuid = Str(d, "uuid");
				user.UserId = Str(d, "userId");
				user.UserName = Str(d, "userName");
				// The default user is a player past the first tutorial: its freeData takes the entries given.
				if (d["freeData"] is JsonObject played)
				{
					JsonObject free = JsonNode.Parse(user.FreeData) as JsonObject;
					foreach (KeyValuePair<string, JsonNode> entry in played)
					{
						free[entry.Key] = entry.Value == null ? null : entry.Value.DeepClone();
					}
					user.FreeData = free.ToJsonString();
				}
				// ... owns the minions given besides the starting ones ...
				foreach (long id in Longs(d, "shimobe"))
				{
					JsonObject free = JsonNode.Parse(user.FreeData) as JsonObject;
					if ((free["shimobe"] as JsonArray).OfType<JsonObject>().Any(s => Long(s, "id") == id))
					{
						continue;
					}
					(free["shimobe"] as JsonArray).Add(new JsonObject
					{
						["id"] = id, ["exp"] = 0, ["plus"] = 0, ["hurdle"] = 0, ["dappi"] = 0, ["getDate"] = user.Created,
						["acce"] = new JsonArray(), ["tasu"] = new JsonArray(0, 0, 0),
					});
					user.FreeData = free.ToJsonString(Plain);
				}
				// ... and holds the accessories, items and empty shells given.
				foreach (long id in Longs(d, "accessories"))
				{
					AddAccessory(user, (int)id, 1, user.Created);
				}
				foreach (JsonObject i in (d["items"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
				{
					SetItem(user, Int(i, "itemId"), Int(i, "num"));
				}
				user.EmptyShell += Int(d, "emptyShell");
			}
			if (config["bots"] is JsonArray bots)
			{
				foreach (JsonObject b in bots.OfType<JsonObject>())
				{
					AddBot(b);
				}
			}
		}
	}

	JsonObject ReadContent(string name)
	{
		string file = Path.Combine(ContentDir, name);
		return File.Exists(file) ? (JsonNode.Parse(File.ReadAllText(file)) as JsonObject ?? new JsonObject()) : new JsonObject();
	}

	int Cfg(string key, int fallback)
	{
		return config[key] == null ? fallback : Int(config, key);
	}

	readonly Dictionary<string, Tuple<DateTime, JsonObject>> tables = new Dictionary<string, Tuple<DateTime, JsonObject>>();

	/// <summary>A master table from data/ (re-read when the file changes), or null if it is not there.</summary>
	JsonObject Table(string name)
	{
		string file = Path.Combine(DataDir, "res_json_v2_" + name + ".json");
		if (!File.Exists(file))
		{
			file = Path.Combine(DataDir, name + ".json");
		}
		if (!File.Exists(file))
		{
			return null;
		}
		DateTime stamp = File.GetLastWriteTimeUtc(file);
		Tuple<DateTime, JsonObject> cached;
		if (!tables.TryGetValue(name, out cached) || cached.Item1 != stamp)
		{
			JsonObject parsed = null;
			try
			{
				parsed = JsonNode.Parse(File.ReadAllText(file)) as JsonObject;
			}
			catch (Exception)
			{
			}
			cached = Tuple.Create(stamp, parsed);
			tables[name] = cached;
		}
		return cached.Item2;
	}

	/// <summary>The ids the master data knows for a reward type (8 minion, 10 accessory, 3 item); null if unknown.</summary>
	List<int> MasterIds(int type)
	{
		List<int> ids = new List<int>();
		if (type == 8)
		{
			JsonObject t = Table("shimobeMaster");
			if (t == null || !(t["shimobeMaster"] is JsonArray rows))
			{
				return null;
			}
			ids.AddRange(rows.OfType<JsonObject>().Where(r => !Bool(r, "isDevOnly")).Select(r => Int(r, "shimobeId")));
		}
		else if (type == 10)
		{
			JsonObject t = Table("accessoryMaster");
			if (t == null || !(t["accessoryData"] is JsonArray rows))
			{
				return null;
			}
			ids.AddRange(rows.OfType<JsonObject>().Select(r => Int(r, "Id")));
		}
		else if (type == 3)
		{
			JsonObject t = Table("itemMaster");
			if (t == null || !(t["itemMaster"] is JsonArray groups))
			{
				return null;
			}
			foreach (JsonObject g in groups.OfType<JsonObject>())
			{
				if (g["items"] is JsonArray items)
				{
					ids.AddRange(items.OfType<JsonObject>().Select(r => Int(r, "itemId")));
				}
			}
		}
		else
		{
			return null;
		}
		return ids;
	}

	bool Known(int type, int id)
	{
		List<int> ids = MasterIds(type);
		return ids == null || ids.Contains(id);
	}

	// ---- users ----

	User CreateUser(long now)
	{
		JsonObject n = config["newUser"] as JsonObject ?? new JsonObject();
		while (users.ContainsKey(nextUid))
		{
			nextUid++;
		}
		User user = new User
		{
			Uid = nextUid++,
			Uuid = Guid.NewGuid().ToString(),
			Rank = Math.Max(1, Int(n, "rank")),
			Exp = Long(n, "exp"),
			Coin = Int(n, "coin"),
			FreeGem = Int(n, "gem"),
			FriendPoint = Int(n, "friendPoint"),
			EmptyShell = Int(n, "emptyShell"),
			Energy = Int(n, "energy"),
			Created = now,
			LastAccess = now,
			WeekStart = WeekStart(now),
		};
		user.UserId = (100000000 + user.Uid).ToString();
		if (n["items"] is JsonArray items)
		{
			foreach (JsonObject i in items.OfType<JsonObject>())
			{
				if (Known(3, Int(i, "itemId")))
				{
					user.Items.Add(new[] { Int(i, "itemId"), Int(i, "num") });
				}
			}
		}
		user.FreeData = NewFreeData(n, now);
		foreach (JsonObject m in (gifts["welcome"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
		{
			Give(user, m, now);
		}
		users[user.Uid] = user;
		return user;
	}

	/// <summary>The new user's freeData: the template with the starting minions (known to the master), the first four in deck 0.</summary>
	string NewFreeData(JsonObject n, long now)
	{
		List<int> master = MasterIds(8);
		List<int> ids = new List<int>();
		foreach (long id in Longs(n, "shimobe"))
		{
			if ((master == null || master.Contains((int)id)) && !ids.Contains((int)id))
			{
				ids.Add((int)id);
			}
		}
		int want = Math.Max(1, Longs(n, "shimobe").Count);
		if (master != null)
		{
			foreach (int id in master)
			{
				if (ids.Count >= want)
				{
					break;
				}
				if (id != 0 && !ids.Contains(id))
				{
					ids.Add(id);
				}
			}
		}
		JsonObject fd = (JsonObject)freeDataTemplate.DeepClone();
		JsonArray shimobe = new JsonArray();
		foreach (int id in ids)
		{
			shimobe.Add(new JsonObject
			{
				["id"] = id, ["exp"] = 0, ["plus"] = 0, ["hurdle"] = 0, ["dappi"] = 0, ["getDate"] = now,
				["acce"] = new JsonArray(), ["tasu"] = new JsonArray(0, 0, 0),
			});
		}
		fd["shimobe"] = shimobe;
		JsonArray decks = new JsonArray();
		for (int j = 0; j < 4; j++)
		{
			decks.Add(j < ids.Count ? ids[j] : 0);
		}
		fd["deckArray"] = new JsonArray(new JsonObject
		{
			["name"] = Str(n, "deckName"), ["chars"] = new JsonArray(0, 1, 2, 3), ["decks"] = decks,
		});
		return fd.ToJsonString(Plain);
	}

	void AddBot(JsonObject b)
	{
		User bot = new User
		{
			Uid = Int(b, "uid"),
			UserId = Str(b, "userId"),
			UserName = Str(b, "userName"),
			SelfIntro = Str(b, "selfIntro"),
			Rank = Math.Max(1, Int(b, "rank")),
			Exp = Long(b, "exp"),
			ClearPoint = Long(b, "clearPoint"),
			WeeklyClearPoint = Long(b, "clearPoint"),
			CurrentAreaId = Int(b, "currentAreaId"),
			Bot = true,
			BotDeck = b["deck"] as JsonArray,
		};
		bot.WeekStart = WeekStart(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
		bot.LastAccess = bot.WeekStart;
		if (bot.BotDeck != null)
		{
			List<int> master = MasterIds(8);
			JsonArray known = new JsonArray();
			for (int i = 0; i < bot.BotDeck.Count; i++)
			{
				JsonObject s = bot.BotDeck[i] as JsonObject;
				if (s == null)
				{
					continue;
				}
				if (master != null && !master.Contains(Int(s, "id")) && master.Count > 0)
				{
					s = (JsonObject)s.DeepClone();
					s["id"] = master[(bot.Uid + i) % master.Count];
				}
				known.Add(s.DeepClone());
			}
			bot.BotDeck = known;
		}
		if (b["eventPoints"] is JsonObject points)
		{
			foreach (KeyValuePair<string, JsonNode> p in points)
			{
				bot.EventPoints[p.Key] = Long(points, p.Key);
			}
		}
		users[bot.Uid] = bot;
	}

	/// <summary>The user named by the request's uid whose sessionKey matches.</summary>
	User SessionUser(JsonObject body)
	{
		User user;
		string key = Str(body, "sessionKey");
		if (!int.TryParse(Str(body, "uid"), out int uid) || !users.TryGetValue(uid, out user) || user.Bot
			|| string.IsNullOrEmpty(key) || user.SessionKey != key)
		{
			throw new ServerError(ErrorSession, BehaviorReturnTitle, "セッションが切れました。\\nタイトルに戻ります。");
		}
		return user;
	}

	User Target(Ctx c, string key)
	{
		User target;
		if (!users.TryGetValue(Int(c.Body, key), out target))
		{
			throw new ServerError(ErrorUnknownUser, BehaviorDialog, "ユーザーが見つかりません。");
		}
		return target;
	}

	/// <summary>A JSON text field: kept as sent (the client owns its content); "" stays "".</summary>
	static string JsonText(JsonObject body, string key)
	{
		string text = Str(body, key);
		if (text.Length > 0)
		{
			try
			{
				if (!(JsonNode.Parse(text) is JsonObject))
				{
					throw new FormatException();
				}
			}
			catch (Exception)
			{
				throw new ServerError(ErrorBadRequest, BehaviorDialog, "データの形式が正しくありません。");
			}
		}
		return text;
	}

	static long DayStart(long ms)
	{
		return ms - ms % Day;
	}

	/// <summary>Monday 00:00 UTC of the week holding ms.</summary>
	static long WeekStart(long ms)
	{
		DateTimeOffset t = DateTimeOffset.FromUnixTimeMilliseconds(DayStart(ms));
		int back = ((int)t.DayOfWeek + 6) % 7;
		return DayStart(ms) - back * Day;
	}

	static JsonObject FreeDataOf(User u)
	{
		try
		{
			return JsonNode.Parse(u.FreeData) as JsonObject ?? new JsonObject();
		}
		catch (Exception)
		{
			return new JsonObject();
		}
	}

	/// <summary>The user's current deck as [{id, exp, plus, dappi, tasu}] (event deck if saved for the event), one
	/// entry per slot as the client saves it (GameSettings.MAX_SHIMOBE_COUNT), an empty slot with id 0.</summary>
	JsonArray DeckOf(User u, string eventKey)
	{
		JsonArray saved;
		if (eventKey != null && u.EventDecks.TryGetValue(eventKey, out saved))
		{
			return Clean(saved);
		}
		if (u.Bot)
		{
			return Clean(u.BotDeck ?? new JsonArray());
		}
		JsonObject fd = FreeDataOf(u);
		JsonArray result = new JsonArray();
		JsonArray decks = fd["deckArray"] as JsonArray;
		int deckId = Int(fd, "deckId");
		if (decks == null || decks.Count == 0)
		{
			return Clean(result);
		}
		JsonObject deck = decks[deckId >= 0 && deckId < decks.Count ? deckId : 0] as JsonObject;
		List<JsonObject> owned = (fd["shimobe"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
		foreach (long id in deck == null ? new List<long>() : Longs(deck, "decks"))
		{
			result.Add(owned.FirstOrDefault(o => Long(o, "id") == id && id != 0)?.DeepClone() ?? new JsonObject());
		}
		return Clean(result);
	}

	const int DeckSlots = 4;

	/// <summary>A saved deck with the fields the client's ShimobeData reads, in its slots (an empty slot has id 0;
	/// a shorter deck, as the content's stand-by players have, is filled up with empty slots).</summary>
	static JsonArray Clean(JsonArray deck)
	{
		JsonArray result = new JsonArray();
		foreach (JsonNode n in deck)
		{
			JsonObject s = n as JsonObject ?? new JsonObject();
			result.Add(new JsonObject
			{
				["id"] = Int(s, "id"), ["exp"] = Int(s, "exp"), ["plus"] = Int(s, "plus"), ["dappi"] = Int(s, "dappi"),
				["tasu"] = s["tasu"] is JsonArray t ? t.DeepClone() : new JsonArray(0, 0, 0),
			});
		}
		while (result.Count < DeckSlots)
		{
			result.Add(new JsonObject { ["id"] = 0, ["exp"] = 0, ["plus"] = 0, ["dappi"] = 0, ["tasu"] = new JsonArray(0, 0, 0) });
		}
		return result;
	}

	/// <summary>The deck's first minion (its leader), or an empty slot.</summary>
	JsonObject Leader(User u, string eventKey)
	{
		JsonArray deck = DeckOf(u, eventKey);
		return (JsonObject)(deck.OfType<JsonObject>().FirstOrDefault(s => Int(s, "id") != 0) ?? deck[0]).DeepClone();
	}

	JsonObject Lead(User u)
	{
		JsonObject s = Leader(u, null);
		s["thumbnail"] = Int(s, "id") + "-" + (Int(s, "dappi") + 1);
		return s;
	}

	/// <summary>Puts a present into the user's message box (the client receives it through message/receive).</summary>
	void Give(User u, JsonObject gift, long now)
	{
		int type = Int(gift, "messageType");
		if (!Known(type, Int(gift, "itemId")))
		{
			return;
		}
		u.Messages.Insert(0, new JsonObject
		{
			["id"] = nextMessageId++, ["uid"] = u.Uid, ["read"] = false,
			["title"] = Str(gift, "title"), ["message"] = Str(gift, "message"),
			["messageType"] = type, ["num"] = Int(gift, "num"), ["itemId"] = Int(gift, "itemId"), ["created"] = now,
		});
	}

	void SetItem(User u, int itemId, int num)
	{
		int[] item = u.Items.FirstOrDefault(i => i[0] == itemId);
		if (item == null)
		{
			u.Items.Add(new[] { itemId, num });
		}
		else
		{
			item[1] = num;
		}
	}

	int ItemNum(User u, int itemId)
	{
		int[] item = u.Items.FirstOrDefault(i => i[0] == itemId);
		return item == null ? 0 : item[1];
	}

	JsonArray ItemList(User u)
	{
		return new JsonArray(u.Items.Select(i => (JsonNode)new JsonObject { ["itemId"] = i[0], ["num"] = i[1] }).ToArray());
	}

	/// <summary>Sets the total of gems: a loss comes off the free gems first, a gain goes to the free gems.</summary>
	static void SetTotalGem(User u, int total)
	{
		int diff = total - u.TotalGem;
		if (diff >= 0)
		{
			u.FreeGem += diff;
			return;
		}
		SpendGem(u, -diff);
	}

	static void SpendGem(User u, int gems)
	{
		int fromFree = Math.Min(u.FreeGem, gems);
		u.FreeGem -= fromFree;
		u.PaidGem = Math.Max(0, u.PaidGem - (gems - fromFree));
	}

	void RollWeek(User u, long now)
	{
		if (u.WeekStart != WeekStart(now))
		{
			u.WeekStart = WeekStart(now);
			u.WeeklyClearPoint = 0;
		}
	}

	// ---- system, sign-up, session ----

	JsonObject Version(Ctx c)
	{
		return Part("SystemVersionResponse", new JsonObject
		{
			["clientVersion"] = Cfg("clientVersion", 38), ["resourceVersion"] = Cfg("resourceVersion", 1),
			["gachaVersion"] = Cfg("gachaVersion", 1), ["downloadMode"] = Cfg("downloadMode", 3),
		});
	}

	JsonObject ChallengeToken(Ctx c)
	{
		byte[] raw = RandomNumberGenerator.GetBytes(16);
		string token = Convert.ToBase64String(Encoding.UTF8.GetBytes(Convert.ToHexString(raw)));
		challenges[token] = c.Now + 10 * 60 * 1000;
		return Part("ChallengeTokenResponse", new JsonObject { ["token"] = token });
	}

	/// <summary>The answer the client gives to a challenge (APIGetChallengeToken.GetResponse).</summary>
	public static string ChallengeAnswer(string token)
	{
		string decoded = Encoding.UTF8.GetString(Convert.FromBase64String(token));
		using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(SignKey)))
		{
			string hex = Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(decoded)));
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(hex));
		}
	}

	JsonObject SignUp(Ctx c)
	{
		string token = Str(c.Body, "challengeToken");
		long until;
		if (!challenges.TryGetValue(token, out until) || until < c.Now || Str(c.Body, "responseToken") != ChallengeAnswer(token))
		{
			throw new ServerError(ErrorBadSignature, BehaviorDialog, "ユーザー登録に失敗しました。");
		}
		challenges.Remove(token);
		User user = CreateUser(c.Now);
		return Part("SignUpResponse", new JsonObject { ["uid"] = user.Uid, ["uuid"] = user.Uuid, ["userId"] = user.UserId });
	}

	JsonObject SessionStart(Ctx c)
	{
		string uuid = Str(c.Body, "uuid");
		User user = users.Values.FirstOrDefault(u => !u.Bot && u.Uuid.Length > 0 && u.Uuid == uuid);
		if (user == null)
		{
			throw new ServerError(ErrorUnknownUser, BehaviorDialog, "ユーザーが見つかりません。");
		}
		user.SessionKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
		user.ReplayBonus = c.Now - user.LastAccess >= Cfg("replayBonusDays", 14) * Day && gifts["replay"] is JsonObject;
		user.LastAccess = c.Now;
		RollWeek(user, c.Now);
		return Part("SessionResponse", new JsonObject
		{
			["sessionKey"] = user.SessionKey, ["uid"] = user.Uid, ["userId"] = user.UserId, ["expirationDate"] = c.Now + Day,
		});
	}

	JsonObject Info(Ctx c)
	{
		JsonObject campaign = ActiveProducts(c.Now).FirstOrDefault(p => Int(p, "campaignId") != 0);
		return Part("SystemInfoResponse", new JsonObject
		{
			["reviewUrl"] = "", ["linked"] = c.User.Fuid.Length > 0, ["named"] = c.User.UserName.Length > 0,
			["receivableReplayBonus"] = c.User.ReplayBonus, ["dailyBonusDebugMode"] = false, ["limitedBonusDebugMode"] = false,
			["campaignId"] = campaign == null ? 0 : Int(campaign, "campaignId"),
			["campaignEndTime"] = campaign == null ? 0 : Long(campaign, "endDate"),
			["startingDate"] = c.User.Created,
		});
	}

	// ---- user ----

	JsonObject Status(User u)
	{
		return new JsonObject
		{
			["uid"] = u.Uid, ["rank"] = u.Rank, ["exp"] = u.Exp, ["friendPoint"] = u.FriendPoint, ["clearPoint"] = u.ClearPoint,
			["coin"] = u.Coin, ["emptyShell"] = u.EmptyShell, ["energy"] = u.Energy, ["healingTime"] = u.HealingTime,
			["totalGem"] = u.TotalGem, ["userName"] = u.UserName, ["selfIntro"] = u.SelfIntro,
			["currentAreaId"] = u.CurrentAreaId, ["freeData"] = u.FreeData, ["itemList"] = ItemList(u),
		};
	}

	/// <summary>user/save: applies each queue element (absolute values for currencies and items, gains for points).</summary>
	JsonObject Save(Ctx c)
	{
		User u = c.User;
		RollWeek(u, c.Now);
		foreach (JsonObject e in (c.Body["queue"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
		{
			foreach (KeyValuePair<string, JsonNode> kv in e)
			{
				JsonObject v = kv.Value as JsonObject ?? new JsonObject();
				switch (kv.Key)
				{
					case "gem": SetTotalGem(u, Int(v, "gem")); break;
					case "coin": u.Coin = Int(v, "coin"); break;
					case "friendPoint": u.FriendPoint = Int(v, "friendPoint"); break;
					case "emptyShell": u.EmptyShell = Int(v, "emptyShell"); break;
					case "energy": u.Energy = Int(v, "energy"); u.HealingTime = Long(v, "healingTime"); break;
					case "item": SetItem(u, Int(v, "itemId"), Int(v, "num")); break;
					case "freeData": u.FreeData = JsonText(v, "freeData"); break;
					case "areaInfo": u.CurrentAreaId = Math.Max(u.CurrentAreaId, Int(v, "currentAreaId")); break;
					case "rank": u.Rank = Math.Max(1, Int(v, "rank")); u.Exp = Long(v, "exp"); break;
					case "clearPoint": u.ClearPoint += Long(v, "acquiredPoint"); u.WeeklyClearPoint += Long(v, "acquiredPoint"); break;
					case "eventPoint":
						u.EventPoints[Str(v, "eventId")] = Points(u, Str(v, "eventId"), 0) + Long(v, "acquiredPoint");
						SaveDeck(u, Str(v, "eventId"), v);
						break;
					case "damagePoint":
						// the day's points, and the event's total (its overall ranking)
						string key = Str(v, "eventId") + ":" + Int(v, "day");
						u.DamagePoints[key] = (u.DamagePoints.TryGetValue(key, out long had) ? had : 0) + Long(v, "acquiredPoint");
						u.EventPoints[Str(v, "eventId")] = Points(u, Str(v, "eventId"), 0) + Long(v, "acquiredPoint");
						SaveDeck(u, Str(v, "eventId"), v);
						SaveDeck(u, key, v);
						break;
					case "challenge":
						int area = Int(v, "areaId");
						JsonObject old;
						if (!u.Challenges.TryGetValue(area, out old) || Str(old, "weekId") != Str(v, "weekId") || Int(old, "floor") <= Int(v, "floor"))
						{
							u.Challenges[area] = new JsonObject
							{
								["areaId"] = area, ["floor"] = Int(v, "floor"), ["weekId"] = Str(v, "weekId"),
								["deck"] = Clean(v["deck"] as JsonArray ?? new JsonArray()),
							};
						}
						break;
					case "feverPoint": u.FeverPoints[Int(v, "gachaGroupId")] = Int(v, "feverPoint"); break;
				}
			}
		}
		return new JsonObject();
	}

	static void SaveDeck(User u, string key, JsonObject v)
	{
		if (v["deck"] is JsonArray deck)
		{
			u.EventDecks[key] = Clean(deck);
		}
	}

	JsonObject SaveText(Ctx c, bool name)
	{
		string value = Str(c.Body, "value").Trim();
		bool ok = value.Length > 0 && value.Length <= Cfg("maxNameLength", 12) || !name && value.Length <= 100;
		if (ok && name)
		{
			c.User.UserName = value;
		}
		else if (ok)
		{
			c.User.SelfIntro = value;
		}
		return Part("SimpleResponse", new JsonObject { ["success"] = ok });
	}

	JsonObject Medal(Ctx c)
	{
		User target = Target(c, "targetUid");
		List<long> medals = Longs(FreeDataOf(target), "medal");
		int index = 0;
		for (int i = 1; i < medals.Count; i++)
		{
			if (medals[i] > medals[index])
			{
				index = i;
			}
		}
		return Part("MedalResponse", new JsonObject { ["medal"] = new JsonObject { ["index"] = index, ["value"] = medals.Count > 0 ? medals[index] : 0 } });
	}

	static JsonArray Bonuses(JsonArray list)
	{
		JsonArray result = new JsonArray();
		int day = 1;
		foreach (JsonObject b in (list ?? new JsonArray()).OfType<JsonObject>())
		{
			result.Add(new JsonObject { ["dayId"] = day++, ["messageType"] = Int(b, "messageType"), ["num"] = Int(b, "num"), ["itemId"] = Int(b, "itemId") });
		}
		return result;
	}

	/// <summary>Daily bonus: once per UTC day the sheet advances a day and that day's item goes to the message box.</summary>
	JsonObject DailyBonus(Ctx c)
	{
		User u = c.User;
		JsonObject sheet = gifts["daily"] as JsonObject ?? new JsonObject();
		JsonArray items = Bonuses(sheet["items"] as JsonArray);
		bool advanced = false;
		if (c.Now >= u.DailyNext && items.Count > 0)
		{
			u.DailyDay = u.DailyDay % items.Count + 1;
			u.DailyNext = DayStart(c.Now) + Day;
			advanced = true;
			JsonObject got = (JsonObject)items[u.DailyDay - 1].DeepClone();
			got["title"] = Str(sheet, "title");
			Give(u, got, c.Now);
		}
		JsonNode received = u.DailyDay > 0 && items.Count > 0 ? items[u.DailyDay - 1].DeepClone() : new JsonObject { ["dayId"] = 0, ["messageType"] = 0, ["itemId"] = 0, ["num"] = 0 };
		return Part("DailyBonusResponse", new JsonObject
		{
			["sheet"] = new JsonObject
			{
				["currentSheetId"] = Int(sheet, "sheetId"), ["currentDayId"] = u.DailyDay, ["advanced"] = advanced,
				["receivedItem"] = received, ["bonusItems"] = items,
			},
			["nextReceivableTime"] = Math.Max(u.DailyNext, DayStart(c.Now) + Day),
		});
	}

	/// <summary>A run of day bonuses (beginner or limited): one step per UTC day until the list ends.</summary>
	bool StepBonus(User u, JsonArray items, ref int pointer, ref long next, string title, long now)
	{
		if (now < next || pointer >= items.Count)
		{
			return false;
		}
		JsonObject got = (JsonObject)items[pointer].DeepClone();
		got["title"] = title;
		Give(u, got, now);
		pointer++;
		next = DayStart(now) + Day;
		return true;
	}

	JsonObject LimitedBonus(Ctx c)
	{
		User u = c.User;
		JsonObject limited = gifts["limited"] as JsonObject ?? new JsonObject();
		bool open = c.Now >= contentDay + Long(limited, "startDays") * Day && c.Now < contentDay + Long(limited, "endDays") * Day;
		JsonArray items = open ? Bonuses(limited["items"] as JsonArray) : new JsonArray();
		bool received = StepBonus(u, items, ref u.LimitedPointer, ref u.LimitedNext, Str(limited, "title"), c.Now);
		return Part("LimitedBonusResponse", new JsonObject
		{
			["limitedBonus"] = new JsonObject
			{
				["pointer"] = u.LimitedPointer, ["received"] = received, ["limitedBonusId"] = Long(limited, "id"), ["limitedBonusList"] = items,
			},
			["nextDay"] = DayStart(c.Now) + Day,
		});
	}

	JsonObject BeginnerBonus(Ctx c)
	{
		User u = c.User;
		JsonObject beginner = gifts["beginner"] as JsonObject ?? new JsonObject();
		JsonArray items = Bonuses(beginner["items"] as JsonArray);
		bool received = StepBonus(u, items, ref u.BeginnerPointer, ref u.BeginnerNext, Str(beginner, "title"), c.Now);
		return Part("BeginnerBonusResponse", new JsonObject
		{
			["beginnerBonus"] = new JsonObject { ["pointer"] = u.BeginnerPointer, ["received"] = received, ["beginnerBonusList"] = items },
			["nextDay"] = DayStart(c.Now) + Day,
		});
	}

	JsonObject ReplayBonus(Ctx c)
	{
		JsonObject gift = gifts["replay"] as JsonObject;
		if (!c.User.ReplayBonus || gift == null)
		{
			throw new ServerError(ErrorBadRequest, 0, "");
		}
		c.User.ReplayBonus = false;
		Give(c.User, gift, c.Now);
		return Part("ReplayBonusResponse", new JsonObject { ["messageType"] = Int(gift, "messageType"), ["num"] = Int(gift, "num"), ["itemId"] = Int(gift, "itemId") });
	}

	JsonObject DeviceCode(Ctx c)
	{
		User u = c.User;
		// The title's transfer dialog takes an id and a code of 10 characters each.
		u.TransferId = (1000000000L + u.Uid).ToString();
		u.TransferCode = Convert.ToHexString(RandomNumberGenerator.GetBytes(5)).ToLowerInvariant();
		u.TransferExpiry = c.Now + 7 * Day;
		return Part("TransferCodeResponse", new JsonObject { ["privateUserId"] = u.TransferId, ["transferCode"] = u.TransferCode, ["expirationDate"] = u.TransferExpiry });
	}

	JsonObject DeviceTransfer(Ctx c)
	{
		string id = Str(c.Body, "privateUserId");
		string code = Str(c.Body, "transferCode");
		User u = users.Values.FirstOrDefault(x => !x.Bot && x.TransferCode.Length > 0 && x.TransferId == id && x.TransferCode == code && x.TransferExpiry > c.Now);
		if (u == null)
		{
			throw new ServerError(ErrorUnknownUser, BehaviorDialog, "IDまたはパスワードが正しくありません。");
		}
		u.TransferCode = "";
		u.Uuid = Guid.NewGuid().ToString();
		u.SessionKey = "";
		return Part("TransferResponse", new JsonObject { ["userId"] = u.UserId, ["uuid"] = u.Uuid });
	}

	// ---- friends ----

	JsonObject Verify(Ctx c)
	{
		string fuid = Str(c.Body, "fuid");
		int.TryParse(Str(c.Body, "uid"), out int uid);
		bool linked = fuid.Length > 0 && users.Values.Any(u => u.Fuid == fuid && u.Uid != uid);
		return Part("VerifyResponse", new JsonObject { ["alreadyLinked"] = linked });
	}

	JsonObject Associate(Ctx c)
	{
		string fuid = Str(c.Body, "fuid");
		bool restore = Bool(c.Body, "restore");
		User linked = users.Values.FirstOrDefault(u => fuid.Length > 0 && u.Fuid == fuid);
		User self = null;
		if (int.TryParse(Str(c.Body, "uid"), out int uid) && users.TryGetValue(uid, out User s) && s.SessionKey.Length > 0 && s.SessionKey == Str(c.Body, "sessionKey"))
		{
			self = s;
		}
		if (fuid.Length == 0 || (linked == null || !restore) && self == null)
		{
			throw new ServerError(ErrorUnknownUser, BehaviorDialog, "連携できませんでした。");
		}
		User after = restore && linked != null ? linked : self;
		int reward = 0;
		if (after == self && self.Fuid != fuid)
		{
			if (linked != null)
			{
				linked.Fuid = "";
			}
			reward = self.Fuid.Length == 0 ? Cfg("linkRewardCoin", 0) : 0;
			self.Fuid = fuid;
			self.Coin += reward;
		}
		return Part("AssociateResponse", new JsonObject
		{
			["linked"] = true, ["afterUid"] = after.Uid, ["afterUserId"] = after.UserId, ["rewardCoin"] = reward, ["afterCoin"] = after.Coin,
		});
	}

	int FriendStatus(User me, User other)
	{
		if (me.Friends.Contains(other.Uid))
		{
			return 3;
		}
		if (me.RequestsIn.Contains(other.Uid))
		{
			return 2;
		}
		return me.RequestsOut.Contains(other.Uid) ? 1 : 0;
	}

	JsonObject FriendEntry(User me, User o, long now)
	{
		long sendable;
		me.EnergySendable.TryGetValue(o.Uid, out sendable);
		return new JsonObject
		{
			["uid"] = o.Uid, ["friendCode"] = o.UserId, ["facebookId"] = o.Fuid, ["rank"] = o.Rank, ["exp"] = o.Exp,
			["leadShimobe"] = Lead(o), ["userName"] = o.UserName, ["selfIntro"] = o.SelfIntro, ["currentAreaId"] = o.CurrentAreaId,
			["lastAccess"] = o.LastAccess, ["sendableDate"] = sendable, ["selectableDate"] = 0L, ["friendStatus"] = FriendStatus(me, o),
			["friendPoint"] = Cfg(me.Friends.Contains(o.Uid) ? "friendSupportPoint" : "supportPoint", 0), ["disabled"] = false, ["sentDate"] = o.SentDate,
		};
	}

	/// <summary>friend/list: type 1 friends, 2 facebook friends, 3 recommended, 4 search by code, 5 requests, 6 supporters.</summary>
	JsonObject FriendListPart(Ctx c)
	{
		User me = c.User;
		IEnumerable<User> others = users.Values.Where(u => u.Uid != me.Uid);
		IEnumerable<User> list;
		switch (Int(c.Body, "type"))
		{
			case 1: list = others.Where(u => me.Friends.Contains(u.Uid)); break;
			case 2:
				HashSet<string> fb = new HashSet<string>((c.Body["facebookIdList"] as JsonArray ?? new JsonArray()).Select(n => n == null ? "" : n.ToString()));
				list = others.Where(u => u.Fuid.Length > 0 && fb.Contains(u.Fuid));
				break;
			case 3: list = others.Where(u => FriendStatus(me, u) == 0 && u.UserName.Length > 0).OrderBy(u => Math.Abs(u.Rank - me.Rank)).Take(Cfg("recommendNum", 10)); break;
			case 4: list = others.Where(u => FriendStatus(me, u) == 0 && u.UserId == Str(c.Body, "friendCode")); break;
			case 5: list = others.Where(u => me.RequestsIn.Contains(u.Uid)); break;
			case 6:
				list = others.Where(u => me.Friends.Contains(u.Uid))
					.Concat(others.Where(u => !me.Friends.Contains(u.Uid) && u.UserName.Length > 0 && Int(Lead(u), "id") != 0).Take(Cfg("supporterNum", 5)));
				break;
			default: throw new ServerError(ErrorBadRequest, BehaviorDialog, "リストの種類が正しくありません。");
		}
		return Part("FriendListResponse", new JsonObject
		{
			["selfInfo"] = new JsonObject
			{
				["uid"] = me.Uid, ["userId"] = me.UserId, ["friendCode"] = me.UserId, ["facebookId"] = me.Fuid, ["deviceCode"] = 0,
				["rank"] = me.Rank, ["exp"] = me.Exp, ["leadShimobe"] = Lead(me), ["userName"] = me.UserName, ["selfIntro"] = me.SelfIntro,
				["currentAreaId"] = me.CurrentAreaId, ["disabled"] = false, ["sentDate"] = me.SentDate,
			},
			["friendList"] = new JsonArray(list.Select(u => (JsonNode)FriendEntry(me, u, c.Now)).ToArray()),
			["maxFriendNum"] = Cfg("maxFriendNum", 50),
			["requestedNum"] = me.RequestsIn.Count,
		});
	}

	void MakeFriends(User a, User b)
	{
		int max = Cfg("maxFriendNum", 50);
		if (a.Friends.Count >= max || b.Friends.Count >= max)
		{
			throw new ServerError(ErrorBadRequest, BehaviorDialog, "フレンド数が上限に達しています。");
		}
		a.Friends.Add(b.Uid);
		b.Friends.Add(a.Uid);
		a.RequestsIn.Remove(b.Uid);
		a.RequestsOut.Remove(b.Uid);
		b.RequestsIn.Remove(a.Uid);
		b.RequestsOut.Remove(a.Uid);
	}

	JsonObject FriendRequest(Ctx c)
	{
		User me = c.User;
		User target = Target(c, "targetUid");
		if (target.Uid == me.Uid || me.Friends.Contains(target.Uid))
		{
			return new JsonObject();
		}
		if (me.RequestsIn.Contains(target.Uid) || target.Bot)
		{
			// a stand-by player takes every request at once
			MakeFriends(me, target);
		}
		else
		{
			me.RequestsOut.Add(target.Uid);
			target.RequestsIn.Add(me.Uid);
		}
		me.SentDate = c.Now;
		return new JsonObject();
	}

	JsonObject FriendAccept(Ctx c)
	{
		User target = Target(c, "targetUid");
		if (!c.User.RequestsIn.Contains(target.Uid) && !c.User.Friends.Contains(target.Uid))
		{
			throw new ServerError(ErrorBadRequest, BehaviorDialog, "申請が見つかりません。");
		}
		if (!c.User.Friends.Contains(target.Uid))
		{
			MakeFriends(c.User, target);
		}
		return new JsonObject();
	}

	JsonObject Unfriend(Ctx c)
	{
		User target = Target(c, "targetUid");
		foreach (Tuple<User, User> p in new[] { Tuple.Create(c.User, target), Tuple.Create(target, c.User) })
		{
			p.Item1.Friends.Remove(p.Item2.Uid);
			p.Item1.RequestsIn.Remove(p.Item2.Uid);
			p.Item1.RequestsOut.Remove(p.Item2.Uid);
		}
		return new JsonObject();
	}

	/// <summary>energy/send: type 1 one friend, 2 every friend, 3 the given facebook friends; each gets an energy present.</summary>
	JsonObject EnergySend(Ctx c)
	{
		User me = c.User;
		List<long> to;
		switch (Int(c.Body, "type"))
		{
			case 1: to = new List<long> { Long(c.Body, "toUid") }; break;
			case 2: to = me.Friends.Select(f => (long)f).ToList(); break;
			case 3: to = Longs(c.Body, "toUids"); break;
			default: throw new ServerError(ErrorBadRequest, BehaviorDialog, "送信の種類が正しくありません。");
		}
		long sendable = c.Now + Day;
		JsonArray sent = new JsonArray();
		foreach (long uid in to)
		{
			User target;
			if (!users.TryGetValue((int)uid, out target) || target.Uid == me.Uid || me.EnergySendable.TryGetValue(target.Uid, out long until) && until > c.Now)
			{
				continue;
			}
			me.EnergySendable[target.Uid] = sendable;
			Give(target, new JsonObject { ["title"] = me.UserName + "さんからのエネルギー", ["messageType"] = 4, ["num"] = 1, ["itemId"] = Cfg("energyItemId", 4) }, c.Now);
			sent.Add(uid);
		}
		return Part("EnergySendResponse", new JsonObject { ["sentUids"] = sent, ["sendableDate"] = sendable });
	}

	// ---- gacha, gems, payment ----

	IEnumerable<JsonObject> Gachas()
	{
		return (shop["gachaList"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
	}

	/// <summary>The gacha's drawable contents: those the master data knows (when the master data is there).</summary>
	List<JsonObject> Contents(JsonObject g)
	{
		List<JsonObject> items = (g["contentItems"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
			.Where(i => Known(Int(i, "messageType"), Int(i, "itemId"))).ToList();
		if (items.Count == 0 && g["contentItems"] is JsonArray all && all.Count > 0)
		{
			// none of the listed ids is in the master data: draw from the master's own ids of that kind
			int type = Int((JsonObject)all[0], "messageType");
			List<int> ids = MasterIds(type) ?? new List<int>();
			items = ids.Where(id => id != 0).Take(all.Count).Select(id => new JsonObject
			{
				["messageType"] = type, ["itemId"] = id, ["num"] = 1, ["feverPoint"] = 1, ["pickup"] = 0, ["weight"] = 1,
			}).ToList();
		}
		return items;
	}

	JsonArray GachaList(Ctx c)
	{
		JsonArray list = new JsonArray();
		foreach (JsonObject g in Gachas())
		{
			JsonObject o = (JsonObject)g.DeepClone();
			o["contentItems"] = new JsonArray(Contents(g).Select(i => (JsonNode)new JsonObject
			{
				["messageType"] = Int(i, "messageType"), ["itemId"] = Int(i, "itemId"), ["num"] = Int(i, "num"),
				["feverPoint"] = Int(i, "feverPoint"), ["pickup"] = Int(i, "pickup"),
			}).ToArray());
			if (o["bonusItems"] == null)
			{
				o["bonusItems"] = new JsonArray();
			}
			int limited = Int(g, "limitedNum");
			c.User.GachaDrawn.TryGetValue(Int(g, "gachaId"), out int drawn);
			o["remainingNum"] = limited > 0 ? Math.Max(0, limited - drawn) : 0;
			c.User.FeverPoints.TryGetValue(Int(g, "groupId"), out int fever);
			o["currentFeverPoint"] = fever;
			o["endTime"] = contentDay + Long(g, "endDays") * Day;
			o.Remove("endDays");
			list.Add(o);
		}
		return list;
	}

	JsonObject FindGacha(Ctx c)
	{
		int id = Int(c.Body, "gachaId");
		JsonObject g = Gachas().FirstOrDefault(x => Int(x, "gachaId") == id);
		if (g == null || c.Now >= contentDay + Long(g, "endDays") * Day || Contents(g).Count == 0)
		{
			throw new ServerError(ErrorNoGacha, BehaviorDialog, "ガチャの情報が更新されました。");
		}
		return g;
	}

	/// <summary>gacha/draw: takes the price (limited gachas are paid through gem/spend), draws consecutiveNum times by weight.</summary>
	JsonObject Draw(Ctx c)
	{
		User u = c.User;
		JsonObject g = FindGacha(c);
		int gachaId = Int(g, "gachaId");
		int price = Int(g, "price");
		int limited = Int(g, "limitedNum");
		u.GachaDrawn.TryGetValue(gachaId, out int drawn);
		if (limited > 0)
		{
			if (drawn >= limited)
			{
				throw new ServerError(ErrorNoGacha, BehaviorDialog, "このガチャは引けなくなりました。");
			}
		}
		else
		{
			bool enough;
			switch (Int(g, "type"))
			{
				case 1: enough = u.Coin >= price; if (enough) { u.Coin -= price; } break;
				case 2: enough = u.TotalGem >= price; if (enough) { SpendGem(u, price); } break;
				case 3: enough = ItemNum(u, Int(g, "itemId")) >= price; if (enough) { SetItem(u, Int(g, "itemId"), ItemNum(u, Int(g, "itemId")) - price); } break;
				case 11: enough = u.FriendPoint >= price; if (enough) { u.FriendPoint -= price; } break;
				default: enough = true; break;
			}
			if (!enough)
			{
				throw new ServerError(ErrorNotEnough, BehaviorDialog, "所持数が足りません。");
			}
		}
		u.GachaDrawn[gachaId] = drawn + 1;
		List<JsonObject> contents = Contents(g);
		int total = contents.Sum(i => Math.Max(1, Int(i, "weight")));
		JsonArray results = new JsonArray();
		for (int n = 0; n < Math.Max(1, Int(g, "consecutiveNum")); n++)
		{
			int roll = random.Next(total);
			JsonObject pick = contents[contents.Count - 1];
			foreach (JsonObject i in contents)
			{
				roll -= Math.Max(1, Int(i, "weight"));
				if (roll < 0)
				{
					pick = i;
					break;
				}
			}
			results.Add(new JsonObject
			{
				["messageType"] = Int(pick, "messageType"), ["itemId"] = Int(pick, "itemId"), ["num"] = Math.Max(1, Int(pick, "num")),
				["feverPoint"] = Int(pick, "feverPoint"), ["pickup"] = Int(pick, "pickup"),
				["GotConfrictMaxItem"] = new JsonObject { ["type"] = 0, ["id"] = 0, ["value"] = 0 },
			});
		}
		return Part("DrawResponse", new JsonObject
		{
			["afterCoin"] = u.Coin, ["afterTotalGem"] = u.TotalGem, ["afterFriendPoint"] = u.FriendPoint,
			["resultItems"] = results, ["afterItems"] = ItemList(u),
			["bonusItems"] = g["bonusItems"] is JsonArray b ? b.DeepClone() : new JsonArray(),
		});
	}

	JsonObject Rate(Ctx c)
	{
		JsonObject g = FindGacha(c);
		List<JsonObject> contents = Contents(g);
		double total = contents.Sum(i => Math.Max(1, Int(i, "weight")));
		return Part("DropRateResponse", new JsonObject
		{
			["dropRates"] = new JsonArray(contents.Select(i => (JsonNode)new JsonObject
			{
				["messageType"] = Int(i, "messageType"), ["itemId"] = Int(i, "itemId"), ["num"] = Math.Max(1, Int(i, "num")),
				["campaign"] = 0, ["rate"] = Math.Round(Math.Max(1, Int(i, "weight")) * 100.0 / total, 3),
			}).ToArray()),
		});
	}

	JsonObject GemSpend(Ctx c)
	{
		// gemType 1: paid gems only (a limited gacha's price); otherwise free gems first
		int gems = Int(c.Body, "consumptionGem");
		bool paid = Int(c.Body, "gemType") == 1;
		if (gems < 0 || gems > (paid ? c.User.PaidGem : c.User.TotalGem))
		{
			throw new ServerError(ErrorNotEnough, BehaviorDialog, "ジェムが足りません。");
		}
		if (paid)
		{
			c.User.PaidGem -= gems;
		}
		else
		{
			SpendGem(c.User, gems);
		}
		return Part("GemSpendResponse", new JsonObject { ["afterFreeGem"] = c.User.FreeGem, ["afterPaidGem"] = c.User.PaidGem });
	}

	List<JsonObject> ActiveProducts(long now)
	{
		List<JsonObject> list = new List<JsonObject>();
		foreach (JsonObject p in (shop["productList"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
		{
			JsonObject o = (JsonObject)p.DeepClone();
			o["startDate"] = contentDay + Long(p, "startDays") * Day;
			o["endDate"] = contentDay + Long(p, "endDays") * Day;
			o.Remove("startDays");
			o.Remove("endDays");
			if (now >= Long(o, "startDate") && now < Long(o, "endDate"))
			{
				list.Add(o);
			}
		}
		return list;
	}

	JsonObject Products(Ctx c)
	{
		long beginnerEnd = c.User.Created + Cfg("beginnerDays", 7) * Day;
		return Part("ProductResponse", new JsonObject
		{
			["productList"] = new JsonArray(ActiveProducts(c.Now).Select(p => (JsonNode)p).ToArray()),
			["purchasedAmount"] = 0, ["beginner"] = c.Now < beginnerEnd, ["startingDate"] = c.User.Created, ["endDateOfBeginner"] = beginnerEnd,
		});
	}

	JsonObject PaymentCheck(Ctx c)
	{
		string productId = Str(c.Body, "productId");
		if (!ActiveProducts(c.Now).Any(p => Str(p, "productId") == productId))
		{
			throw new ServerError(ErrorBadRequest, BehaviorDialog, "この商品は購入できません。");
		}
		int id = nextTransaction++;
		transactions[id] = productId;
		return Part("ProductCheckResponse", new JsonObject { ["transactionId"] = id });
	}

	// ---- messages ----

	List<JsonObject> PickMessages(Ctx c)
	{
		HashSet<long> ids = new HashSet<long>(Longs(c.Body, "messageIdList"));
		return c.User.Messages.Where(m => ids.Contains(Long(m, "id"))).ToList();
	}

	JsonObject MessageRead(Ctx c)
	{
		foreach (JsonObject m in PickMessages(c))
		{
			m["read"] = true;
		}
		return new JsonObject();
	}

	/// <summary>message/receive: currencies, items and accessories are added here; energy and minions the client adds itself.</summary>
	JsonObject MessageReceive(Ctx c)
	{
		User u = c.User;
		List<JsonObject> picked = PickMessages(c);
		foreach (JsonObject m in picked)
		{
			int num = Int(m, "num");
			switch (Int(m, "messageType"))
			{
				case 1: u.Coin += num; break;
				case 2: u.FreeGem += num; break;
				case 3: SetItem(u, Int(m, "itemId"), ItemNum(u, Int(m, "itemId")) + num); break;
				case 5: u.Exp += num; break;
				case 6: u.ClearPoint += num; u.WeeklyClearPoint += num; break;
				case 9: u.EmptyShell += num; break;
				case 10: AddAccessory(u, Int(m, "itemId"), num, c.Now); break;
				case 11: u.FriendPoint += num; break;
			}
			u.Messages.Remove(m);
		}
		return Part("ReceiveResponse", new JsonObject
		{
			["afterCoin"] = u.Coin, ["afterTotalGem"] = u.TotalGem, ["afterFriendPoint"] = u.FriendPoint, ["afterEmptyShell"] = u.EmptyShell,
			["afterItemList"] = ItemList(u), ["receivedNum"] = picked.Count, ["afterAccessoryData"] = AccessoryObject(u).ToJsonString(Plain),
		});
	}

	static JsonObject AccessoryObject(User u)
	{
		JsonObject data = null;
		try
		{
			data = u.AccessoryData.Length > 0 ? JsonNode.Parse(u.AccessoryData) as JsonObject : null;
		}
		catch (Exception)
		{
		}
		data = data ?? new JsonObject();
		if (!(data["accessories"] is JsonArray))
		{
			data["accessories"] = new JsonArray();
		}
		if (!(data["gotAccessories"] is JsonArray))
		{
			data["gotAccessories"] = new JsonArray();
		}
		return data;
	}

	static void AddAccessory(User u, int id, int num, long now)
	{
		JsonObject data = AccessoryObject(u);
		JsonArray list = (JsonArray)data["accessories"];
		long insId = list.OfType<JsonObject>().Select(a => Long(a, "insId")).DefaultIfEmpty(0).Max();
		for (int i = 0; i < Math.Max(1, num); i++)
		{
			list.Add(new JsonObject { ["insId"] = ++insId, ["id"] = id, ["exp"] = 0, ["plus"] = 0, ["getDate"] = now });
		}
		JsonArray got = (JsonArray)data["gotAccessories"];
		if (!got.Any(n => n != null && n.GetValue<int>() == id))
		{
			got.Add(id);
		}
		u.AccessoryData = data.ToJsonString(Plain);
	}

	// ---- events and rankings ----

	/// <summary>The events' schedules. The client plays one event at a time (the first running), so the setting
	/// eventDays moves them all (-7: a week on, the damage-ranking event runs).</summary>
	JsonArray Schedules()
	{
		JsonArray list = new JsonArray();
		long start = contentDay + Cfg("eventDays", 0) * Day;
		foreach (JsonObject s in (events["schedules"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
		{
			list.Add(new JsonObject
			{
				["eventId"] = Str(s, "eventId"), ["eventType"] = Int(s, "eventType"), ["summary"] = Str(s, "summary"),
				["rewardId"] = Int(s, "rewardId"),
				["startDate"] = start + Long(s, "startDays") * Day, ["endDate"] = start + Long(s, "endDays") * Day,
			});
		}
		return list;
	}

	JsonObject Schedule(string eventId)
	{
		return Schedules().OfType<JsonObject>().FirstOrDefault(s => Str(s, "eventId") == eventId);
	}

	/// <summary>The running event (or else the last one that ran, or else the first).</summary>
	JsonObject CurrentSchedule(long now)
	{
		List<JsonObject> all = Schedules().OfType<JsonObject>().ToList();
		return all.FirstOrDefault(s => now >= Long(s, "startDate") && now < Long(s, "endDate"))
			?? all.Where(s => Long(s, "endDate") <= now).OrderBy(s => Long(s, "endDate")).LastOrDefault()
			?? all.FirstOrDefault();
	}

	/// <summary>Event points: day 0 = the event's total; day n = the damage points of that day.</summary>
	static long Points(User u, string eventId, int day)
	{
		long p;
		if (day == 0)
		{
			return u.EventPoints.TryGetValue(eventId, out p) ? p : 0;
		}
		return u.DamagePoints.TryGetValue(eventId + ":" + day, out p) ? p : 0;
	}

	/// <summary>The ranking of an event (users with points), best first, each with its 1-based rank.</summary>
	List<Tuple<User, long, int>> Ranking(string eventId, int day)
	{
		List<User> ranked = users.Values.Where(u => Points(u, eventId, day) > 0).OrderByDescending(u => Points(u, eventId, day)).ThenBy(u => u.Uid).ToList();
		List<Tuple<User, long, int>> result = new List<Tuple<User, long, int>>();
		for (int i = 0; i < ranked.Count; i++)
		{
			long score = Points(ranked[i], eventId, day);
			int rank = i > 0 && result[i - 1].Item2 == score ? result[i - 1].Item3 : i + 1;
			result.Add(Tuple.Create(ranked[i], score, rank));
		}
		return result;
	}

	int RankOf(User u, string eventId, int day)
	{
		Tuple<User, long, int> row = Ranking(eventId, day).FirstOrDefault(r => r.Item1 == u);
		return row == null ? 0 : row.Item3;
	}

	JsonObject RankRow(User u, long score, int rank, string eventId)
	{
		JsonObject lead = Leader(u, eventId);
		return new JsonObject
		{
			["uid"] = u.Uid, ["userName"] = u.UserName, ["userRank"] = u.Rank,
			["thumbnail"] = Int(lead, "id") + "-" + (Int(lead, "dappi") + 1), ["exp"] = Int(lead, "exp"), ["plus"] = Int(lead, "plus"),
			["star"] = 0, ["rank"] = rank, ["score"] = score, ["rankingPoint"] = (int)Math.Min(int.MaxValue, score),
			["hasDeck"] = Int(lead, "id") != 0, ["tasu"] = lead["tasu"] is JsonArray t ? t.DeepClone() : new JsonArray(0, 0, 0),
		};
	}

	JsonObject EventRanking(Ctx c)
	{
		JsonObject s = CurrentSchedule(c.Now) ?? new JsonObject();
		string eventId = Str(s, "eventId");
		int day = Int(c.Body, "day");
		int page = Math.Max(0, Int(c.Body, "page"));
		int size = Math.Max(1, Int(c.Body, "size"));
		List<Tuple<User, long, int>> all = Ranking(eventId, day);
		List<Tuple<User, long, int>> slice = all.Skip(page * size).Take(size).ToList();
		Tuple<User, long, int> self = all.FirstOrDefault(r => r.Item1 == c.User) ?? Tuple.Create(c.User, 0L, 0);
		int pages = (all.Count + size - 1) / size;
		return Part("EventRankingResponse", new JsonObject
		{
			["eventId"] = eventId, ["startTime"] = Long(s, "startDate"), ["endTime"] = Long(s, "endDate"),
			["selfInfo"] = RankRow(self.Item1, self.Item2, self.Item3, eventId),
			["rankers"] = new JsonObject
			{
				["content"] = new JsonArray(slice.Select(r => (JsonNode)RankRow(r.Item1, r.Item2, r.Item3, eventId)).ToArray()),
				["last"] = page >= pages - 1, ["totalElements"] = all.Count, ["totalPages"] = pages, ["size"] = size,
				["number"] = page, ["first"] = page == 0, ["numberOfElements"] = slice.Count,
			},
		});
	}

	JsonArray Rewards(int rewardId)
	{
		JsonArray list = new JsonArray();
		foreach (JsonObject r in (events["rewards"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().Where(r => Int(r, "rewardId") == rewardId))
		{
			list.Add(new JsonObject
			{
				["fromRank"] = Int(r, "fromRank"), ["toRank"] = Int(r, "toRank"),
				["messageType"] = Int(r, "messageType"), ["itemId"] = Int(r, "itemId"), ["num"] = Int(r, "num"),
			});
		}
		return list;
	}

	JsonObject EventReward(Ctx c)
	{
		JsonObject s = Schedule(Str(c.Body, "eventId")) ?? CurrentSchedule(c.Now) ?? new JsonObject();
		return Part("EventRewardResponse", new JsonObject { ["currentEventId"] = Str(s, "eventId"), ["rewards"] = Rewards(Int(s, "rewardId")) });
	}

	/// <summary>event/info: the last event that ended, the user's rank in it and the rewards of that rank.</summary>
	JsonObject EventInfo(Ctx c)
	{
		JsonObject prev = Schedules().OfType<JsonObject>().Where(s => Long(s, "endDate") <= c.Now).OrderBy(s => Long(s, "endDate")).LastOrDefault();
		string eventId = prev == null ? "" : Str(prev, "eventId");
		int rank = prev == null ? 0 : RankOf(c.User, eventId, 0);
		JsonArray rewards = new JsonArray();
		if (rank > 0)
		{
			foreach (JsonObject r in Rewards(Int(prev, "rewardId")).OfType<JsonObject>().Where(r => rank >= Int(r, "fromRank") && rank <= Int(r, "toRank")))
			{
				rewards.Add(r.DeepClone());
			}
		}
		return Part("EventInfoResponse", new JsonObject
		{
			["previousEventId"] = eventId, ["previousRank"] = rank, ["previousRewards"] = rewards,
			["previousStartTime"] = prev == null ? 0 : Long(prev, "startDate"), ["previousEndTime"] = prev == null ? 0 : Long(prev, "endDate"),
		});
	}

	JsonObject EventSimulate(Ctx c)
	{
		string eventId = Str(c.Body, "eventId");
		int day = Int(c.Body, "day");
		long before = Points(c.User, eventId, day);
		long after = before + Long(c.Body, "acquiredPoint");
		List<long> others = users.Values.Where(u => u != c.User).Select(u => Points(u, eventId, day)).Where(p => p > 0).ToList();
		int beforeRank = before > 0 ? others.Count(p => p > before) + 1 : 0;
		int afterRank = after > 0 ? others.Count(p => p > after) + 1 : 0;
		List<long> above = others.Where(p => p > after).OrderBy(p => p).ToList();
		return Part("EventSimulateResponse", new JsonObject
		{
			["eventId"] = eventId, ["beforeRank"] = beforeRank, ["beforePoint"] = before, ["afterRank"] = afterRank, ["afterPoint"] = after,
			["nextRank"] = above.Count > 0 ? afterRank - 1 : 0, ["nextPoint"] = above.Count > 0 ? above[0] : 0,
		});
	}

	JsonObject RankInfo(User u, string eventId, int day)
	{
		int rank = RankOf(u, eventId, day);
		JsonObject row = RankRow(u, Points(u, eventId, day), rank, eventId);
		row.Remove("userRank");
		row.Remove("tasu");
		row["score"] = (int)Math.Min(int.MaxValue, Points(u, eventId, day));
		return row;
	}

	/// <summary>event/status: for a daily ranking event the current day (1-based) and the rank of each day so far.</summary>
	JsonObject EventStatus(Ctx c)
	{
		string eventId = Str(c.Body, "eventId");
		JsonObject s = Schedule(eventId);
		int currentDay = 0;
		if (s != null && Int(s, "eventType") == 2 && c.Now >= Long(s, "startDate"))
		{
			currentDay = (int)((Math.Min(c.Now, Long(s, "endDate") - 1) - Long(s, "startDate")) / Day) + 1;
		}
		JsonArray daily = new JsonArray();
		for (int d = 1; d <= currentDay; d++)
		{
			daily.Add(RankInfo(c.User, eventId, d));
		}
		return Part("EventStatusResponse", new JsonObject
		{
			["eventId"] = eventId, ["currentDay"] = currentDay,
			["currentRankInfo"] = RankInfo(c.User, eventId, currentDay), ["totalRankInfo"] = RankInfo(c.User, eventId, 0),
			["dailyRankInfo"] = daily,
		});
	}

	/// <summary>challenge/users: the other players' best floors in the area, with the decks they climbed with.
	/// The client reads this from the whole envelope (response.parts.ChallengeUsers).</summary>
	JsonObject ChallengeUsers(Ctx c)
	{
		int area = Int(c.Body, "areaId");
		JsonArray list = new JsonArray();
		foreach (User u in users.Values.Where(u => u != c.User && u.Challenges.ContainsKey(area)))
		{
			JsonObject rec = u.Challenges[area];
			list.Add(new JsonObject
			{
				["uid"] = u.Uid, ["areaId"] = area, ["floor"] = Int(rec, "floor"), ["weekId"] = Str(rec, "weekId"),
				["name"] = u.UserName, ["rank"] = u.Rank, ["deck"] = rec["deck"].DeepClone(),
			});
		}
		return Part("ChallengeUsers", new JsonObject { ["challengeUsers"] = list });
	}

	long Score(User u, string part)
	{
		switch (part)
		{
			case "StarRankingResponse":
				return (FreeDataOf(u)["clearedDungeon"] as JsonArray ?? new JsonArray()).Count;
			case "WeeklyRankingResponse":
				RollWeek(u, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
				return u.WeeklyClearPoint;
			default:
				return u.ClearPoint;
		}
	}

	JsonObject ScoreRow(User u, long score, int rank, string part, bool withFuid)
	{
		JsonObject lead = Lead(u);
		JsonObject row = new JsonObject
		{
			["uid"] = u.Uid, ["userName"] = u.UserName, ["rank"] = rank, ["score"] = (int)Math.Min(int.MaxValue, score),
			["star"] = (int)Score(u, "StarRankingResponse"), ["thumbnail"] = Str(lead, "thumbnail"), ["exp"] = Int(lead, "exp"), ["plus"] = Int(lead, "plus"),
		};
		if (withFuid)
		{
			row["fuid"] = u.Fuid;
		}
		return row;
	}

	JsonObject ScoreRanking(Ctx c, string part, IEnumerable<User> who, bool friends, int page, int size)
	{
		List<User> ranked = who.OrderByDescending(u => Score(u, part)).ThenBy(u => u.Uid).ToList();
		List<JsonObject> rows = new List<JsonObject>();
		int self = 0;
		for (int i = 0; i < ranked.Count; i++)
		{
			int rank = i > 0 && Score(ranked[i], part) == Score(ranked[i - 1], part) ? Int(rows[i - 1], "rank") : i + 1;
			rows.Add(ScoreRow(ranked[i], Score(ranked[i], part), rank, part, friends));
			if (ranked[i] == c.User)
			{
				self = i;
			}
		}
		List<JsonObject> slice = rows.Skip(page * size).Take(size).ToList();
		JsonObject result = new JsonObject
		{
			["rankers"] = new JsonObject
			{
				["content"] = new JsonArray(slice.Select(r => r.DeepClone()).ToArray()), ["totalElements"] = rows.Count,
				["last"] = (long)(page + 1) * size >= rows.Count, ["first"] = page == 0, ["numberOfElements"] = slice.Count,
			},
			["selfInfo"] = rows.Count > 0 ? rows[self].DeepClone() : ScoreRow(c.User, 0, 0, part, friends),
		};
		if (!friends)
		{
			result["startDate"] = WeekStart(c.Now);
			result["endDate"] = WeekStart(c.Now) + 7 * Day;
			result["rewards"] = events["weeklyRewards"] is JsonArray w ? w.DeepClone() : new JsonArray();
		}
		return result;
	}

	/// <summary>ranking/entire/*: every player by score. The weekly ranking is always sent too, since the client reads its rewards.</summary>
	JsonObject EntireRanking(Ctx c, string part)
	{
		int page = Math.Max(0, Int(c.Body, "page"));
		int size = Math.Max(1, Int(c.Body, "size"));
		JsonObject parts = Part(part, ScoreRanking(c, part, users.Values.Where(u => u.UserName.Length > 0 || u == c.User), false, page, size));
		if (part != "WeeklyRankingResponse")
		{
			parts["WeeklyRankingResponse"] = ScoreRanking(c, "WeeklyRankingResponse", users.Values.Where(u => u.UserName.Length > 0 || u == c.User), false, 0, size);
		}
		return parts;
	}

	/// <summary>ranking/friend/*: the player and the players linked to the given facebook ids.</summary>
	JsonObject FriendRanking(Ctx c, string part)
	{
		HashSet<string> fuids = new HashSet<string>((c.Body["fuidList"] as JsonArray ?? new JsonArray()).Select(n => n == null ? "" : n.ToString()));
		IEnumerable<User> who = users.Values.Where(u => u == c.User || u.Fuid.Length > 0 && fuids.Contains(u.Fuid));
		return Part(part, ScoreRanking(c, part, who, true, 0, int.MaxValue));
	}
}
