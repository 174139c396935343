// The stand-in of the game's API server: the /card/ endpoints.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public partial class Server
	{
		// No card has a special force now.
		Dictionary<string, object> GetSpecialCardList(Request req)
		{
			User user = req.User;
			return new Dictionary<string, object> { { "card_list", new Dictionary<string, object>() } };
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
	}
}
