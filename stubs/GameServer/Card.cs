// The stand-in of the game's API server: the /card/ endpoints.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public partial class Server
	{
		// The special forces: card, item, force type (1 the leader's, 2 any member's boost of the item's drops), param;
		// current from yesterday for a week. 1011 leads a new player's party, 2001 is in it; quest 1011 drops item 1.
		static readonly (int card, int item, int type, int param)[] SpecialForces = { (1011, 501001, 1, 2), (2001, 1, 2, 2) };

		Dictionary<string, object> GetSpecialCardList(Request req)
		{
			User user = req.User;
			var list = new Dictionary<string, object>();
			foreach (var force in SpecialForces)
			{
				list[(list.Count + 1).ToString()] = new
				{
					mt_card_id = force.card, item_id = force.item, force_type = force.type, force_param = force.param,
					startdate = DateTime.Today.AddDays(-1), enddate = DateTime.Today.AddDays(7),
				};
			}
			return new Dictionary<string, object> { { "card_list", list } };
		}

		// Protects (1) or unprotects (0) one of the user's cards.
		Dictionary<string, object> SetCardProtectFlag(Request req)
		{
			User user = req.User;
			CardRow card;
			int id = req.GetInt("card_id");
			if (!user.Cards.TryGetValue(id, out card)) throw new ApiError(ErrorCodes.BadRequest, "no such card");
			card.protect_flag = req.GetInt("protect_flag");
			return new Dictionary<string, object> { { "result_card_id", id }, { "protect_flag", card.protect_flag } };
		}

		// The collection entries (MstCardCollection) of the cards the user holds, by collection id:
		// the highest special skill level among them, and new while one of them is.
		Dictionary<string, object> GetCardCollectionList(Request req)
		{
			User user = req.User;
			var list = new Dictionary<string, object>();
			foreach (JsonProperty row in mStore.Master.GetProperty("MstCardCollection").GetProperty("rows").EnumerateObject())
			{
				int cardId = row.Value.GetProperty("mcc_cid").GetInt32();
				var held = user.Cards.Values.Where(x => x.mt_card_id == cardId).ToList();
				if (held.Count == 0) continue;
				list[row.Name] = new { card_id = cardId, opened_ss_level = held.Max(x => x.special_skill_level), new_flag = held.Max(x => x.new_flg) };
			}
			return new Dictionary<string, object> { { "collection_list", list } };
		}

		// The party the user sorties with from now on.
		Dictionary<string, object> SelectParty(Request req)
		{
			User user = req.User;
			int id = req.GetInt("party_id");
			if (!user.Parties.ContainsKey(id)) throw new ApiError(ErrorCodes.BadRequest, "unknown party");
			foreach (var party in user.Parties) party.Value.select_flag = party.Key == id ? 1 : 0;
			return new Dictionary<string, object> { { "select_party_id", id } };
		}

		// The debug menu's grant: a card of the master data, at the level and skill level asked.
		Dictionary<string, object> AddCardData(Request req)
		{
			User user = req.User;
			string cardId = req.Get("card_id");
			if (!mStore.Master.GetProperty("MstCardStatus").GetProperty("rows").TryGetProperty(cardId, out _)) throw new ApiError(ErrorCodes.BadRequest, "no card " + cardId);
			CardRow card = user.Cards[user.AddCard(int.Parse(cardId), mStore.MasterInt("MstCardStatus", cardId, "mcs_maxlevel"))];
			card.level = req.GetInt("level");
			card.special_skill_level = req.GetInt("special_level");
			return new Dictionary<string, object>();
		}
	}
}
