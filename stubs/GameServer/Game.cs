// The stand-in of the game's API server: the /game/ endpoints (version, status, account transfer, master data, my page).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public partial class Server
	{
		// Empty url and path keep the client on the server it asked.
		Dictionary<string, object> CheckGameVersion(Request req)
		{
			req.Get("client_app_version");
			req.GetInt("platform_type");
			return new Dictionary<string, object> { { "url", "" }, { "path", "" } };
		}

		Dictionary<string, object> GetGameStatus(Request req)
		{
			return new Dictionary<string, object>();
		}

		// An 11-digit code that exec_transfer accepts once, for a day.
		Dictionary<string, object> CreateTransferCode(Request req)
		{
			User user = req.User;
			user.TransferCode = Random.Shared.NextInt64(10000000000, 100000000000).ToString();
			user.TransferLimit = DateTime.Now.AddDays(1);
			return new Dictionary<string, object>
			{
				{ "transfer_code", user.TransferCode },
				{ "time_limit", user.TransferLimit.ToString("yyyyMMddHHmmss") },
			};
		}

		// Moves the account to the posting device and starts its session.
		Dictionary<string, object> ExecTransfer(Request req)
		{
			User user;
			string code = req.Get("transfer_code");
			if (!mStore.Users.TryGetValue(req.Get("player_id"), out user) || user.TransferCode == null || user.TransferCode != code || DateTime.Now > user.TransferLimit)
			{
				throw new ApiError(ErrorCodes.BadTransferCode, "wrong player id or transfer code");
			}
			user.PlatformId = req.Get("platform_id");
			user.PlatformType = req.GetInt("platform_type");
			user.TransferCode = null;
			mStore.StartSession(user);
			req.SessionUser = user;
			return new Dictionary<string, object>();
		}

		// For tests: a new version of a table, as when the master data is updated on the server.
		public void UpdateMaster(string table)
		{
			mStore.MasterModified[table] = DateTime.Now;
		}

		Dictionary<string, object> GetMasterLastModified(Request req)
		{
			User user = req.User;
			var info = new Dictionary<string, object>();
			foreach (JsonProperty table in mStore.Master.EnumerateObject())
			{
				DateTime modified;
				object lastModified = mStore.MasterModified.TryGetValue(table.Name, out modified) ? modified : table.Value.GetProperty("last_modified");
				info[table.Name] = new Dictionary<string, object> { { "last_modified", lastModified } };
			}
			return new Dictionary<string, object> { { "master_info", info } };
		}

		// The tables named in master_key_list[] (all when none is named); unknown names are left out.
		Dictionary<string, object> GetMasterData(Request req)
		{
			User user = req.User;
			List<string> names = req.GetList("master_key_list");
			var info = new Dictionary<string, object>();
			foreach (JsonProperty table in mStore.Master.EnumerateObject())
			{
				if (names.Count == 0 || names.Contains(table.Name)) info[table.Name] = table.Value.GetProperty("rows");
			}
			return new Dictionary<string, object> { { "master_info", info } };
		}

		// The sections named in mypage_key_list[] (player, card, party, item, recent, banner; all when none is named).
		Dictionary<string, object> GetMypageInfo(Request req)
		{
			User user = req.User;
			List<string> keys = req.GetList("mypage_key_list");
			Func<string, bool> wants = key => keys.Count == 0 || keys.Contains(key);
			var info = new Dictionary<string, object>();
			if (wants("player")) info["player_info"] = user.Player;
			if (wants("card")) info["card_list"] = user.Cards;
			if (wants("party")) info["party_info"] = user.Parties;
			if (wants("item")) info["item_list"] = user.Items.ToDictionary(x => x.Key, x => new { item_count = x.Value });
			if (wants("recent")) info["recent_info"] = new { friend_approving_count = 0, present_count = user.Presents.Count(p => !p.Received), defense_area_flg = false };
			if (wants("banner")) info["banner_list"] = new Dictionary<string, object>();
			return new Dictionary<string, object> { { "mypage_info", info } };
		}
	}
}
