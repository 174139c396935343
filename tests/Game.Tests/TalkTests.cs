/*
 * Follows a new player from the title tap through the prologue download and talk scene. It checks
 * the progress text, the cache and the tutorial flags, and that a corrupt bundle ends in the error
 * dialog.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TalkTests
	{
		const string Prologue = "Tutorial/Text/TutorialPrologueScenarioScript";

		static bool Loaded(string scene)
		{
			return Engine.RootObjects.Any(o => o.name == scene);
		}

		// A new player's tap on the title: the tutorial goes on at its first step, the download.
		static void ToTheDownload(Player player)
		{
			player.Boot();
			player.Settle();
			// No Settle here, so callers can watch the download frames themselves.
			player.Tap("StartButton");
		}

		[Fact]
		public void ANewPlayerDownloadsThePrologueWithItsProgressShownThenGoesOnToThePrologue()
		{
			using (var player = new Player())
			{
				ToTheDownload(player);
				bool progressShown = false;
				// Runs up to 3000 frames and stops once TalkScene loads. Along the way it notes
				// whether any screen line was a bare percentage such as 42%.
				Engine.RunFrames(3000, () =>
				{
					progressShown |= Regex.IsMatch(player.Screen(), @"^\d+%$", RegexOptions.Multiline);
					return Loaded("TalkScene");
				});
				player.Settle();

				Assert.True(progressShown);
				Assert.True(new AssetProfile(Prologue).IsCached);
				Assert.True(new AssetProfile("Story/Background/prologue").IsCached);
				Assert.True(TutorialController.IsFinished(TutorialFlag.Download));
			}
		}

		[Fact]
		public void ThePrologueShowsALineATapAndThenGoesToTheFirstQuest()
		{
			using (var player = new Player())
			{
				ToTheDownload(player);
				player.Settle();
				Assert.Contains("シノア\nプロローグの一行目\n", player.Screen());

				player.Tap("TalkScene");
				player.Settle();
				Assert.Contains("グレン\nPlayer1、プロローグの二行目\n", player.Screen());

				player.Tap("TalkScene");
				player.Settle();
				player.Tap("TalkScene");
				player.Settle();
				Assert.True(Loaded("QuestScene"));
				Assert.Equal(TutorialFlag.SelectQuest1, TutorialController.GetInProgressFlag());
			}
		}

		[Fact]
		public void ABundleThatDoesNotMatchItsCRCEndsTheDownloadInTheErrorDialog()
		{
			using (var player = new Player())
			{
				// The prologue bundle is replaced before boot with bytes that do not match its
				// CRC. The download then stops in the error dialog and the Download flag stays
				// unset.
				player.Server.Bundles[new AssetProfile(Prologue).BundleFileName] = new byte[32];
				ToTheDownload(player);
				player.Settle();

				Assert.Contains("エラーが発生しました\ncode=0\n", player.Screen());
				Assert.False(TutorialController.IsFinished(TutorialFlag.Download));
			}
		}
	}
}
