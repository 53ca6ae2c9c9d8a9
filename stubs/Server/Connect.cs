// Stands in for the game server's connect.php scripts: profiles, highscores, the card catalogue,
// gifts and challenges (src/connect.php) and prefs (scripts/connect.php). Replies are plain
// "success" / "no session" or JSON, signed as the game's request classes check them; a request
// whose signature does not match is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

public partial class GameServer
{
	class StoredProfile
	{
		public int coins;
		/// <summary>
		/// csv of levels, vehicles, upgrades, collectables, achievements, in that order.
		/// </summary>
		public string[] lists;
	}

	class Score
	{
		public string uid;
		public int score, level, vehicle;
		public string upgrades, challenge;
		public DateTime date;
	}

	class Gift
	{
		public string hash, from, to;
		public int card;
		public bool redeemed;
	}

	class Challenge
	{
		public string hash, uid, challenged, upgrades;
		public int score, level, vehicle;
	}

	static readonly string[] listNames = { "levels", "vehicles", "upgrades", "collectables", "achievements" };

	/// <summary>
	/// A new user's profile, the game's Profile starting values.
	/// </summary>
	static readonly string[] startingLists = { "0,1,2", "0,1", "", "", "" };

	readonly Dictionary<string, StoredProfile> profiles = new Dictionary<string, StoredProfile>();
	readonly List<Score> scores = new List<Score>();
	readonly List<Gift> gifts = new List<Gift>();
	readonly List<Challenge> challenges = new List<Challenge>();

	/// <summary>
	/// Thrown for a request the server refuses; its message is the reply.
	/// </summary>
	class Refused : Exception
	{
		public Refused(string reply) : base(reply)
		{
		}
	}

	string Connect(Dictionary<string, string> f, Uri url)
	{
		try
		{
			switch (Field(f, "action") + " " + Field(f, "field"))
			{
				case "get profile": return GetProfile(f);
				case "set profile": return SetProfile(f);
				case "get highscores": return GetHighscores(f, url);
				case "set highscores": return SetHighscore(f);
				case "get cards": return GetCards(f, url);
				case "set gift": return SetGift(f);
				case "get gift": return GetGifts(f);
				case "set challenge": return SetChallenge(f);
				case "get challenge": return GetChallenge(f, url);
				default: return "unknown request";
			}
		}
		catch (Refused e)
		{
			return e.Message;
		}
	}

	/// <summary>
	/// scripts/connect.php: prefs get, signed H(id). No request stores prefs, so they are empty.
	/// </summary>
	string Prefs(Dictionary<string, string> f)
	{
		if (Field(f, "action") != "get" || Field(f, "field") != "prefs")
			return "unknown request";
		string id = Field(f, "id");
		if (Field(f, "signature") != Hash(id))
			return "invalid signature";
		return new JsonObject { ["prefs"] = string.Empty }.ToJsonString();
	}

	/// <summary>
	/// The profile of uid (a new uid gets the starting profile), signed H(coins + the five csv
	/// lists + key).
	/// </summary>
	string GetProfile(Dictionary<string, string> f)
	{
		string uid = Required(f, "uid");
		StoredProfile p;
		if (!profiles.TryGetValue(uid, out p))
			p = new StoredProfile { coins = 0, lists = startingLists };
		JsonObject profile = new JsonObject { ["coins"] = p.coins };
		for (int i = 0; i < listNames.Length; i++)
			profile[listNames[i]] = new JsonArray(Ints(p.lists[i]).Select(n => (JsonNode)n).ToArray());
		return new JsonObject
		{
			["signature"] = Hash(p.coins + string.Concat(p.lists) + Field(f, "key")),
			["profile"] = profile,
		}.ToJsonString();
	}

	/// <summary>
	/// Stores the profile of uid, signed H(uid + coins + the five csv lists).
	/// </summary>
	string SetProfile(Dictionary<string, string> f)
	{
		string uid = Field(f, "uid");
		if (uid.Length == 0)
			return "no session";
		string[] lists = listNames.Select(name => Field(f, name)).ToArray();
		Signed(f, uid, Field(f, "coins"), string.Concat(lists));
		StoredProfile p = new StoredProfile { coins = Int(f, "coins"), lists = lists.Select(l => string.Join(",", Ints(l))).ToArray() };
		profiles[uid] = p;
		return "success";
	}

