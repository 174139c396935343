/*
 * Drives the friend hub by creating other players through HTTP posts to player.Server.Url, setting
 * their relation to the logged-in player, then tapping through the hub's tabs and dialogs. Banners
 * reads the player ids of banners parented to a UIGrid and Text reads a UILabel, so assertions see
 * the open screen, while FriendList asks the server for another session's view. Login must run
 * before Other, since Other uses the game's session and the player's id.
 */
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Host;
using UnityEngine;
using WebAPI;
using Xunit;

namespace Game.Tests
{
	public class FriendTests
	{
		// A form post to the server stand-in, as another device sends it.
		static JsonElement Post(Player player, string url, string form)
		{
			using (var http = new HttpClient())
			{
				// Result blocks the test thread until the reply arrives; the body is parsed as
				// JSON and only its root element is returned, so a reply that is not JSON throws
				// in Parse.
				var answer = http.PostAsync(player.Server.Url + url, new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
				return JsonDocument.Parse(answer.Content.ReadAsStringAsync().Result).RootElement;
			}
		}

		/// <summary>
		/// Posts one friend_manager action by the session's owner toward the given player id; as
		/// Other uses them, option 1 is sent by the requester and 2 by the receiver to make the
		/// pair friends.
		/// </summary>
		static void Friend(Player player, string session, string id, int option)
		{
			Post(player, "/friend/friend_manager.php", "session=" + session + "&friend_player_id=" + id + "&option=" + option);
		}

		// Another player, made through the server's own endpoints, who is my friend, sent me a request, or got one from me.
		static (string id, string session) Other(Player player, string me, string relation)
		{
			// A new user needs a fresh nonce first; create_user answers with the player id and
			// session that all its later actions use.
			string nonce = Post(player, "/player/get_nonce.php", "").GetProperty("nonce_data").GetString();
			var user = Post(player, "/player/create_user.php", "platform_id=other&platform_type=1&nonce_data=" + nonce);
			var other = (id: user.GetProperty("player_id").GetString(), session: user.GetProperty("session").GetString());
			if (relation == "request")
				Friend(player, other.session, me, 1);
			else
				Friend(player, GenAPI.Session.session, other.id, 1);
			if (relation == "friend")
				Friend(player, other.session, me, 2);
			return other;
		}

		static JsonElement FriendList(Player player, string session)
		{
			return Post(player, "/friend/get_friend_list.php", "session=" + session);
		}

		// Home, after the title.
		static string Login(Player player)
		{
			TitleTests.Start(player);
			return PlayerData.PlayerId;
		}

		static void Tap(Player player, params string[] targets)
		{
			foreach (var target in targets)
			{
				player.Tap(target);
				player.Settle();
			}
		}

		// The players on the open screen's banners.
		static int[] Banners()
		{
			return Object.FindObjectsOfType<FriendBanner>().Where(b => b.transform.parent.GetComponent<UIGrid>() != null).Select(b => b.playerId).ToArray();
		}

		static string Text(string name)
		{
			return GameObject.Find(name).GetComponent<UILabel>().text;
		}

		[Fact]
		public void TheFooterOpensTheHubWhoseTabOpensTheRequestsToApprove()
		{
			using (var player = new Player())
			{
				// Login is evaluated first as the argument, so the other player's request goes to
				// the logged-in player's id.
				var b = Other(player, Login(player), "request");
				Tap(player, "FriendButton");
				// One request waiting shows as 1 on the hub's approving badge.
				Assert.Equal("1", Text("FriendApprovingCount"));

				Tap(player, "FriendApprovalButton");
				Assert.Equal(new[] { int.Parse(b.id) }, Banners());
				Assert.DoesNotContain("[FriendListButton]", player.Screen());

				Tap(player, "BackButton");
				Assert.Contains("[FriendListButton]", player.Screen());
			}
		}

		[Fact]
		public void ReleasingAFriendTakesItOffBothLists()
		{
			using (var player = new Player())
			{
				string me = Login(player);
				var b = Other(player, me, "friend");
				var c = Other(player, me, "friend");
				Tap(player, "FriendButton", "FriendListButton");
				// Two friends show as 2 over a limit of 20; the banner order is the one
				// FindObjectsOfType gives.
				Assert.Equal(new[] { int.Parse(b.id), int.Parse(c.id) }, Banners());
				Assert.Equal("2/20", Text("FriendNumber"));

				// The first banner is b's; afterwards b's own list on the server must count no
				// friends, so the release reaches both sides.
				Tap(player, "FriendListBanner.OnTapRelease", "FriendReleaseDialog.OnTapOk");
				Assert.Equal(new[] { int.Parse(c.id) }, Banners());
				Assert.Equal("1/20", Text("FriendNumber"));
				Assert.Equal(0, FriendList(player, b.session).GetProperty("friend_count").GetInt32());
			}
		}

		[Fact]
		public void WithdrawingARequestTakesItOffThePendingList()
		{
			using (var player = new Player())
			{
				string me = Login(player);
				var b = Other(player, me, "applied");
				var c = Other(player, me, "applied");
				Tap(player, "FriendButton", "FriendPendingButton");
				Assert.Equal(new[] { int.Parse(b.id), int.Parse(c.id) }, Banners());

				Tap(player, "FriendPendingBanner.OnTapRelease", "FriendWithdrawalDialog.OnTapOk");
				Assert.Equal(new[] { int.Parse(c.id) }, Banners());
				// An empty approval_wait_list in b's view means the withdrawn request is gone on
				// the server too.
				Assert.Empty(FriendList(player, b.session).GetProperty("approval_wait_list").EnumerateObject());
			}
		}

		[Theory]
		[InlineData("FriendApprovalBanner.OnTapApproval", "FriendApprovalDialog.OnTapOk", true)]
		[InlineData("FriendApprovalBanner.OnTapDenial", "FriendDenialDialog.OnTapOk", false)]
		public void AnApprovedOrDeniedRequestLeavesTheApprovalList(string banner, string ok, bool approved)
		{
			using (var player = new Player())
			{
				string me = Login(player);
				var b = Other(player, me, "request");
				var c = Other(player, me, "request");
				// banner and ok pick approval or denial; either takes b's request off, leaving c's
				// banner and a badge of 1.
				Tap(player, "FriendButton", "FriendApprovalButton", banner, ok);
				Assert.Equal(new[] { int.Parse(c.id) }, Banners());
				Assert.Equal("1", Text("FriendApprovingCount"));

				Tap(player, "BackButton", "FriendListButton");
				// Only an approved b appears on the friend list afterwards.
				Assert.Equal(approved ? new[] { int.Parse(b.id) } : new int[0], Banners());
			}
		}

		// The approval's count from the server is the one the denial counts down from.
		[Fact]
		public void ApprovingOneRequestThenDenyingAnotherLeavesTheBadgeAtTheOneStillWaiting()
		{
			using (var player = new Player())
			{
				string me = Login(player);
				// Three requests: the approval's server count is 2, and the denial counts it down
				// to 1.
				for (int i = 0; i < 3; i++) Other(player, me, "request");
				Tap(player, "FriendButton", "FriendApprovalButton", "FriendApprovalBanner.OnTapApproval", "FriendApprovalDialog.OnTapOk",
					"FriendApprovalBanner.OnTapDenial", "FriendDenialDialog.OnTapOk");
				Assert.Equal("1", Text("FriendApprovingCount"));
			}
		}

		[Fact]
		public void DenyingAllEmptiesTheApprovalListAndTheBadge()
		{
			using (var player = new Player())
			{
				string me = Login(player);
				Other(player, me, "request");
				Other(player, me, "request");
				Tap(player, "FriendButton", "FriendApprovalButton", "FriendApprovalScene.OnTapCollectiveDenial", "FriendApprovalScene.OnTapCollectiveDenialOk");
				Assert.Empty(Banners());
				// An empty badge text, not 0, means no request is left waiting.
				Assert.Equal("", Text("FriendApprovingCount"));
				Assert.Empty(FriendList(player, GenAPI.Session.session).GetProperty("approval_wait_list").EnumerateObject());
			}
		}

		// The last one acted on leaves the list empty, and the friend count changes by what was done.
		[Theory]
		[InlineData("friend", "FriendListButton", "FriendListBanner.OnTapRelease", "FriendReleaseDialog.OnTapOk", "0/20")]
		[InlineData("applied", "FriendPendingButton", "FriendPendingBanner.OnTapRelease", "FriendWithdrawalDialog.OnTapOk", "0/20")]
		[InlineData("request", "FriendApprovalButton", "FriendApprovalBanner.OnTapApproval", "FriendApprovalDialog.OnTapOk", "1/20")]
		public void TheLastOneActedOnLeavesTheListEmpty(string relation, string tab, string banner, string ok, string count)
		{
			using (var player = new Player())
			{
				// Releasing the friend or withdrawing the request leaves 0 friends, while
				// approving the request makes 1.
				Other(player, Login(player), relation);
				Tap(player, "FriendButton", tab, banner, ok);
				Assert.Empty(Banners());
				Assert.Equal(count, Text("FriendNumber"));
				Assert.Equal("", Text("FriendApprovingCount"));
			}
		}

		// The other player withdrew, denied or released meanwhile: the error dialog, then the hub again, reloaded.
		[Theory]
		[InlineData("request", 4, "FriendApprovalButton", "FriendApprovalBanner.OnTapApproval", "FriendApprovalDialog.OnTapOk")]
		[InlineData("request", 4, "FriendApprovalButton", "FriendApprovalBanner.OnTapDenial", "FriendDenialDialog.OnTapOk")]
		[InlineData("applied", 3, "FriendPendingButton", "FriendPendingBanner.OnTapRelease", "FriendWithdrawalDialog.OnTapOk")]
		[InlineData("friend", 5, "FriendListButton", "FriendListBanner.OnTapRelease", "FriendReleaseDialog.OnTapOk")]
		public void AnActionOnAPlayerNoLongerThereShowsTheErrorAndReloadsTheHub(string relation, int meanwhile, string tab, string banner, string ok)
		{
			using (var player = new Player())
			{
				string me = Login(player);
				var b = Other(player, me, relation);
				Tap(player, "FriendButton", tab, banner);
				// The other side acts after the banner's dialog opens but before its OK, so the
				// OK's request meets a relation that is gone.
				Friend(player, b.session, me, meanwhile);
				Tap(player, ok);
				Assert.NotNull(Object.FindObjectOfType<MessageDialog>());

				Tap(player, "MessageDialog.Close");
				// The scene list ends with FriendScene, so the hub is on top again after the
				// dialog.
				Assert.EndsWith(", FriendScene", player.Scenes());
				Tap(player, tab);
				// Reopening the tab loads the list again from the server, which no longer shows b.
				Assert.Empty(Banners());
			}
		}
	}
}
