// The stand-in of the game's API server: the /card/ endpoints.
using System.Collections.Generic;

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
