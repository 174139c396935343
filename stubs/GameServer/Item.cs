// The stand-in of the game's API server: the /item/ endpoints.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		Dictionary<string, object> GetItemList(Request req)
		{
			User user = req.User;
			return new Dictionary<string, object> { { "item_list", user.Items.ToDictionary(x => x.Key.ToString(), x => new { item_count = x.Value }) } };
		}
	}
}
