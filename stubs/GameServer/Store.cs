// The stand-in of the game's API server: its in-memory state (users, sessions, nonces), kept in a file when asked, and the master data of master.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GameServer
{
	class Store
	{
		public readonly Dictionary<string, User> Users = new Dictionary<string, User>();		// by player id
		public readonly Dictionary<string, User> Sessions = new Dictionary<string, User>();	// by session id
		public readonly HashSet<string> Nonces = new HashSet<string>();						// issued, not yet used
		// table name -> { "last_modified": "...", "rows": { id: row } or deeper for the nested tables }
		public readonly JsonElement Master;
		public readonly Dictionary<string, DateTime> MasterModified = new Dictionary<string, DateTime>();	// tables updated since master.json
		long mLastPlayerId;	// ids are 11 digits with leading zeros, within an int (friend_player_id)
		string mSavePath;
		static readonly JsonSerializerOptions mSaveOptions = new JsonSerializerOptions { IncludeFields = true };

		public Store()
		{
			using (Stream stream = typeof(Store).Assembly.GetManifestResourceStream("GameServer.master.json"))
			{
				var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip };
				Master = JsonDocument.Parse(stream, options).RootElement;
			}
		}

		// Keeps the users in this file from now on: the ones saved there by an earlier run come back.
		public void Keep(string path)
		{
			mSavePath = path;
			if (!File.Exists(path)) return;
			foreach (User user in JsonSerializer.Deserialize<List<User>>(File.ReadAllText(path), mSaveOptions))
			{
				Users[user.PlayerId] = user;
				mLastPlayerId = Math.Max(mLastPlayerId, long.Parse(user.PlayerId));
			}
		}

		public void Save()
		{
			if (mSavePath != null) File.WriteAllText(mSavePath, JsonSerializer.Serialize(Users.Values, mSaveOptions));
		}

		public static string NewId()
		{
			return Guid.NewGuid().ToString("N");
		}

		// A new account: level 1, full AP, a medal draw's medals, tutorial not begun, the starter cards in party 1.
		public User CreateUser(string platformId, int platformType)
		{
			var user = new User
			{
				PlayerId = (++mLastPlayerId).ToString("D11"),
				PlatformId = platformId,
				PlatformType = platformType,
			};
			PlayerInfo p = user.Player;
			p.name = "Player" + mLastPlayerId;
			p.level = 1;
			p.grade = 1;
			p.stones = 10;
			p.medal = 10;
			p.gold = 1000;
			p.ap = p.max_ap = MasterInt("MstPlayerLevel", "1", "mpl_ap");
			p.recovery_time = DateTime.Now;
			p.party_cost = MasterInt("MstPlayerLevel", "1", "mpl_cost");
			p.card_capacity = 100;
			p.friend_capacity = 20;
			p.tutorial_status = new string('0', 22);
			int leader = user.AddCard(1011, MasterInt("MstCardStatus", "1011", "mcs_maxlevel"));
			int[] members = Array.ConvertAll(new[] { 2001, 1011, 2001, 1011 }, x => user.AddCard(x, MasterInt("MstCardStatus", x.ToString(), "mcs_maxlevel")));
			for (int id = 1; id <= 3; id++)
			{
				user.Parties[id] = new PartyRow { party_name = "Party " + id, select_flag = id == 1 ? 1 : 0, leader_id = leader };
			}
			// The first party is full: the tutorial's second battle sends five out.
			PartyRow first = user.Parties[1];
			first.member_id1 = members[0];
			first.member_id2 = members[1];
			first.member_id3 = members[2];
			first.member_id4 = members[3];
			user.Items[1] = 3;
			Server.GiveWelcomePresents(user);
			Users[user.PlayerId] = user;
			return user;
		}

		// Gives the user a new session (the old one ends).
		public void StartSession(User user)
		{
			if (user.Session != null) Sessions.Remove(user.Session);
			user.Session = NewId();
			Sessions[user.Session] = user;
		}

		public int MasterInt(string table, string id, string field)
		{
			return Master.GetProperty(table).GetProperty("rows").GetProperty(id).GetProperty(field).GetInt32();
		}
	}

	class User
	{
		public string PlayerId;
		public string PlatformId;
		public int PlatformType;
		public string Session;
		public string Token;
		public string TransferCode;
		public DateTime TransferLimit;
		public PlayerInfo Player = new PlayerInfo();
		public Dictionary<int, CardRow> Cards = new Dictionary<int, CardRow>();		// by the user's card id
		public Dictionary<int, PartyRow> Parties = new Dictionary<int, PartyRow>();
		public Dictionary<int, int> Items = new Dictionary<int, int>();				// item id -> count
		public HashSet<string> Friends = new HashSet<string>();						// player ids
		public HashSet<string> Applying = new HashSet<string>();					// player ids it sent a friend request to
		public HashSet<string> Orders = new HashSet<string>();						// store orders credited to this user
		public System.Text.Json.Nodes.JsonObject Battle;									// begin_battle's answer while the battle goes on
		public Dictionary<int, int> Clears = new Dictionary<int, int>();				// quest id -> battles won
		public DateTime DefenseStart;												// when the vampire call's defense began (none when default)
		public bool NewArea;														// the next area list tells of a new area
		public int DefenseDirection;												// the next area list's defense notice: 1 defended, 2 recaptured (0 none)
		public List<Present> Presents = new List<Present>();							// pending and received, in the order given
		public Dictionary<int, List<int>> Boxes = new Dictionary<int, List<int>>();	// box gasha id -> the card ids still in the box
		[JsonInclude] int mLastCardId;

		// Returns the user's id of the new card.
		public int AddCard(int cardId, int maxLevel)
		{
			Cards[++mLastCardId] = new CardRow { mt_card_id = cardId, level = 1, max_level = maxLevel, special_skill_level = 1, new_flg = 1 };
			return mLastCardId;
		}
	}

	// The rows below are written to JSON as they are, so their names are the client's (GetMypageInfo).
	class PlayerInfo
	{
		public string name { get; set; }
		public int level { get; set; }
		public int exp { get; set; }
		public int card_exp { get; set; }
		public int grade { get; set; }
		public int grade_point { get; set; }
		public int stones { get; set; }
		public int gold { get; set; }
		public int medal { get; set; }
		public int ap { get; set; }
		public int max_ap { get; set; }
		public DateTime recovery_time { get; set; }
		public int party_cost { get; set; }
		public int card_capacity { get; set; }
		public int friend_capacity { get; set; }
		public int birthday_regist_flag { get; set; }
		public string tutorial_status { get; set; }
		public int invite_count { get; set; }
	}

	class CardRow
	{
		public int mt_card_id { get; set; }
		public int exp { get; set; }
		public int level { get; set; }
		public int max_level { get; set; }
		public int special_skill_level { get; set; }
		public int protect_flag { get; set; }
		public int new_flg { get; set; }
	}

	class PartyRow
	{
		public string party_name { get; set; }
		public int select_flag { get; set; }
		public int leader_id { get; set; }
		public int member_id1 { get; set; }
		public int member_id2 { get; set; }
		public int member_id3 { get; set; }
		public int member_id4 { get; set; }
	}
}
