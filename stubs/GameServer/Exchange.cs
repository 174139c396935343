// The stand-in of the game's API server: the /exchange/ endpoints.
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		const int StoneShortage = 90303;	// the client's Const.STONE_SHORTAGE_ERROR

		// Spends use_count stones on the action: 4 continues a lost battle (the battle goes on, so nothing else changes here).
		Dictionary<string, object> ExchangeStone(Request req)
		{
			User user = req.User;
			int action = req.GetInt("action_type");
			int count = req.GetInt("use_count");
			if (action != 4 || count <= 0) throw new ApiError(ErrorCodes.BadRequest, "unknown exchange");
			if (user.Battle == null) throw new ApiError(NoTmpBattle, "no battle");
			if (user.Player.stones < count) throw new ApiError(StoneShortage, "too few stones");
			user.Player.stones -= count;
			return new Dictionary<string, object> { { "total_stones", user.Player.stones } };
		}
	}
}
