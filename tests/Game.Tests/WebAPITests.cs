/*
 * Drives web API calls from a fake player against its server and checks how their results become
 * errors or player data. Each test makes a disposable Player, changes its server's state, runs the
 * call over frames until it finishes, then checks the error's type and fields.
 */
using System;
using Host;
using UniRx;
using UnityEngine;
using WebAPI;
using WebAPI.Gen;
using Xunit;

namespace Game.Tests
{
	public class WebAPITests
	{
		/// <summary>
		/// Points the API at this player's server before making the call, then advances up to 100
		/// frames until the task reports done; the assertion fails if it never finishes.
		/// </summary>
		static Exception CallError(Player player, Func<Player, IAsyncTask> call)
		{
			WebAPIConf.ServerPath = player.Server.Url;
			var api = call(player);
			Assert.True(Engine.RunFrames(100, () => api.isDone));
			return api.error;
		}

		static IAsyncTask CheckVersion(Player player)
		{
			var api = new CheckGameVersion("1.0.0", 0);
			api.Call();
			return api;
		}

		[Fact]
		public void ANonZeroResultCodeIsAWebAPIExceptionWithTheErrorCode()
		{
			using (var player = new Player())
			{
				var error = CallError(player, p =>
				{
					var api = new Login("99999999999", "device", "00000000000000000000000000000000");
					api.Call();
					return api;
				});
				Assert.Equal(90101, Assert.IsType<WebAPIException>(error).ErrorCode);
			}
		}

		[Fact]
		public void AGameStatusIsAWebAPIExceptionForMaintenance()
		{
			using (var player = new Player())
			{
				player.Server.GameStatus = 1;
				Assert.Equal(1, Assert.IsType<WebAPIException>(CallError(player, CheckVersion)).GameStatus);
			}
		}

		[Fact]
		public void TheMypageInfoComesCompressedAndIsReadIntoThePlayerData()
		{
			using (var player = new Player())
			{
				TitleTests.Start(player);
				// Set to a different value first, so that reading 10 afterwards shows the count
				// came from the fetched info and not from leftover state.
				PlayerData.Status.Stones = 25;
				bool done = false;
				PlayerDataManager.GetInfo(PlayerDataManager.InfoKey.Player).Subscribe(_ => done = true);
				Assert.True(Engine.RunFrames(100, () => done));
				Assert.Equal(10, PlayerData.Status.Stones);
			}
		}

		[Fact]
		public void AnHttpFailureIsAWWWErrorException()
		{
			using (var player = new Player())
			{
				player.Server.Down = true;
				Assert.Equal(503, (int)Assert.IsType<WWWErrorException>(CallError(player, CheckVersion)).StatusCode);
			}
		}
	}
}
