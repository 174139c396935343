using System;
using System.IO;
using System.Linq;
using Host;
using UniRx;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TutorialTests
	{
		// A player whose tutorial status is the given one (a new player when null) taps the title.
		static void Start(Player player, string status = null)
		{
			player.Server.NewUserTutorialStatus = status;
			player.Boot();
			player.Settle();
			player.Tap("StartButton");
			player.Settle();
		}

		static bool Loaded(string scene)
		{
			return Engine.RootObjects.Any(o => o.name == scene);
		}

		// Runs an observable of the game to its end on the engine's frames.
		static void Run(UniRx.IObservable<Unit> flow, Player player, params string[] taps)
		{
			bool done = false;
			flow.Subscribe(_ => { }, ex => { throw ex; }, () => done = true);
			player.Settle();
			foreach (var tap in taps)
			{
				player.Tap(tap);
				player.Settle();
			}
			Assert.True(done);
		}

		[Fact]
		public void ANewPlayerStartsAtTheDownloadAndAfterAStopResumesAtTheStepWhereItStopped()
		{
			string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			try
			{
				using (var first = new Player(dir))
				{
					Start(first);
					// the first-run scene downloads and goes on to the prologue talk
					Assert.True(TutorialController.IsFinished(TutorialFlag.Download));
					Assert.True(Loaded("TalkScene"));
					Run(TutorialController.SendFinishFlag(TutorialFlag.Download).Concat(TutorialController.SendFinishFlag(TutorialFlag.RegisterName)), first);
					Assert.Equal("11" + new string('0', 20), PlayerData.Status.TutorialStatus);
				}
				using (var second = new Player(dir))
				{
					Start(second);
					// the download is done: the first-run scene's context goes on to the prologue talk
					Assert.Equal(TutorialFlag.Prologue, TutorialController.GetInProgressFlag());
					Assert.True(Loaded("TalkScene"));
				}
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		// The first '0' of the status is the step in progress; the steps after EndComment are not the title's.
		[Theory]
		[InlineData("1000000000000000000000", TutorialFlag.RegisterName, "TalkScene")]
		[InlineData("1111111100000000000000", TutorialFlag.DrawGasha, "GashaScene")]
		[InlineData("1111111111000000000000", TutorialFlag.PartyEdit, "CharacterMenuScene")]
		[InlineData("1111111111111111110000", TutorialFlag.SlideshowGrowth, "MypageScene")]
		[InlineData("1111111111111111111111", (TutorialFlag)23, "MypageScene")]
		public void TheTitleSendsThePlayerToTheFirstUnfinishedStep(string status, TutorialFlag step, string scene)
		{
			using (var player = new Player())
			{
				Start(player, status);
				Assert.Equal(step, TutorialController.GetInProgressFlag());
				Assert.True(Loaded(scene));
			}
		}

		[Theory]
		[InlineData("1101", TutorialFlag.Download, true)]
		[InlineData("1101", TutorialFlag.Prologue, false)]
		[InlineData("1101", TutorialFlag.SelectQuest1, true)]
		[InlineData("1101", TutorialFlag.PrologueQuest1, false)]
		[InlineData("", TutorialFlag.Download, false)]
		public void AStepIsFinishedWhenItsCharacterIsNotZero(string status, TutorialFlag step, bool finished)
		{
			PlayerData.Status = new Data.Player.Status { TutorialStatus = status };
			Assert.Equal(finished, TutorialController.IsFinished(step));
		}

		[Fact]
		public void AFinishedStepIsNotSentAgain()
		{
			using (var player = new Player())
			{
				Start(player, "1000000000000000000000");
				PlayerData.Status.TutorialStatus = "1100000000000000000000";
				Run(TutorialController.SendFinishFlag(TutorialFlag.RegisterName), player);
				Run(TutorialController.SendFinishFlag(TutorialFlag.Prologue), player);
				Assert.Equal("1010000000000000000000", PlayerData.Status.TutorialStatus);
			}
		}

		[Fact]
		public void ANaviShowsItsTextUntilTappedAndASlideShowEndsWithItsViewer()
		{
			using (var player = new Player())
			{
				Start(player, new string('1', 22));
				bool shown = false;
				TutorialNavi.TutorialPhase01_Area1_Select.Show().Subscribe(_ => { }, () => shown = true);
				player.Settle();
				Assert.Contains("TutorialPhase01_Area1_Select\n", player.Screen());
				player.Tap("TutorialNaviDialog.Close");
				player.Settle();
				Assert.True(shown);
				Assert.DoesNotContain("TutorialPhase01_Area1_Select", player.Screen());

				bool slidesShown = false;
				TutorialController.ShowSlideShow("51-1", 5).Subscribe(_ => { }, () => slidesShown = true);
				player.Settle();
				Assert.Equal(5, UnityEngine.Object.FindObjectOfType<SlideViewer.SlideViewer>().Textures.Length);
				player.Tap("SlideViewer.Close");
				player.Settle();
				Assert.True(slidesShown);
				Assert.Null(UnityEngine.Object.FindObjectOfType<TutorialSlideDialog>());
			}
		}

		[Fact]
		public void ATriggerReachesOnlyTheWaitsAlreadyWaitingForItsKey()
		{
			bool drawn = false;
			TutorialController.Trigger("DrawGasha");
			TutorialController.WaitFor("DrawGasha").Subscribe(_ => drawn = true);
			TutorialController.Trigger("OnAttack");
			Assert.False(drawn);
			TutorialController.Trigger("DrawGasha");
			Assert.True(drawn);
		}
	}
}