	/// <summary>
	/// A score from the game over screen (fields v and platform: signed H(score + level + vehicle +
	/// upgrades + platform + uid + challenge)) or from a feed post (signed H(uid + score + level +
	/// language), no vehicle).
	/// </summary>
	string SetHighscore(Dictionary<string, string> f)
	{
		Score s = new Score { uid = Field(f, "uid"), date = DateTime.UtcNow };
		if (f.ContainsKey("v") || f.ContainsKey("platform"))
		{
			Signed(f, Field(f, "score"), Field(f, "level"), Field(f, "vehicle"), Field(f, "upgrades"),
				Field(f, "platform"), s.uid, Field(f, "challenge"));
			s.vehicle = Int(f, "vehicle");
			s.upgrades = string.Join(",", Ints(Field(f, "upgrades")));
			s.challenge = Field(f, "challenge");
		}
		else
		{
			if (s.uid.Length == 0)
				return "no session";
			Signed(f, s.uid, Field(f, "score"), Field(f, "level"), Field(f, "language"));
			s.vehicle = -1;
			s.upgrades = string.Empty;
		}
		s.score = Int(f, "score");
		s.level = Int(f, "level");
		scores.Add(s);
		return "success";
	}

	/// <summary>
	/// The scores of a level, best first, of one car when car is given and of the last date days
	/// when date is given: count rows from offset, ranked offset + i + 1. A score whose uid is not
	/// a user of facebook.json has no user.
	/// </summary>
	string GetHighscores(Dictionary<string, string> f, Uri url)
	{
		int level = Int(f, "level"), count = Int(f, "count"), offset = Int(f, "offset");
		IEnumerable<Score> board = scores.Where(s => s.level == level);
		if (f.ContainsKey("car"))
		{
			int car = Int(f, "car");
			board = board.Where(s => s.vehicle == car);
		}
		if (f.ContainsKey("date"))
		{
			DateTime since = DateTime.UtcNow.AddDays(-Int(f, "date"));
			board = board.Where(s => s.date >= since);
		}
		Dictionary<string, JsonObject> users = Users(url);
		JsonArray rows = new JsonArray();
		int rank = offset;
		foreach (Score s in board.OrderByDescending(s => s.score).Skip(Math.Max(offset, 0)).Take(Math.Max(count, 0)))
		{
			JsonObject row = new JsonObject { ["rank"] = ++rank, ["score"] = s.score };
			JsonObject user;
			if (users.TryGetValue(s.uid, out user))
				row["user"] = user.DeepClone();
			rows.Add(row);
		}
		return new JsonObject { ["highscores"] = new JsonObject { ["scores"] = rows } }.ToJsonString();
	}

	/// <summary>
	/// count cards of the catalogue from offset, with the total, signed H(id + cost of each card in
	/// order). Pictures are full URLs on this server.
	/// </summary>
	string GetCards(Dictionary<string, string> f, Uri url)
	{
		JsonArray catalogue = Catalogue();
		int count = Int(f, "count"), offset = Int(f, "offset");
		JsonArray cards = new JsonArray();
		string signed = string.Empty;
		foreach (JsonNode card in catalogue.Skip(Math.Max(offset, 0)).Take(Math.Max(count, 0)))
		{
			int id = (int)card["id"], cost = (int)card["cost"];
			cards.Add(new JsonObject { ["id"] = id, ["picture"] = Absolute(url, (string)card["picture"]), ["cost"] = cost });
			signed += id.ToString() + cost;
		}
		return new JsonObject
		{
			["total"] = catalogue.Count,
			["cards"] = cards,
			["signature"] = Hash(signed),
		}.ToJsonString();
	}

	/// <summary>
	/// uid gives the catalogue card "cards" to recipient, signed H(uid + recipient + card); the
	/// reply names the gift by a hash.
	/// </summary>
	string SetGift(Dictionary<string, string> f)
	{
		string uid = Required(f, "uid"), recipient = Required(f, "recipient");
		Signed(f, uid, recipient, Field(f, "cards"));
		int card = Int(f, "cards");
		if (card < 0 || card >= Catalogue().Count)
			return "unknown card";
		Gift gift = new Gift { from = uid, to = recipient, card = card };
		gift.hash = Hash(uid + recipient + card + "#" + gifts.Count).Substring(0, 16);
		gifts.Add(gift);
		return new JsonObject { ["gift"] = gift.hash }.ToJsonString();
	}

