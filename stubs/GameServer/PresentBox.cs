// The stand-in of the game's API server: the /present_box/ endpoints over the presents kept per user (pending, then history).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	// One present; the box's key is Key, id is the card or item id of its content.
	class Present
	{
		public int Key;
		public bool Received;
		public DateTime ReceiveDate;
		public string title { get; set; }
		public string text { get; set; }
		public string name { get; set; }
		public int category { get; set; }
		public int id { get; set; }
		public int count { get; set; }
		public int level { get; set; }
		public int days { get; set; }	// days to receive it in, from when it is given
		public DateTime ReceiveLimit;
	}

	public partial class Server
	{
		// The presents' categories, as the client's PresentBoxScene numbers them.
		const int Stone = 1, Medal = 2, Character = 3, Item = 4, Gold = 5, CharacterExp = 6;

		// A new user's welcome presents, from presents.json beside the server.
		internal static void GiveWelcomePresents(User user)
		{
			using (Stream stream = typeof(Store).Assembly.GetManifestResourceStream("GameServer.presents.json"))
			{
				var options = new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip };
				foreach (Present present in JsonSerializer.Deserialize<List<Present>>(stream, options))
				{
					present.Key = user.Presents.Count + 1;
					present.ReceiveLimit = DateTime.Now.AddDays(present.days);
					user.Presents.Add(present);
				}
			}
		}

		Dictionary<string, object> GetUserPresentBox(Request req)
		{
			return PresentBox(req.User);
		}

		// mode 1 receives present_id, 2 deletes it from the history, 3 receives all, 4 deletes the history.
		// A card that doesn't fit in the card box stays in the box: recieve_limit 1.
		Dictionary<string, object> PresentManager(Request req)
		{
			User user = req.User;
			int mode = req.GetInt("mode");
			int key = req.GetInt("present_id");
			var result = new Dictionary<string, object>();
			var received = Totals();
			var unreceived = Totals();
			int failed = 0;
			if (mode == 1 || mode == 3)
			{
				foreach (Present present in user.Presents.Where(p => !p.Received && (mode == 3 || p.Key == key)).ToList())
				{
					if (!Receive(user, present))
					{
						failed = 1;
						Add(unreceived, present);
						continue;
					}
					Add(received, present);
					result["received_info"] = new { present.category, present.id, present.count };
				}
				if (mode == 1 && !result.ContainsKey("received_info") && failed == 0) throw new ApiError(ErrorCodes.BadRequest, "no present " + key);
			}
			else if (mode == 2 || mode == 4)
			{
				int count = user.Presents.RemoveAll(p => p.Received && (mode == 4 || p.Key == key));
				if (mode == 2 && count == 0) throw new ApiError(ErrorCodes.BadRequest, "no received present " + key);
				result["delete_count"] = count;
			}
			else throw new ApiError(ErrorCodes.BadRequest, "unknown mode " + mode);
			result["recieve_limit"] = failed;
			result["received_list"] = received;
			result["unreceived_list"] = unreceived;
			var answer = PresentBox(user);
			answer["result"] = result;
			return answer;
		}

		Dictionary<string, object> PresentBox(User user)
		{
			return new Dictionary<string, object>
			{
				{ "present_count", user.Presents.Count(p => !p.Received) },
				{ "present_list", user.Presents.Where(p => !p.Received).ToDictionary(p => p.Key, p => (object)new { p.title, p.text, p.name, p.count, receive_limit = p.ReceiveLimit, p.id, p.category, p.level }) },
				{ "received_present_list", user.Presents.Where(p => p.Received).ToDictionary(p => p.Key, p => (object)new { p.title, p.text, p.name, p.count, receive_limit = p.ReceiveLimit, receive_date = p.ReceiveDate, p.id, p.category, p.level }) },
			};
		}

		// Gives the present's content to the user and moves it to the history; false when the card box is full.
		bool Receive(User user, Present present)
		{
			PlayerInfo p = user.Player;
			if (present.category == Character)
			{
				if (user.Cards.Count + present.count > p.card_capacity) return false;
				for (int i = 0; i < present.count; i++) user.AddCard(present.id, mStore.MasterInt("MstCardStatus", present.id.ToString(), "mcs_maxlevel"));
			}
			else if (present.category == Item) user.Items[present.id] = user.Items.GetValueOrDefault(present.id) + present.count;
			else AddStatus(p, present.category, present.count);
			present.Received = true;
			present.ReceiveDate = DateTime.Now;
			return true;
		}

		// Stones, medals, gold or card experience: the categories that are a number of the player's.
		static void AddStatus(PlayerInfo p, int category, int count)
		{
			switch (category)
			{
				case Stone: p.stones += count; break;
				case Medal: p.medal += count; break;
				case Gold: p.gold += count; break;
				case CharacterExp: p.card_exp += count; break;
				default: throw new ApiError(ErrorCodes.BadRequest, "unknown category " + category);
			}
		}

		static Dictionary<string, object> Totals()
		{
			return new Dictionary<string, object> { { "stone", 0 }, { "medal", 0 }, { "card", 0 }, { "item", new Dictionary<string, int>() }, { "gold", 0 }, { "card_exp", 0 } };
		}

		static void Add(Dictionary<string, object> totals, Present present)
		{
			if (present.category == Item)
			{
				var items = (Dictionary<string, int>)totals["item"];
				items[present.id.ToString()] = items.GetValueOrDefault(present.id.ToString()) + present.count;
				return;
			}
			string name = present.category == Stone ? "stone" : present.category == Medal ? "medal" : present.category == Character ? "card" : present.category == Gold ? "gold" : "card_exp";
			totals[name] = (int)totals[name] + present.count;
		}
	}
}
