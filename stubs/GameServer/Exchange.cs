// The stand-in of the game's API server: the /exchange/ endpoints (stones for card box and friend cap space).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		// action_type 2 adds PLAYER_ADD_CARD_STORAGE card box slots a stone up to PLAYER_LIMIT_CARD_STORAGE,
		// 3 five friend slots a stone up to PLAYER_LIMIT_FRIEND, 4 continues the lost battle that goes on.
		Dictionary<string, object> ExchangeStone(Request req)
		{
			User user = req.User;
			PlayerInfo p = user.Player;
			int action = req.GetInt("action_type");
			int count = req.GetInt("use_count");
			if (count < 1) throw new ApiError(ErrorCodes.BadRequest, "use_count must be positive");
			switch (action)
			{
				case 2:
					int cardLimit = Setting("PLAYER_LIMIT_CARD_STORAGE");
					if (p.card_capacity >= cardLimit) throw new ApiError(ErrorCodes.ExpandLimit, "the card box is at its limit");
					if (p.stones < count) throw new ApiError(ErrorCodes.StoneShortage, "not enough stones");
					p.card_capacity = Math.Min(p.card_capacity + Setting("PLAYER_ADD_CARD_STORAGE") * count, cardLimit);
					break;
				case 3:
					int friendLimit = Setting("PLAYER_LIMIT_FRIEND");
					if (p.friend_capacity >= friendLimit) throw new ApiError(ErrorCodes.FriendLimit, "the friend cap is at its limit");
					if (p.stones < count) throw new ApiError(ErrorCodes.StoneShortage, "not enough stones");
					p.friend_capacity = Math.Min(p.friend_capacity + 5 * count, friendLimit);
					break;
				case 4:
					if (user.Battle == null) throw new ApiError(NoTmpBattle, "no battle");
					if (p.stones < count) throw new ApiError(ErrorCodes.StoneShortage, "not enough stones");
					break;
				default:
					throw new ApiError(ErrorCodes.BadRequest, "unknown action_type");
			}
			p.stones -= count;
			return new Dictionary<string, object> { { "total_stones", p.stones } };
		}

		int Setting(string key)
		{
			return int.Parse(mStore.Master.GetProperty("MstSettingParams").GetProperty("rows").GetProperty(key).GetProperty("sp_value").GetString());
		}
	}
}
