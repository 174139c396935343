/*
 * Boots a fresh Player and settles it, then checks the logged version-check result, the loaded
 * title scene and the environment key in SmartBeat's extra data. The retry test holds the server
 * down for 300 frames, expects no result line and no title, then lets it answer and settles.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

// Every test drives the one engine loop, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public class BootTests
	{
		/// <summary>
		/// A scene counts as loaded when a root object carries its name.
		/// </summary>
		static bool Loaded(string scene)
		{
			return Engine.RootObjects.Any(o => o.name == scene);
		}

		[Fact]
		public void BootChecksTheVersionAndReachesTheTitle()
		{
			var log = new List<string>();
			using (var player = new Player())
			{
				Engine.Log = log.Add;
				player.Boot();
				player.Settle();

				Assert.Contains("CheckGameVersion result url=, path=", log);
				Assert.True(Loaded("TitleScene"));
				Assert.Equal("RELEASE", SmartBeat.SmartBeat.ExtraData["Enviroment"]);
			}
		}

		[Fact]
		public void BootRetriesTheVersionCheckUntilTheServerAnswers()
		{
			var log = new List<string>();
			using (var player = new Player())
			{
				Engine.Log = log.Add;
				player.Server.Down = true;
				player.Boot();
				Engine.RunFrames(300);
				Assert.DoesNotContain(log, l => l.StartsWith("CheckGameVersion result"));
				Assert.False(Loaded("TitleScene"));

				player.Server.Down = false;
				player.Settle();
				Assert.True(Loaded("TitleScene"));
			}
		}
	}
}
