// The stand-in of the game's API server: the /friend/ endpoints (the friend list, requests, approval, denial, withdrawal, release).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		const int FriendAlreadyApplied = 91202;
		const int FriendAlreadyFriend = 91203;
		const int FriendStatusError = 91206;	// the other player is not (or no longer) in the list the option acts on
		const int FriendMyLimit = 91207;
		const int FriendOpponentLimit = 91208;
		const int FriendListEmpty = 91211;		// done, and the list it acted on is empty now (deny, withdraw, release)

		// The requests waiting for the user's approval.
		IEnumerable<string> ApprovalWait(User user)
		{
			return mStore.Users.Values.Where(u => u.Applying.Contains(user.PlayerId)).Select(u => u.PlayerId);
		}

		// id -> the player and the leader of its selected party, as the client's lists read them
		Dictionary<string, object> Rows(IEnumerable<string> ids)
		{
			var rows = new Dictionary<string, object>();
			foreach (string id in ids)
			{
				User u = mStore.Users[id];
				CardRow leader = u.Cards[u.Parties.Values.First(p => p.select_flag == 1).leader_id];
				rows[id] = new Dictionary<string, object>
				{
					{ "player_name", u.Player.name }, { "player_level", u.Player.level }, { "player_grade", u.Player.grade },
					{ "leader_card_id", leader.mt_card_id }, { "card_level", leader.level }, { "card_max_level", leader.max_level },
					{ "card_exp", leader.exp }, { "card_special_skill_level", leader.special_skill_level },
				};
			}
			return rows;
		}

		Dictionary<string, object> GetFriendList(Request req)
		{
			User user = req.User;
			return new Dictionary<string, object>
			{
				{ "friend_count", user.Friends.Count },
				{ "friend_limit", user.Player.friend_capacity },
				{ "friend_list", Rows(user.Friends) },
				{ "applying_list", Rows(user.Applying) },
				{ "approval_wait_list", Rows(ApprovalWait(user)) },
			};
		}

		// option, as the client's callers send it: 1 request, 2 approve, 3 deny, 4 withdraw, 5 release.
		// The answer's result holds the user's sent requests by id, beside friends and approvalWait (null
		// when no request waits: the approval's caller reads the emptied list from it, the others from 91211).
		Dictionary<string, object> FriendManager(Request req)
		{
			User user = req.User;
			User other;
			int option = req.GetInt("option");
			if (!mStore.Users.TryGetValue(req.GetInt("friend_player_id").ToString("D11"), out other) || other == user)
			{
				throw new ApiError(FriendStatusError, "no such player");
			}
			HashSet<string> friends = user.Friends, applying = user.Applying, othersApplying = other.Applying;
			IEnumerable<string> actedOn = null;
			switch (option)
			{
				case 1:
					if (friends.Contains(other.PlayerId)) throw new ApiError(FriendAlreadyFriend, "already friends");
					if (!applying.Add(other.PlayerId)) throw new ApiError(FriendAlreadyApplied, "already applied");
					break;
				case 2:
					if (!othersApplying.Contains(user.PlayerId)) throw new ApiError(FriendStatusError, "no such request");
					if (friends.Count >= user.Player.friend_capacity) throw new ApiError(FriendMyLimit, "friend limit");
					if (other.Friends.Count >= other.Player.friend_capacity) throw new ApiError(FriendOpponentLimit, "opponent's friend limit");
					othersApplying.Remove(user.PlayerId);
					friends.Add(other.PlayerId);
					other.Friends.Add(user.PlayerId);
					break;
				case 3:
					if (!othersApplying.Remove(user.PlayerId)) throw new ApiError(FriendStatusError, "no such request");
					actedOn = ApprovalWait(user);
					break;
				case 4:
					if (!applying.Remove(other.PlayerId)) throw new ApiError(FriendStatusError, "no such request");
					actedOn = applying;
					break;
				case 5:
					if (!friends.Remove(other.PlayerId)) throw new ApiError(FriendStatusError, "not friends");
					other.Friends.Remove(user.PlayerId);
					actedOn = friends;
					break;
				default:
					throw new ApiError(ErrorCodes.BadRequest, "unknown option");
			}
			if (actedOn != null && !actedOn.Any())
			{
				mStore.Save();
				throw new ApiError(FriendListEmpty, "the list is empty");
			}
			var result = Rows(applying);
			result["friends"] = Rows(friends);
			result["approvalWait"] = ApprovalWait(user).Any() ? Rows(ApprovalWait(user)) : null;
			return new Dictionary<string, object>
			{
				{ "friend_count", friends.Count },
				{ "friend_limit", user.Player.friend_capacity },
				{ "result", result },
			};
		}
	}
}
