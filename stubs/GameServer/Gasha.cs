// The stand-in of the game's API server: the /gasha/ endpoints (the gasha lineup, its prize list, draws and box resets).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public partial class Server
	{
		const int MedalShortage = 91301;
		const int GashaClosed = 91302;
		const int BoxEmpty = 91303;

		// One gasha of the lineup; its one draw button draws with the gasha's own id.
		class Gasha
		{
			public int Id;
			public string Title;
			public int Cost;
			public int CostType;		// 1 stones, 2 medals
			public bool Box;			// a box gasha draws each card of the master data once until it is reset
			public DateTime CloseDate = new DateTime(2099, 12, 31);
			public int Order;
		}

		readonly Dictionary<int, Gasha> mGashas = new Dictionary<int, Gasha>
		{
			{ 1, new Gasha { Id = 1, Title = "Draw 1", Cost = 6, CostType = 1, Order = 1 } },
			{ 2, new Gasha { Id = 2, Title = "Box draw 1", Cost = 3, CostType = 1, Box = true, Order = 2 } },
			{ 3, new Gasha { Id = 3, Title = "Medal draw 1", Cost = 10, CostType = 2, Order = 3 } },
		};

		// Ends the gasha's period now: it leaves the list and its draws get error 91302.
		public void EndGasha(int id)
		{
			mGashas[id].CloseDate = DateTime.Now;
		}

		List<int> MasterCardIds()
		{
			return mStore.Master.GetProperty("MstCardInfo").GetProperty("rows").EnumerateObject().Select(x => int.Parse(x.Name)).ToList();
		}

		List<int> BoxOf(User user, Gasha gasha)
		{
			List<int> box;
			if (!user.Boxes.TryGetValue(gasha.Id, out box)) user.Boxes[gasha.Id] = box = MasterCardIds();
			return box;
		}

		// The gasha of gasha_id, while it is open.
		Gasha OpenGasha(Request req)
		{
			Gasha gasha;
			if (!mGashas.TryGetValue(req.GetInt("gasha_id"), out gasha)) throw new ApiError(ErrorCodes.BadRequest, "unknown gasha");
			if (DateTime.Now >= gasha.CloseDate) throw new ApiError(GashaClosed, "gasha closed");
			return gasha;
		}

		Dictionary<string, object> GetGashaList(Request req)
		{
			User user = req.User;
			var list = new Dictionary<string, object>();
			foreach (Gasha gasha in mGashas.Values.Where(x => DateTime.Now < x.CloseDate))
			{
				string id = gasha.Id.ToString();
				var button = new
				{
					title = gasha.Title,
					button_img = "gasha_button_" + id,
					cost = gasha.Cost,
					cost_type = gasha.CostType,
					cost_name = gasha.CostType == 1 ? "stones" : "medals",
					user_cost_num = gasha.CostType == 1 ? user.Player.stones : user.Player.medal,
					pay_item_id = 0,
					gasha_type = gasha.Box ? 2 : 1,
				};
				list[id] = new
				{
					title_img = "gasha_title_" + id,
					open_date = new DateTime(2015, 4, 1),
					close_date = gasha.CloseDate,
					background_base_image = "gasha_bg_" + id,
					background_images = new Dictionary<string, string> { { "1", "gasha_bg_" + id + "_1" }, { "2", "gasha_bg_" + id + "_2" } },
					execButton = new Dictionary<string, object> { { id, button } },
					box_rest_count = gasha.Box ? BoxOf(user, gasha).Count : 0,
					box_reset_flg = gasha.Box ? 1 : 0,
					order = gasha.Order,
				};
			}
			return new Dictionary<string, object> { { "gasha_list", list } };
		}

		// Every card the gasha can give, the rarity rates among them, and which ones the user has.
		Dictionary<string, object> GetGashaPrizeList(Request req)
		{
			User user = req.User;
			Gasha gasha = OpenGasha(req);
			List<int> ids = gasha.Box ? BoxOf(user, gasha) : MasterCardIds();
			Func<int, float> rate = rarity => ids.Count == 0 ? 0f : 100f * ids.Count(id => CardRarity(id) == rarity) / ids.Count;
			var cards = new Dictionary<string, object>();
			foreach (int id in ids)
			{
				cards[id.ToString()] = new
				{
					card_id = id,
					card_level = 1,
					get_flg = user.Cards.Values.Any(x => x.mt_card_id == id) ? 1 : 0,
					bonus = new List<object>(),
				};
			}
			return new Dictionary<string, object>
			{
				{ "prize_list", new { R_per = rate(2), SR_per = rate(3), SSR_per = rate(4), banner_img = "gasha_title_" + gasha.Id, card_list = cards } },
			};
		}

		int CardRarity(int id)
		{
			return mStore.MasterInt("MstCardInfo", id.ToString(), "mci_rarity");
		}

		// Takes the cost, draws one card at random (from the box for a box gasha) into the user's card box.
		Dictionary<string, object> ExecGasha(Request req)
		{
			User user = req.User;
			Gasha gasha = OpenGasha(req);
			PlayerInfo p = user.Player;
			if (gasha.CostType == 1 && p.stones < gasha.Cost) throw new ApiError(ErrorCodes.StoneShortage, "not enough stones");
			if (gasha.CostType == 2 && p.medal < gasha.Cost) throw new ApiError(MedalShortage, "not enough medals");
			List<int> pool = gasha.Box ? BoxOf(user, gasha) : MasterCardIds();
			if (pool.Count == 0) throw new ApiError(BoxEmpty, "the box is empty");
			if (gasha.CostType == 1) p.stones -= gasha.Cost;
			else p.medal -= gasha.Cost;

			int cardId = pool[Random.Shared.Next(pool.Count)];
			if (gasha.Box) pool.Remove(cardId);
			bool isNew = !user.Cards.Values.Any(x => x.mt_card_id == cardId);
			int maxLevel = mStore.MasterInt("MstCardStatus", cardId.ToString(), "mcs_maxlevel");
			int serial = user.AddCard(cardId, maxLevel);
			int rarity = CardRarity(cardId);
			var got = new { serial_no = serial, card_id = cardId, card_level = 1, card_special_skill_level = 1, exp = 0, max_level = maxLevel, new_flg = isNew ? 1 : 0 };
			return new Dictionary<string, object>
			{
				{ "get_list", new List<object> { got } },
				// weapon colour 1 red, 2 blue, 3 white: the rarer the card, the redder
				{ "direction_list", new { scene1_weapon_color = rarity >= 3 ? 1 : rarity == 2 ? 2 : 3, scene2_words_id = 0, scene3_guren_flg = 0 } },
			};
		}

		// Puts every card back into the user's box.
		Dictionary<string, object> ResetBoxGasha(Request req)
		{
			User user = req.User;
			Gasha gasha = OpenGasha(req);
			if (!gasha.Box) throw new ApiError(ErrorCodes.BadRequest, "not a box gasha");
			List<int> box = BoxOf(user, gasha);
			box.Clear();
			box.AddRange(MasterCardIds());
			return new Dictionary<string, object> { { "box_rest_count", box.Count } };
		}
	}
}
