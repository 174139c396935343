// The stand-in of the game's API server: the /player/ endpoints (nonce, account creation, login).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	public partial class Server
	{
		Dictionary<string, object> GetNonce(Request req)
		{
			string nonce = Store.NewId();
			mStore.Nonces.Add(nonce);
			return new Dictionary<string, object> { { "nonce_data", nonce } };
		}

		// Needs a nonce from get_nonce (each one works once); starts the new user's session.
		Dictionary<string, object> CreateUser(Request req)
		{
			if (!mStore.Nonces.Remove(req.Get("nonce_data"))) throw new ApiError(ErrorCodes.BadNonce, "unknown nonce");
			User user = mStore.CreateUser(req.Get("platform_id"), req.GetInt("platform_type"));
			user.Player.tutorial_status = NewUserTutorialStatus ?? user.Player.tutorial_status;
			mStore.StartSession(user);
			req.SessionUser = user;
			return new Dictionary<string, object> { { "player_id", user.PlayerId } };
		}

		// The key the client keeps in WebAPIConf.LoginHashKey.
		const string LoginHashKey = "login-hash-key";

		// The player must exist on this device (platform id); auth_hash is the MD5 of "player_id,platform_id,key"
		// in lowercase hex, as PlayerDataManager.Login builds it.
		Dictionary<string, object> Login(Request req)
		{
			User user;
			string playerId = req.Get("player_id");
			string platformId = req.Get("platform_id");
			string hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(string.Join(",", playerId, platformId, LoginHashKey)))).ToLowerInvariant();
			if (!mStore.Users.TryGetValue(playerId, out user) || user.PlatformId != platformId || req.Get("auth_hash") != hash)
			{
				throw new ApiError(ErrorCodes.LoginFailed, "login failed");
			}
			mStore.StartSession(user);
			req.SessionUser = user;
			return new Dictionary<string, object>();
		}

		// The debug menu's grant: type 1 stones, 2 medals, 5 gold, 6 card experience (the present categories).
		Dictionary<string, object> AddPlayerStatusData(Request req)
		{
			User user = req.User;
			AddStatus(user.Player, req.GetInt("type"), req.GetInt("point"));
			return new Dictionary<string, object>();
		}
	}
}
