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
	}
}
