using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Battle.Main;
using Host;
using UnityEngine;
using WebAPI;
using Xunit;

namespace Game.Tests
{
	public class BattleTests
	{
		// The quest's sortie (QuestConfirm.ChangeBattleScene) with party 1 from home, and the tap that starts the battle.
		public static BattleMainScene Sortie(Player player, int quest, int supporter = 0)
		{
			var info = new QuestInfo(quest, 1, 0, 0, 0, 5, 1, "Area", "Quest " + quest);
			SceneManager.ChangeScene("BattleMainScene", new BattleMainSceneContext(info, 1, supporter, new Dictionary<int, int>()), true);
			// Settle lets the scene change finish before the start button is tapped.
			player.Settle();
			player.Tap("BattleMainScene.OnClickBattleStartTap");
			// The sortie is done only when the battle reaches ON_GAME.
			return Until(() => BattleMainScene.GameState.ON_GAME == BattleMainScene.Instance.GameStatus);
		}

		// The party's first two members' panels dragged onto the front places, the frames between letting the first settle.
		public static void SendOut(Player player)
		{
			player.Drag("0_CharacterInfoPanel", "3_Front");
			Engine.RunFrames(2);
			player.Drag("1_CharacterInfoPanel", "2_Front");
		}

		static BattleMainScene Until(Func<bool> done)
		{
			// The 20000-frame bound makes a condition that never turns true fail the test instead
			// of hanging it.
			Assert.True(Engine.RunFrames(20000, done));
			return BattleMainScene.Instance;
		}

		static bool Open<T>() where T : Component
		{
			// A screen counts as open while a live component of type T can be found.
			return null != UnityEngine.Object.FindObjectOfType<T>();
		}

		static void Tap(Player player, params string[] targets)
		{
			foreach (var target in targets)
			{
				player.Tap(target);
				// Settling after each tap lets the screen or dialog it opens appear before the
				// next target is tapped.
				player.Settle();
			}
		}

