/*
 * Covers the title's start for a new player, a second run on the same data folder, and account
 * transfer. It also gives Start and SecondRun to the other test classes. Start marks all 22
 * tutorial steps finished on the server, so the title goes straight home. SecondRun disposes the
 * first Player before creating the second, so the second boots from what the first saved.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UniRx;
using UnityEngine;
using WebAPI;
using WebAPI.Gen;
using Xunit;

namespace Game.Tests
{
	public class TitleTests
	{
		// Boot, tap the title and wait for home.
		public static void Start(Player player)
		{
			player.Server.NewUserTutorialStatus = new string('1', 22);
			player.Boot();
			player.Settle();
			player.Tap("StartButton");
			player.Settle();
		}

		// Two runs of the app on one device (data folder), the second given to check.
		public static void SecondRun(Action<Player> between, Action<Player> check)
		{
			// A unique temp folder keeps runs apart, and the finally block deletes it even when a
			// check fails.
			string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			try
			{
				using (var first = new Player(dir))
				{
					Start(first);
					between(first);
				}
				using (var second = new Player(dir))
				{
					check(second);
				}
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void ANewPlayerGetsAUserAndGoesHomeWithTheMasterDataAndThePlayerData()
		{
			using (var player = new Player())
			{
				Start(player);

				Assert.Contains(Engine.RootObjects, o => o.name == "MypageScene");
				Assert.Contains("Player1\nLv.1\n10\n", player.Screen());
				Assert.Equal("00000000001", PlayerOption.Load().PlayerID);
				Assert.NotNull(DataStorage.Temp.Load("MasterCache_MstCardInfo"));
				Assert.Equal("十字名剣オークレール", MasterData.Get<Data.Gen.MstCardInfo>("1011").mci_name);
				Assert.Equal(5, PlayerData.Card.Count);
				Assert.Equal(2, PlayerData.DefenseSchedule.Count);
				Assert.NotEmpty(CardSpecialForce.Get("1011"));
			}
		}

		[Theory]
		[InlineData("login-hash-key", "Player1", 2)]
		[InlineData("another-key", "エラーが発生しました\ncode=90101", 0)]
		public void TheNextRunLogsTheSamePlayerInWithTheHashOfTheSharedKey(string key, string shown, int schedules)
		{
			try
			{
				// The first run changes the login hash key. If it no longer matches, the server
				// answers 90101 and no defense schedules load, but the stored player id stays.
				SecondRun(first => WebAPIConf.LoginHashKey = key, second =>
				{
					Start(second);
					Assert.Contains(shown, second.Screen());
					Assert.Equal("00000000001", PlayerOption.Load().PlayerID);
					Assert.Equal(schedules, PlayerData.DefenseSchedule.Count);
				});
			}
			finally
			{
				WebAPIConf.LoginHashKey = "login-hash-key";
			}
		}

		[Theory]
		[InlineData(true, "Player1")]
		[InlineData(false, "エラーが発生しました\ncode=90103")]
		public void ATransferCodeMovesThePlayerToANewDeviceAndAWrongOneGetsTheServersError(bool right, string shown)
		{
			using (var player = new Player())
			{
				Start(player);
				var api = new CreateTransferCode();
				api.Call();
				Engine.RunFrames(100, () => api.isDone);
				// Clearing the data and returning to the title makes the device act as a new one
				// before the code is typed.
				PlayerDataManager.ClearData();
				SceneManager.ChangeScene("TitleScene");
				player.Settle();

				player.Type("TransferPlayerID", "00000000001");
				player.Type("TransferCode", right ? api.result.transfer_code : "00000000000");
				player.Tap("TransferButton");
				player.Settle();

				Assert.Contains(shown, player.Screen());
				// A wrong code leaves the stored player id empty.
				Assert.Equal(right ? "00000000001" : "", PlayerOption.Load().PlayerID);
			}
		}
	}
}
