/*
 * Receives presents one at a time and all together, checks the history and its delete-all, then
 * fills the card box so that a card present stays in the present box and its dialog opens the box
 * expansion. The local Tap settles after every tap.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PresentBoxTests
	{
		static void Tap(Player player, string name)
		{
			player.Tap(name);
			player.Settle();
		}

		[Fact]
		public void PresentsAreReceivedOneOrAllAndTheHistoryListsThemUntilDeleted()
		{
			using (var player = new Player())
			{
				TitleTests.Start(player);
				Tap(player, "PresentBoxButton");
				Assert.Contains("[Present_1]\nWelcome\n鬼呪石 ×5個\n", player.Screen());

				Tap(player, "Present_1");
				// The 5-stone present on top of 10 starting stones makes 15.
				Assert.Equal(15, PlayerData.Status.Stones);
				Tap(player, "PresentBoxConfirmDialog.OnClickDelete");
				Tap(player, "PresentBoxScene.OnClickReceiveAll");
				Assert.Contains("キャラクター ×1体\nmint ×2個\n", player.Screen());
				Tap(player, "PresentBoxReceivedDialog.OnClose");
				Assert.DoesNotContain("[Present_", player.Screen());

				Tap(player, "PresentBoxScene.OnClickHistoryTab");
				// The history lists the mint from the receive-all but none of the stones received
				// earlier.
				Assert.DoesNotContain("鬼呪石", player.Screen());
				Assert.Contains("mint ×2個", player.Screen());
				Tap(player, "PresentBoxScene.OnClickDeleteAll");
				Tap(player, "PresentBoxScene.OnClickDeleteConfirm");
				Assert.DoesNotContain("mint ×2個", player.Screen());

				Tap(player, "BackButton");
				Assert.Contains(Engine.RootObjects, o => o.name == "MypageScene");
				Assert.Equal(5, PlayerData.Item[1].Count);
				Assert.Contains(PlayerData.Card.Values, c => c.CardId == "1021");
			}
		}

		[Fact]
		public void ACardThatDoesntFitInTheCardBoxStaysInThePresentBoxAndItsDialogOpensTheExpansion()
		{
			using (var player = new Player())
			{
				TitleTests.Start(player);
				// 2 starter cards and 98 more fill the box of 100
				for (int i = 0; i < 98; i++)
				{
					// Each call adds one card on the server and is waited on for up to 100 frames
					// before the next starts.
					var api = new WebAPI.Gen.AddCardData(1011, 1, 1);
					api.Call();
					Engine.RunFrames(100, () => api.isDone);
				}
				Tap(player, "PresentBoxButton");
				Tap(player, "PresentBoxScene.OnClickReceiveAll");
				Assert.Contains("鬼呪石 ×5個\nmint ×2個\nキャラクター ×1体\n", player.Screen());
				Tap(player, "PresentBoxReceivedDialog.OnClose");
				// The card present stayed because the box is full; tapping it opens the
				// over-capacity dialog and leaves Present_3 listed.
				Tap(player, "Present_3");
				Assert.Contains("灼炎の魔神フレスベルク ×1体", player.Screen());
				Assert.NotNull(Object.FindObjectOfType<PresentBoxCharacterOverDialog>());
				Assert.Contains("[Present_3]", player.Screen());

				Tap(player, "PresentBoxCharacterOverDialog.OnClickExpansion");
				Assert.Contains(Engine.RootObjects, o => o.name == "CharacterBoxExpansionScene");
			}
		}
	}
}