		// A form post to the server stand-in, as another device sends it.
		static JsonElement Post(Player player, string url, string form)
		{
			using (var http = new HttpClient())
			{
				// The test blocks on the answer, and the JSON root is returned so callers can read
				// its properties.
				var answer = http.PostAsync(player.Server.Url + url, new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
				return JsonDocument.Parse(answer.Content.ReadAsStringAsync().Result).RootElement;
			}
		}

		static bool TmpBattle(Player player)
		{
			// Reports whether the server still keeps a temporary battle for this session; a
			// finished or retired battle must have cleared it.
			return Post(player, "/quest/check_tmp_battle.php", "session=" + GenAPI.Session.session).GetProperty("exist").GetBoolean();
		}

		[Fact]
		public void AWonBattleShowsItsRewardsAndTheQuestMapGetsThePlayersNewLevelAndGold()
		{
			using (var player = new Player())
			{
				TitleTests.Start(player);
				Sortie(player, 1011);
				SendOut(player);
				Until(() => Open<ExpResultScreen>());
				player.Settle();
				// Rank.1 and then Rank.2 appear in order, matching the level of 2 that is asserted
				// after the rewards.
				Assert.Contains("Rank.1\nRank.2\n", player.Screen());

				Tap(player, "ExpResultScreen.OnClickOkButton");
				// The gold shown, 1300, is the same amount PlayerData holds at the end.
				Assert.Contains("+0\n1300\n", player.Screen());
				// Card 2001 of the party has a special force for the dropped item 1: its count is marked.
				Assert.Equal(Color.yellow, GameObject.Find("Icon_1").GetComponentInChildren<UILabel>().color);
				Tap(player, "RewardResultScreen.OnClickOkButton", "InviteFriendDialog.OnClickSkipButton");
				Assert.Contains(Engine.RootObjects, o => o.name == "QuestScene");
				Assert.Equal(2, PlayerData.Status.Level);
				Assert.Equal(1300, PlayerData.Status.Gold);
				// Card 3001 gained in this battle is flagged as new.
				Assert.Contains(PlayerData.Card.Values, c => c.CardId == "3001" && c.NewFlag);
				Assert.False(TmpBattle(player));
			}
		}

		[Theory]
		[InlineData(0, true)]
		[InlineData(10, false)]
		public void ALostBattleContinuesForAStoneAndTooFewStonesOpenTheShortageDialog(int spent, bool continues)
		{
			using (var player = new Player())
			{
				TitleTests.Start(player);
				Post(player, "/exchange/exchange_stone.php", "session=" + GenAPI.Session.session + "&action_type=2&use_count=" + spent);
				var main = Sortie(player, 1012);
				// Quest 1012 runs with nobody sent out, and the test waits for its continue
				// screen.
				Until(() => Open<ContinueScreen>());

				player.Tap("BattleMainScene.OnClickContinueButton");
				Engine.RunFrames(10);
				// A continue counts only when the state is CONTINUE and the continue screen has
				// closed.
				Assert.Equal(continues, BattleMainScene.GameState.CONTINUE == main.GameStatus && !Open<ContinueScreen>());
				Assert.Equal(!continues, Open<BattleShortageDialog>());
				// A continue costs one stone, so 10 becomes 9; without one the count stays at 10.
				Assert.Equal(continues ? 9 : 10, PlayerData.Status.Stones);
			}
		}

		[Fact]
		public void ThePauseMenuRetiresTheBattleWithThePointsItLoses()
		{
			using (var player = new Player())
			{
				TitleTests.Start(player);
				Sortie(player, 1012);
				Tap(player, "BattleMainScene.OnClickMenuButton", "MenuScreen.OnClickRetirementButton");
				// The retire confirmation must be on screen before OK is tapped.
				Assert.Contains("リタイアしますか？", player.Screen());

				Tap(player, "OK");
				// The retire result shows the rank points lost, 10pt, inside red colour markup.
				Assert.Contains("階級ポイント\u3000[FF0000]10pt[-]", player.Screen());
				Assert.False(TmpBattle(player));
				Tap(player, "next");
				Assert.Contains(Engine.RootObjects, o => o.name == "QuestScene");
			}
		}

		[Fact]
		public void TheSupporterIsInvitedAsAFriendAfterTheBattle()
		{
			using (var player = new Player())
			{
				TitleTests.Start(player);
				string nonce = Post(player, "/player/get_nonce.php", "").GetProperty("nonce_data").GetString();
				// A second user, created with a fresh nonce, becomes the supporter by its player
				// id.
				string other = Post(player, "/player/create_user.php", "platform_id=other&platform_type=1&nonce_data=" + nonce).GetProperty("player_id").GetString();
				Sortie(player, 1011, int.Parse(other));
				SendOut(player);
				Until(() => Open<ExpResultScreen>());
				player.Settle();
				Tap(player, "ExpResultScreen.OnClickOkButton", "RewardResultScreen.OnClickOkButton");
				// The invite dialog names the supporter, Player2.
				Assert.Contains("Player2\n", player.Screen());

				Tap(player, "InviteFriendDialog.OnClickInviteButton", "OK");
				var applying = Post(player, "/friend/get_friend_list.php", "session=" + GenAPI.Session.session).GetProperty("applying_list");
				// After the invite, the server lists the supporter's id among the friend requests
				// being applied.
				Assert.True(applying.TryGetProperty(other, out _));
				Assert.Contains(Engine.RootObjects, o => o.name == "QuestScene");
			}
		}

		[Fact]
		public void ABattleLeftMidwayResumesAtTheNextStart()
		{
			// Carries the saved stage position from the first run into the second.
			float position = 0;
			TitleTests.SecondRun(first =>
			{
				var main = Sortie(first, 1011);
				SendOut(first);
				// The run is left once the second enemy (index 1) is on the field.
				Until(() => 1 == main.CurrentEnemyIndex && null != main.FieldEnemy);
				position = main.SaveInfos.StageSavedPosition;
			}, second =>
			{
				TitleTests.Start(second);
				// The second run enters the battle on its own, with no sortie, and waits in WAIT.
				var main = Until(() => null != BattleMainScene.Instance && BattleMainScene.GameState.WAIT == BattleMainScene.Instance.GameStatus);
				Assert.Equal(1, main.CurrentEnemyIndex);
				Assert.Equal(position, main.CurrentPosition);
				// The party members come back in their sent-out order.
				Assert.Equal(new[] { "2001", "1011" }, main.FieldPlayers.Select(p => p.CardId));
			});
		}

		// Damage to the enemy: the attack, times the leader skill's attack up (card 1011's, 1.5 for anyone) and the attribute
		// bonus (1.5 against the attribute the attacker is strong to, 0.5 against the one it is weak to), less the defence.
		[Theory]
		[InlineData(BattleMainScene.CharaAttribute.TREE, false, 150)]
		[InlineData(BattleMainScene.CharaAttribute.WATER, false, 50)]
		[InlineData(BattleMainScene.CharaAttribute.LITE, false, 100)]
		[InlineData(BattleMainScene.CharaAttribute.LITE, true, 150)]
		public void DamageFollowsTheAttributesAndTheLeaderSkill(BattleMainScene.CharaAttribute enemyAttribute, bool leader, int damage)
		{
			using (var player = new Player())
			{
				TitleTests.Start(player);
				var main = Sortie(player, 1011);
				var fire = main.PlayerStatusList[0];
				var enemy = main.FieldEnemy;
				fire.Attack = 100;
				// Only the first leader-skill flag is set; per the comment above, card 1011's
				// skill gives 1.5 to any member.
				fire.IsAffectedLeaderSkill[0] = leader;
				enemy.Attribute = (int)enemyAttribute;
				// With zero defence, the damage is 100 times the multipliers: TREE gives 150,
				// WATER 50, LITE 100, and LITE with the leader skill 150.
				enemy.Defence = 0;

				// A margin of two allows for rounding in the damage sum.
				Assert.InRange(enemy.Attacked(fire, enemy), damage - 2, damage + 2);
			}
		}

		// A hit that fills a member's break gauge stuns it for STUN_TIME; below the limit it fights on.
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void AFullBreakGaugeStunsAMember(bool nearLimit)
		{
			using (var player = new Player())
			{
				TitleTests.Start(player);
				var main = Sortie(player, 1011);
				SendOut(player);
				var member = main.PlayerStatusList[0];
				// The member must have reached WAIT on the field before it is hit.
				Until(() => (int)PlayerObject.BattleStatus.WAIT == member.Status);
				// MaxVitality - 1 leaves one point, so a hit that adds at least one fills the
				// gauge; 0 leaves it far below.
				member.Vitality = nearLimit ? member.MaxVitality - 1 : 0;
				((EnemyObject)main.FieldEnemy.Controller).Attack(main.FieldEnemy.EnemyAttackList[0]);
				// Two frames let the hit and the status change take effect.
				Engine.RunFrames(2);

				Assert.Equal(nearLimit, (int)PlayerObject.BattleStatus.STUN == member.Status);
			}
		}

		// The enemy's move gauge fills while it walks; full, the enemy jumps its move distance and the gauge empties.
		[Fact]
		public void AFullMoveGaugeMakesTheEnemyJumpItsMoveDistance()
		{
			using (var player = new Player())
			{
				TitleTests.Start(player);
				var main = Sortie(player, 1011);
				var enemy = main.FieldEnemy;
				// The position is recorded as soon as a jump begins and compared once the jump
				// ends.
				Until(() => main.IsJumpingEnemy);
				int from = (int)main.CurrentPosition;

				Until(() => !main.IsJumpingEnemy);
				Assert.Equal(from + enemy.MoveDistance, main.CurrentPosition);
				Assert.Equal(0, enemy.MovePoint);
			}
		}

		// The battle kept in Prefs comes back as saved; data that can't be read is dropped for a new battle.
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void TheSavedBattleComesBackUnlessItIsUnreadable(bool broken)
		{
			using (var player = new Player())
			{
				// These values are saved to Prefs first, so the load below has known data to
				// return.
				BattleMainScene.SaveData(new SaveInfos { CurrentEnemyIndex = 2, StageCurrentPostion = 42.5f, DropGold = 300 });
				if (broken)
				{
					// Three bytes overwrite the saved battle, and they can't be read back as one.
					DataStorage.Prefs.Write("battle_main_tmp_data", new byte[] { 1, 2, 3 });
				}
				var saved = BattleMainScene.LoadData();

				Assert.Equal(broken ? 0 : 2, saved.CurrentEnemyIndex);
				Assert.Equal(broken ? 0 : 42.5f, saved.StageCurrentPostion);
				Assert.Equal(broken ? 0 : 300, saved.DropGold);
				// Broken data gives a battle with all values zero, and the stored entry is
				// removed.
				Assert.Equal(broken, null == DataStorage.Prefs.Load("battle_main_tmp_data"));
			}
		}
	}
}
