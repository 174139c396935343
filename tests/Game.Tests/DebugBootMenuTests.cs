using System.Linq;
using Host;
using UnityEngine;
using WebAPI;
using Xunit;

namespace Game.Tests
{
	public class DebugBootMenuTests
	{
		[Fact]
		public void ADevelopmentBuildStartsWithTheMenuWhoseStartGoesOnWithTheChosenServerAndTheLogViewer()
		{
			using (var player = new Player())
			{
				Debug.isDebugBuild = true;
				try
				{
					player.Boot();
					Engine.RunFrames(3);
					Assert.Equal("__DebugBootMenuScene", player.Scenes());
					Assert.Contains("version 1.0.0(1)", player.Screen());

					player.Type("LogViewerSelector", "ON");
					player.Tap("GameStartButton");
					Engine.RunFrames(3);
					Assert.Equal("http://dev1.api.example", WebAPIConf.ServerPath);
					Assert.Contains("__DebugUIScene", player.Scenes());
					Assert.Contains("StartupNotesScene", player.Scenes());
					Debug.LogWarning("log line");
					Assert.Contains("[ffd600]log line[-]", player.Screen());
				}
				finally
				{
					Debug.isDebugBuild = false;
				}
			}
		}
	}
}
