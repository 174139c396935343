// The stand-in of the game's API server: the /player/ endpoints (nonce, account creation, login).
using System;
using System.Collections.Generic;
using System.Linq;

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
			mStore.StartSession(user);
			req.SessionUser = user;
			return new Dictionary<string, object> { { "player_id", user.PlayerId } };
		}

		// The player must exist on this device (platform id); auth_hash must look like the client's MD5 hex
		// (the hash key is the client's own, so the hash itself is not recomputed here).
		Dictionary<string, object> Login(Request req)
		{
			User user;
			string hash = req.Get("auth_hash");
			if (!mStore.Users.TryGetValue(req.Get("player_id"), out user) || user.PlatformId != req.Get("platform_id") || hash.Length != 32 || !hash.All(Uri.IsHexDigit))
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