	/// <summary>
	/// The cards given to uid and not yet redeemed, signed H(each id followed by a comma, then
	/// key); linked is the card of the gift named by hash, or -1. They count as redeemed after.
	/// </summary>
	string GetGifts(Dictionary<string, string> f)
	{
		string uid = Required(f, "uid"), hash = Field(f, "hash");
		List<Gift> open = gifts.Where(g => g.to == uid && !g.redeemed).ToList();
		Gift linked = open.FirstOrDefault(g => hash.Length > 0 && g.hash == hash);
		string reply = new JsonObject
		{
			["gifts"] = new JsonArray(open.Select(g => (JsonNode)g.card).ToArray()),
			["linked"] = linked == null ? -1 : linked.card,
			["signature"] = Hash(string.Concat(open.Select(g => g.card + ",")) + Field(f, "key")),
		}.ToJsonString();
		foreach (Gift g in open)
			g.redeemed = true;
		return reply;
	}

	/// <summary>
	/// uid challenges challenged to beat score on level with vehicle, signed H(uid + challenged +
	/// score + level + vehicle); the challenger's upgrades are those of the stored profile. The
	/// reply names the challenge by a hash.
	/// </summary>
	string SetChallenge(Dictionary<string, string> f)
	{
		string uid = Required(f, "uid"), challenged = Required(f, "challenged");
		Signed(f, uid, challenged, Field(f, "score"), Field(f, "level"), Field(f, "vehicle"));
		StoredProfile p;
		Challenge c = new Challenge
		{
			uid = uid,
			challenged = challenged,
			score = Int(f, "score"),
			level = Int(f, "level"),
			vehicle = Int(f, "vehicle"),
			upgrades = profiles.TryGetValue(uid, out p) ? p.lists[2] : string.Empty,
		};
		c.hash = Hash(uid + challenged + c.score + c.level + c.vehicle + "#" + challenges.Count).Substring(0, 16);
		challenges.Add(c);
		return new JsonObject { ["challenge"] = c.hash }.ToJsonString();
	}

	/// <summary>
	/// The challenge named by its hash, with the challenger from facebook.json, signed H(score +
	/// level + vehicle + upgrades).
	/// </summary>
	string GetChallenge(Dictionary<string, string> f, Uri url)
	{
		string hash = Required(f, "challenge");
		Challenge c = challenges.FirstOrDefault(x => x.hash == hash);
		if (c == null)
			return "unknown challenge";
		JsonObject challenger;
		if (!Users(url).TryGetValue(c.uid, out challenger))
			return "unknown challenger";
		return new JsonObject
		{
			["signature"] = Hash(c.score.ToString() + c.level + c.vehicle + c.upgrades),
			["challenge"] = new JsonObject
			{
				["challenger"] = challenger,
				["score"] = c.score,
				["level"] = c.level,
				["vehicle"] = c.vehicle,
				["upgrades"] = c.upgrades,
			},
		}.ToJsonString();
	}

	/// <summary>
	/// The user and friends of facebook.json by uid, pictures as full URLs on this server.
	/// </summary>
	Dictionary<string, JsonObject> Users(Uri url)
	{
		Dictionary<string, JsonObject> users = new Dictionary<string, JsonObject>();
		if (facebookFile == null)
			return users;
		JsonNode data = JsonNode.Parse(File.ReadAllText(facebookFile));
		List<JsonNode> people = new List<JsonNode> { data["user"] };
		people.AddRange(data["friends"].AsArray());
		foreach (JsonNode person in people)
		{
			JsonObject user = person.DeepClone().AsObject();
			user["pic_square"] = Absolute(url, (string)user["pic_square"]);
			users[(string)user["uid"]] = user;
		}
		return users;
	}

	JsonArray Catalogue()
	{
		if (cardsFile == null)
			throw new Refused("no card catalogue");
		return JsonNode.Parse(File.ReadAllText(cardsFile)).AsArray();
	}

	static string Absolute(Uri url, string path)
	{
		return path.Contains("://") ? path : url.GetLeftPart(UriPartial.Authority) + "/" + path.TrimStart('/');
	}

	void Signed(Dictionary<string, string> f, params string[] parts)
	{
		if (Field(f, "signature") != Hash(string.Concat(parts)))
			throw new Refused("invalid signature");
	}

	static string Field(Dictionary<string, string> f, string name)
	{
		string value;
		return f.TryGetValue(name, out value) ? value : string.Empty;
	}

	static string Required(Dictionary<string, string> f, string name)
	{
		string value = Field(f, name);
		if (value.Length == 0)
			throw new Refused("missing " + name);
		return value;
	}

	static int Int(Dictionary<string, string> f, string name)
	{
		int value;
		if (!int.TryParse(Field(f, name), out value))
			throw new Refused("bad " + name);
		return value;
	}

	static IEnumerable<int> Ints(string csv)
	{
		foreach (string item in csv.Split(','))
		{
			int value;
			if (int.TryParse(item, out value))
				yield return value;
		}
	}
}
