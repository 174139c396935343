using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Host;
using UniRx;
using UnityEngine;
using WebAPI;
using Xunit;

namespace Game.Tests
{
	public class QuestTests
	{
		// A form post to the server stand-in, as another device (or the game, with its session) sends it.
		static JsonElement Post(Player player, string url, string form)
		{
			using (var http = new HttpClient())
			{
				var answer = http.PostAsync(player.Server.Url + url, new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
				return JsonDocument.Parse(answer.Content.ReadAsStringAsync().Result).RootElement;
			}
		}

		// Home after the title, with the tutorial behind the player (its quest steps are the tutorial's), then the quest map.
		static void OpenQuest(Player player)
		{
			TitleTests.Start(player);
			PlayerData.Status.TutorialStatus = new string('1', 22);
			Tap(player, "QuestButton");
		}

		static void Tap(Player player, params string[] targets)
		{
			foreach (var target in targets)
			{
				player.Tap(target);
				player.Settle();
			}
		}

		// What the server holds for the player, as home's data reload gets it.
		static Data.Player.Status ServerStatus(Player player)
		{
			PlayerDataManager.GetInfo(PlayerDataManager.InfoKey.Player).Subscribe();
			player.Settle();
			return PlayerData.Status;
		}

		static string Text(string name)
		{
			return GameObject.Find(name).GetComponent<UILabel>().text;
		}

		// A quest won, as the battle's begin and end send it.
		static void Win(Player player, int quest, int area)
		{
			string session = "session=" + GenAPI.Session.session + "&quest_id=" + quest;
			Post(player, "/quest/begin_battle.php", session + "&area_manager_id=" + area + "&area_type=1&party_id=1&supporter_id=0");
			Post(player, "/quest/end_battle.php", session);
		}

		// The taps, and frames till the map's notice shows: the new area's effect, or the effect animator in the notice's state.
		static bool Notice(Player player, string effect, params string[] taps)
		{
			Tap(player, taps.SkipLast(1).ToArray());
			player.Tap(taps.Last());
			bool shown = Engine.RunFrames(3000, () => effect == "NewAreaOpen" ? null != GameObject.Find(effect)
				: true == GameObject.Find("EffectAnimator")?.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(effect));
			player.Settle();
			return shown;
		}

		[Fact]
		public void TheMapShowsTheAreasAndAnAreaItsStagesByDifficulty()
		{
			using (var player = new Player())
			{
				OpenQuest(player);
				Assert.Contains("3Area 3\nPrefecture 3\n1\n[AreaBanner0]\nArea 1\nPrefecture 1\n3\n[AreaBanner1]\nArea 2\n", player.Screen());

				Tap(player, "AreaBanner0");
				Assert.Contains("1  Area 1\n", player.Screen());
				Assert.Contains("[QuestBanner0]\nQuest 1013\n3\n20\n", player.Screen());
				Tap(player, "UsuallyButton");
				Assert.Contains("[QuestBanner0]\nQuest 1012\n3\n10\n[QuestBanner1]\nQuest 1011\n3\n5\n", player.Screen());

				Tap(player, "ReturnButton");
				Assert.DoesNotContain("Quest 1011", player.Screen());
				Tap(player, "ReturnButton");
				Assert.Contains(Engine.RootObjects, o => o.name == "MypageScene");
			}
		}

		// A battle that cleared an area comes back to the map with the area's reward, which a tap closes.
		[Fact]
		public void TheMapAfterAClearedAreaShowsItsReward()
		{
			using (var player = new Player())
			{
				OpenQuest(player);
				SceneManager.ChangeScene("QuestScene", new QuestSceneContext("Prefecture 1", "First clear", 1));
				player.Settle();
				Assert.Contains("[RewardYes]", player.Screen());
				Tap(player, "RewardYes");
				Assert.DoesNotContain("[RewardYes]", player.Screen());
			}
		}

		// The map next shown after an area's last quest is won tells of the new area; after the defense area's, won
		// within its hour, of the defense's success; after the defense area's gold release, of the recapture.
		[Fact]
		public void TheMapTellsOfANewAreaADefenseWonAndARecapture()
		{
			using (var player = new Player())
			{
				OpenQuest(player);
				foreach (int quest in new[] { 1011, 1012, 1013 }) Win(player, quest, 101);
				Assert.True(Notice(player, "NewAreaOpen", "ReturnButton", "QuestButton"));

				Tap(player, "VampireMakie", "YesName");
				Win(player, 9011, 901);
				Assert.True(Notice(player, "DeffenseSuccess", "ReturnButton", "QuestButton"));
				Assert.True(Notice(player, "RecaptureSuccess", "AreaBanner0", "RequestButton", "YesName"));
			}
		}

		[Fact]
		public void ASortiePicksASupporterPagesToAnotherPartyAndGoesToTheBattleWithIt()
		{
			using (var player = new Player())
			{
				string nonce = Post(player, "/player/get_nonce.php", "").GetProperty("nonce_data").GetString();
				Post(player, "/player/create_user.php", "platform_id=other&platform_type=1&nonce_data=" + nonce);
				OpenQuest(player);
				Tap(player, "AreaBanner0", "UsuallyButton", "QuestBanner1");
				Assert.Contains("[Supporter0]\nPlayer1\nLv.1\n十字名剣オークレール\nSkill 1\n", player.Screen());

				// Back from the sortie panel to the same supporters, and back from them to the stages.
				Tap(player, "Supporter0", "ConfirmReturn");
				Assert.Contains("[Supporter0]\nPlayer1\n", player.Screen());
				Tap(player, "BackButton");
				Assert.Contains("[QuestBanner1]\nQuest 1011\n", player.Screen());

				Tap(player, "QuestBanner1", "Supporter0");
				Assert.Contains("1/3\nParty 1\n", player.Screen());
				Assert.Equal("Skill 1", Text("SupportSkillsName"));
				Tap(player, "NextButton");
				Assert.Contains("2/3\nParty 2\n", player.Screen());
				Tap(player, "QuestTroopsMember.OnClick");
				Assert.Contains(Engine.RootObjects, o => o.name == "CharacterDetailScene");
				Tap(player, "CloseButton");

				Tap(player, "Sortie");
				Assert.Contains(Engine.RootObjects, o => o.name == "BattleMainScene");
				var parties = Post(player, "/game/get_mypage_info.php", "session=" + GenAPI.Session.session).GetProperty("mypage_info").GetProperty("party_info");
				Assert.Equal(1, parties.GetProperty("2").GetProperty("select_flag").GetInt32());
				Assert.Equal(1, PlayerData.Party[2].SelectFlag);
			}
		}

		[Fact]
		public void BuyingAnItemAndRecoveringAPSpendAStoneEach()
		{
			using (var player = new Player())
			{
				OpenQuest(player);
				Tap(player, "AreaBanner0", "UsuallyButton", "QuestBanner1");
				Tap(player, "DopingButton0", "DopingText.yesName");
				Assert.Equal("1", Text("Doping"));
				Assert.Equal(9, PlayerData.Status.Stones);
				Tap(player, "DopingButton0");
				Assert.Equal("0", Text("Doping"));

				player.Server.SpendAP(PlayerData.PlayerId, 15);
				ServerStatus(player);
				Assert.Equal(4, PlayerStatusExtension.MathAP(PlayerData.Status));
				Tap(player, "Sortie", "RecoveryText.yesName");
				Assert.Equal(8, PlayerData.Status.Stones);
				Assert.Equal(19, PlayerStatusExtension.MathAP(PlayerData.Status));
				Assert.Equal(8, ServerStatus(player).Stones);
				Assert.Equal(23, PlayerData.Status.AP);
			}
		}

		// The bought total counts the boost already on, and the stock shows only the one not on.
		[Fact]
		public void ABoostBoughtWhileAnotherIsOnLeavesOnlyTheNewOneInStock()
		{
			using (var player = new Player())
			{
				OpenQuest(player);
				Tap(player, "AreaBanner0", "UsuallyButton", "QuestBanner1", "DopingButton0", "DopingText.yesName", "DopingButton0");
				Tap(player, "DopingButton1", "DopingText.yesName");
				Assert.Equal("1", Text("Doping"));
			}
		}

		// No stones on the device's count: the purchase offers the store. None left on the server: the recovery's
		// request answers the shortage, and the same dialog offers the store.
		[Theory]
		[InlineData("DopingButton0", false)]
		[InlineData("Sortie", true)]
		public void TooFewStonesEndInTheShortageDialogThatOpensTheStore(string tap, bool onServer)
		{
			using (var player = new Player())
			{
				OpenQuest(player);
				Tap(player, "AreaBanner0", "UsuallyButton", "QuestBanner1");
				if (onServer)
				{
					player.Server.SpendAP(PlayerData.PlayerId, 15);
					ServerStatus(player);
					Post(player, "/exchange/exchange_stone.php", "session=" + GenAPI.Session.session + "&action_type=2&use_count=10");
					Tap(player, tap, "RecoveryText.yesName");
				}
				else
				{
					PlayerData.Status.Stones = 0;
					Tap(player, tap);
				}
				Assert.Contains("[StoneText.yesName]", player.Screen());
				Tap(player, "StoneText.yesName");
				Assert.Contains(Engine.RootObjects, o => o.name == "StonePurchaseScene");
			}
		}

		// AP that the device counts short but the server counts full: the recovery's request answers so, and the
		// sortie goes on without spending a stone.
		[Fact]
		public void ARecoveryOfFullAPGoesToTheBattleAndSpendsNoStone()
		{
			using (var player = new Player())
			{
				OpenQuest(player);
				Tap(player, "AreaBanner0", "UsuallyButton", "QuestBanner1");
				PlayerData.Status.RecoveryTime = WebAPI.Time.Now.AddHours(2);
				Tap(player, "Sortie", "RecoveryText.yesName");
				Assert.Contains(Engine.RootObjects, o => o.name == "BattleMainScene");
				Assert.Equal(10, ServerStatus(player).Stones);
			}
		}

		[Fact]
		public void TheVampireCallSpendsAStoneForADefenseAreaThatGoldReleases()
		{
			using (var player = new Player())
			{
				OpenQuest(player);
				Tap(player, "VampireMakie", "YesName");
				Assert.Equal(9, PlayerData.Status.Stones);
				Assert.Contains("[AreaBanner0]\nDefense 1\nPrefecture 1\n1\n", player.Screen());

				// The defense's list shows its quest without the normal list's star ratings.
				Tap(player, "AreaBanner0");
				Assert.Contains("[QuestBanner0]\nQuest 9011\n", player.Screen());
				Assert.Null(GameObject.Find("EvalutionIcon"));
				Tap(player, "RequestButton", "YesName");
				Assert.Equal(500, PlayerData.Status.Gold);
				Assert.Contains("[AreaBanner0]\nArea 1\nPrefecture 1\n3\n", player.Screen());
				Tap(player, "AreaBanner0");
				Assert.NotNull(GameObject.Find("EvalutionIcon"));
			}
		}

		// The area in front when the player leaves (here the one its map marker scrolled to) is in front again next time.
		[Fact]
		public void TheMapRemembersTheLastArea()
		{
			using (var player = new Player())
			{
				OpenQuest(player);
				Tap(player, "StageButton", "ReturnButton", "ReturnButton", "QuestButton");
				Assert.Contains("[InitActiveBanner]\n1Area 1\n", player.Screen());
			}
		}

		// More cards than the box holds: the stage's tap offers the box's expansion, a limit break or a sale instead.
		[Theory]
		[InlineData("QuestCharacterOverDialog.OnClickExpand", "CharacterBoxExpansionScene")]
		[InlineData("QuestCharacterOverDialog.OnClickLimitBreak", "LimitBreakSelectBaseScene")]
		[InlineData("QuestCharacterOverDialog.OnClickSell", "CharacterSellScene")]
		public void AFullCardBoxLeadsToItsExpansionLimitBreakOrSale(string tap, string scene)
		{
			using (var player = new Player())
			{
				OpenQuest(player);
				PlayerData.Status.CardCapacity = 1;
				Tap(player, "AreaBanner0", "UsuallyButton", "QuestBanner1", tap);
				Assert.Contains(Engine.RootObjects, o => o.name == scene);
			}
		}

		// A stage won in battle is marked cleared on its banner, a stage not played yet new.
		[Fact]
		public void AWonStageIsMarkedClearedAndTheOthersNew()
		{
			using (var player = new Player())
			{
				OpenQuest(player);
				Tap(player, "AreaBanner0", "UsuallyButton", "QuestBanner1", "Sortie", "BattleMainScene.OnClickBattleStartTap");
				Assert.True(Engine.RunFrames(20000, () => BattleMainScene.GameState.ON_GAME == BattleMainScene.Instance.GameStatus));
				BattleTests.SendOut(player);
				Assert.True(Engine.RunFrames(20000, () => Object.FindObjectOfType<Battle.Main.ExpResultScreen>() != null));
				player.Settle();
				Tap(player, "ExpResultScreen.OnClickOkButton", "RewardResultScreen.OnClickOkButton", "InviteFriendDialog.OnClickSkipButton");

				Tap(player, "AreaBanner0", "UsuallyButton");
				var banners = Object.FindObjectsOfType<QuestBanner>().ToDictionary(b => b.name, b => b.transform);
				Assert.True(banners["QuestBanner1"].Find("Clear").gameObject.activeSelf);
				Assert.False(banners["QuestBanner1"].Find("New").gameObject.activeSelf);
				Assert.True(banners["QuestBanner0"].Find("New").gameObject.activeSelf);
			}
		}
	}
}
