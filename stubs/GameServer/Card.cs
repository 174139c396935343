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

		// The party the user sorties with from now on.
		Dictionary<string, object> SelectParty(Request req)
		{
			User user = req.User;
			int id = req.GetInt("party_id");
			if (!user.Parties.ContainsKey(id)) throw new ApiError(ErrorCodes.BadRequest, "unknown party");
			foreach (var party in user.Parties) party.Value.select_flag = party.Key == id ? 1 : 0;
			return new Dictionary<string, object> { { "select_party_id", id } };
		}
	}
}
