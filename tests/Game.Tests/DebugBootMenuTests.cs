/*
 * With the debug-build flag set, booting lands on the debug boot menu alone; choosing a server,
 * MessagePack for requests and results and the log viewer, then starting, must set WebAPIConf and
 * add the debug UI scene, whose viewer colors a warning line. The finally block restores the flag
 * and both formats because they are static and read by the other tests.
 */
using Host;
using UnityEngine;
using WebAPI;
using Xunit;

namespace Game.Tests
{
	public class DebugBootMenuTests
	{
		[Fact]
		public void ADevelopmentBuildStartsWithTheMenuWhoseStartPlaysOnTheChosenServerInMessagePackWithTheLogViewer()
		{
			using (var player = new Player())
			{
				Debug.isDebugBuild = true;
				try
				{
					player.Server.NewUserTutorialStatus = new string('1', 22);
					player.Boot();
					player.Settle();
					// Assert.Equal, so the menu must be the only scene loaded.
					Assert.Equal("__DebugBootMenuScene", player.Scenes());
					Assert.Contains("version 1.0.0(1)", player.Screen());

					player.Type("ServerSelector", "DEV2");
					player.Type("RequestSelector", "Msgpack");
					player.Type("ResultSelector", "Msgpack");
					player.Type("LogViewerSelector", "ON");
					player.Tap("GameStartButton");
					player.Settle();
					Assert.Equal("http://dev2.api.example", WebAPIConf.ServerPath);
					Assert.Equal(WebAPIConf.ContentType.Msgpack, WebAPIConf.contentType);
					Assert.Equal(WebAPIConf.ViewType.Msgpack, WebAPIConf.viewType);
					Assert.Contains("__DebugUIScene", player.Scenes());
					Assert.Contains("[StartButton]", player.Screen());
					Debug.LogWarning("log line");
					Assert.Contains("[ffd600]log line[-]", player.Screen());

					player.Tap("StartButton");
					player.Settle();
					Assert.Contains("Player1\nLv.1\n10\n", player.Screen());
				}
				finally
				{
					Debug.isDebugBuild = false;
					WebAPIConf.contentType = WebAPIConf.ContentType.Form;
					WebAPIConf.viewType = WebAPIConf.ViewType.Json;
				}
			}
		}
	}
}
