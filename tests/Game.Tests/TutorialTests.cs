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
		static void Run(UniRx.IObservable<Unit> flow, Player player)
		{
			bool done = false;
			flow.Subscribe(_ => { }, ex => { throw ex; }, () => done = true);
			player.Settle();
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
					// the first-run scene downloads and goes on to the prologue talk; the app stops there
					Assert.True(Loaded("TalkScene"));
					Assert.Equal("1" + new string('0', 21), PlayerData.Status.TutorialStatus);
				}
				using (var second = new Player(dir))
				{
					Start(second);
					// the name step: through the first-run scene, whose context goes on to the prologue talk
					Assert.Equal(TutorialFlag.RegisterName, TutorialController.GetInProgressFlag());
					Assert.True(Loaded("TalkScene"));
					Assert.Contains("プロローグの一行目", second.Screen());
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

		// After the tutorial's end comment, the quest map's defense step: four navis, each until tapped, and the slide
		// show until its viewer ends; leaving the map sends the step.
		[Fact]
		public void TheQuestMapsDefenseStepShowsItsNavisAndSlidesAndIsSentWhenThePlayerLeaves()
		{
			using (var player = new Player())
			{
				Start(player, "1111111111111111110000");
				Tap(player, "QuestButton");
				Assert.Contains("defense_battle_message_1\n", player.Screen());
				Tap(player, "TutorialNaviDialog.Close");
				Assert.DoesNotContain("defense_battle_message_1", player.Screen());
				Assert.Contains("defense_battle_message_2\n", player.Screen());
				Tap(player, "TutorialNaviDialog.Close", "TutorialNaviDialog.Close", "TutorialNaviDialog.Close");
				Assert.Equal(5, UnityEngine.Object.FindObjectOfType<SlideViewer.SlideViewer>().Textures.Length);
				Tap(player, "SlideViewer.Close", "MypageButton");
				Assert.Null(UnityEngine.Object.FindObjectOfType<TutorialSlideDialog>());
				Assert.True(Loaded("MypageScene"));
				Assert.True(TutorialController.IsFinished(TutorialFlag.SlideshowDefense));
			}
		}

		static void Tap(Player player, params string[] targets)
		{
			foreach (var target in targets)
			{
				player.Tap(target);
				player.Settle();
			}
		}

		// From a tutorial quest's prologue, its battle's script as its navis ask, to the result and the epilogue: closes
		// each navi, and uses what the script leaves unmasked (a set bit of MaskUI masks: 1-6 the places, 7-11 the
		// members' panels, 12 the summon rank, 13 the chain, 14 the supporter, 15 the circle): a panel's drag onto a
		// place sends a member out, or with every place masked its drag down pulls one back, a panel's tap strengthens
		// or fires the special skill; the buttons, a flick over the circle and the skip button.
		static void PlayTutorialQuest(Player player, int quest, TutorialFlag battle, string firstNavi)
		{
			Assert.Contains(quest + "_prologue\n", player.Screen());
			Tap(player, "TalkScene", "BattleMainScene.OnClickBattleStartTap");
			player.Settle();
			Assert.Equal(battle, TutorialController.GetInProgressFlag());
			Assert.Contains(firstNavi + "\n", player.Screen());
			var main = BattleMainScene.Instance;
			for (int i = 0; i < 300 && UnityEngine.Object.FindObjectOfType<Battle.Main.ExpResultScreen>() == null; i++)
			{
				if (UnityEngine.Object.FindObjectOfType<TutorialNaviDialog>() != null)
				{
					player.Tap("TutorialNaviDialog.Close");
				}
				else
				{
					uint mask = main.MaskUI;
					Func<int, bool> open = bit => (mask & (1u << bit)) == 0;
					for (int k = 0; k < main.PlayerStatusList.Count; k++)
					{
						var member = main.PlayerStatusList[k];
						int place = Enumerable.Range(0, 6).FirstOrDefault(x => open(x + 1) && main.FieldPlayers.All(f => f == null || f.PositionId != x), -1);
						string panel = k + "_CharacterInfoPanel";
						if (!open(k + 7)) continue;
						if (!member.IsOnField && place >= 0) player.Drag(panel, BattleScene.Places[place]);
						else if (member.IsOnField && place < 0 && main.FieldPlayers.Count(f => f != null) == 5) player.Drag(panel, panel + "/CostLabel");
						else if (member.IsOnField) player.Tap(panel);
						Engine.RunFrames(2);
					}
					if (open(12)) player.Tap("SummonRankButton");
					if (open(13)) player.Tap("SkillChainButton");
					if (open(14)) player.Tap("SupportButton");
					if (open(15)) player.Drag("Circle", "3_Front");
					player.Tap("SkipButton");
				}
				Engine.RunFrames(30, () => false);
			}
			player.Settle();
			Assert.Equal(battle + 1, TutorialController.GetInProgressFlag());
			Tap(player, "ExpResultScreen.OnClickOkButton", "RewardResultScreen.OnClickOkButton", "InviteFriendDialog.OnClickSkipButton");
			Assert.Contains(quest + "_epilogue\n", player.Screen());
			Tap(player, "TalkScene");
		}

		// After the prologue: the map's navis guide to area 1's first quest, the sortie plays the quest's prologue, the
		// battle the tutorial's script; the won battle's epilogue goes on to the map's gasha step, whose draw leads to the party.
		[Fact]
		public void TheFirstQuestsNavisLeadThroughItsTutorialBattleAndTheGashaToTheParty()
		{
			using (var player = new Player())
			{
				Start(player, "1110000000000000000000");
				Assert.Contains("TutorialPhase01_Area1_Select\n", player.Screen());
				Tap(player, "TutorialNaviDialog.Close", "AreaBanner0");
				Assert.Contains("TutorialPhase01_Quest1_Select\n", player.Screen());
				Tap(player, "TutorialNaviDialog.Close", "QuestBanner0", "Sortie");
				PlayTutorialQuest(player, 1011, TutorialFlag.BattleQuest1, "TutorialPhase02_Battle01_Intro");
				Assert.Contains("TutorialPhase03_Reward\n", player.Screen());
				Tap(player, "TutorialNaviDialog.Close", "TutorialNaviDialog.Close", "GashaButton");
				Assert.Contains("TutorialPhase03_Gasha02_\n", player.Screen());
				Tap(player, "TutorialNaviDialog.Close", "TutorialNaviDialog.Close", "Draw1");
				Assert.Equal(TutorialFlag.NavigatePartyEdit, TutorialController.GetInProgressFlag());

				// back at the gasha top, the navi sends the player to the party by the footer the map's step gave back
				Tap(player, "FlickArea", "FlickArea", "BackButton");
				Assert.Contains("TutorialPhase03_Troops\n", player.Screen());
				Tap(player, "TutorialNaviDialog.Close", "CharacterButton");
				Assert.Equal(TutorialFlag.PartyEdit, TutorialController.GetInProgressFlag());
				Assert.True(Loaded("CharacterMenuScene"));
			}
		}

		// Leaving the party edit sends its step; the map's navis then guide to the second quest, whose supporter is the
		// tutorial's; its prologue, the battle's second script, its epilogue, and the map's medal gasha step.
		[Fact]
		public void ThePartyEditLeadsThroughTheSecondQuestsTutorialBattleToTheMedalGasha()
		{
			using (var player = new Player())
			{
				Start(player, "1111111111000000000000");
				Tap(player, "PartyEditButton", "BackButton");
				Assert.Equal(TutorialFlag.SelectQuest2, TutorialController.GetInProgressFlag());
				Tap(player, "QuestButton");
				Assert.Contains("TutorialPhase03_Area2_Select\n", player.Screen());
				Tap(player, "TutorialNaviDialog.Close", "AreaBanner1", "TutorialNaviDialog.Close", "QuestBanner0", "Supporter0");
				Assert.Contains("TutorialPhase03_Support2_Select\n", player.Screen());
				Tap(player, "TutorialNaviDialog.Close", "Sortie");
				PlayTutorialQuest(player, 1021, TutorialFlag.BattleQuest2, "TutorialPhase04_Battle01_Intro");
				// Area 2's one quest won, the map first tells of the new area for its time.
				Assert.True(Engine.RunFrames(300, () => player.Screen().Contains("TutorialPhase05_Medal01_Intro\n")));
			}
		}

		// After the second quest: the map's navis send the player to the medal gasha; its draw, then the end comment at
		// the gasha top, finish the tutorial, and home is where the player goes on.
		[Fact]
		public void TheMedalGashaAndTheEndCommentFinishTheTutorial()
		{
			using (var player = new Player())
			{
				Start(player, "1111111111111110000000");
				Assert.Contains("TutorialPhase05_Medal01_Intro\n", player.Screen());
				Tap(player, "TutorialNaviDialog.Close", "TutorialNaviDialog.Close", "GashaButton", "Draw3", "FlickArea", "FlickArea", "BackButton");
				Assert.Equal(0, PlayerData.Status.Medal);
				Assert.Contains("TutorialPhase05_Defense\n", player.Screen());
				Tap(player, "TutorialNaviDialog.Close", "TutorialNaviDialog.Close");
				Assert.Equal(TutorialFlag.EndComment, TutorialController.GetInProgressFlag());
				Tap(player, "TutorialNaviDialog.Close", "MypageButton");
				Assert.True(TutorialController.IsFinished(TutorialFlag.EndComment));
				Assert.True(Loaded("MypageScene"));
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
