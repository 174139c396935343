/*
 * Walks the shop from home through the stone list, purchases, slot expansions and the settlement
 * notice. It checks the screen, the dialogs found in the scene and the stones the server reports.
 * Step taps and then settles, so each assertion sees the frame after the tap. ServerStones reloads
 * the player info from the server, so its count reflects what was saved there rather than local
 * edits.
 */
using System.Linq;
using Data.Gen;
using Host;
using UniRx;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ShopTests
	{
		// From home, the footer's shop button.
		static void OpenShop(Player player)
		{
			TitleTests.Start(player);
			player.Tap("ShopButton");
			player.Settle();
		}

		static void Step(Player player, string tap)
		{
			player.Tap(tap);
			player.Settle();
		}

		// The stones the server holds for the player, as home's data reload gets them.
		static int ServerStones(Player player)
		{
			// Subscribe starts the request, and the settle lets it write PlayerData.Status before
			// the read.
			PlayerDataManager.GetInfo(PlayerDataManager.InfoKey.Player).Subscribe();
			player.Settle();
			return PlayerData.Status.Stones;
		}

		// A tap on the banner of one product.
		static void Buy(Player player, string productId)
		{
			// First throws when no banner carries the id, so a missing product fails the test
			// here.
			Object.FindObjectsOfType<StonePurchaseBanner>().First(x => x.webAPICharge.Value.product_id == productId).SendMessage("OnClick");
			player.Settle();
		}

		[Fact]
		public void TheStoneListShowsThePacksAndABuyEndsUnpaidWithTheStoresMessageAndNoStones()
		{
			using (var player = new Player())
			{
				OpenShop(player);
				Step(player, "ShopScene.OnClickStonePurchase");
				Assert.Contains("鬼呪石1個\n120\n鬼呪石5個\n", player.Screen());

				Buy(player, "stone_005");
				Assert.Contains("Billing unavailable\n[OK]", player.Screen());
				Step(player, "OK");
				Step(player, "BackButton");
				Assert.DoesNotContain("鬼呪石5個", player.Screen());
				// The expansion tests read 9 after spending one stone, so 10 is the starting count
				// and the failed buy added nothing.
				Assert.Equal(10, ServerStones(player));
			}
		}

		[Fact]
		public void WhilePurchasesArePausedTheListShowsTheNoticeAndNoPacks()
		{
			using (var player = new Player())
			{
				OpenShop(player);
				// The parameter is changed after the shop opens but before the list is asked for,
				// which is what makes the list show the notice instead of banners.
				MasterData.Get<MstSettingParams>("PAY_BTN").sp_value = "1";
				Step(player, "ShopScene.OnClickStonePurchase");
				Assert.Contains("Purchases are paused.", player.Screen());
				Assert.Empty(Object.FindObjectsOfType<StonePurchaseBanner>());
			}
		}

		[Fact]
		public void AListTheServerCannotGiveEndsInTheErrorDialog()
		{
			using (var player = new Player())
			{
				OpenShop(player);
				player.Server.Down = true;
				Step(player, "ShopScene.OnClickStonePurchase");
				Assert.Contains("エラーが発生しました\ncode=503\n[タイトルに戻る]", player.Screen());
				Assert.Empty(Object.FindObjectsOfType<StonePurchaseBanner>());
			}
		}

		// Paid at the store but not consumed (the stand-in answers the buy unpaid): the next start resumes it,
		// and the server credits the receipt only if it is for the product bought.
		[Theory]
		[InlineData("stone_005", 15, "Player1")]
		[InlineData("stone_060", 10, "エラーが発生しました")]
		public void TheNextStartResumesAPaidPurchaseAndTheServerCreditsItsReceipt(string receiptProduct, int stones, string shown)
		{
			// The payment event is checked against this name and price. The Partytrack call log is
			// static, so it is cleared of other tests' calls.
			GoogleIAB.RegisterProduct("stone_005", "鬼呪石5個", "¥600");
			Partytrack.Partytrack.Calls.Clear();
			TitleTests.SecondRun(first =>
			{
				first.Tap("ShopButton");
				first.Settle();
				Step(first, "ShopScene.OnClickStonePurchase");
				// With stone_005 the server credits the receipt (10 to 15 stones) and the second
				// start reaches home as Player1. With stone_060 it refuses, the error dialog shows
				// and the stones stay at 10.
				GoogleIAB.SetPurchase("stone_005", "{\"orderId\":\"GPA.1\",\"productId\":\"" + receiptProduct + "\"}", "signature");
				Buy(first, "stone_005");
			}, second =>
			{
				TitleTests.Start(second);
				Assert.Contains(shown, second.Screen());
				Assert.Equal(stones, ServerStones(second));
				Assert.Equal(stones > 10, Partytrack.Partytrack.Calls.Contains("sendPayment(鬼呪石5個, 1, JPY, 600)"));
				Assert.Equal(stones > 10, NotificationManager.Tags.ContainsKey("payed"));
			});
			// The tags are static and outlive both players.
			NotificationManager.Tags.Clear();
		}

		[Theory]
		[InlineData("CharacterBox", 105, 20)]
		[InlineData("FriendMaximum", 100, 25)]
		public void AnExpansionSpendsAStoneForFiveSlots(string menu, int cards, int friends)
		{
			using (var player = new Player())
			{
				OpenShop(player);
				Step(player, "ShopScene.OnClick" + menu + "Expansion");
				Step(player, menu + "ConsumptionDialog.OnClickExtension");
				Step(player, "CharacterBoxExtensionDialog.OnClick");

				// One stone is spent (10 to 9) and only the chosen capacity grows by five: cards
				// from 100 to 105, or friends from 20 to 25.
				Assert.Equal(new[] { 9, cards, friends }, new[] { PlayerData.Status.Stones, PlayerData.Status.CardCapacity, PlayerData.Status.FriendCapacity });
				Assert.Equal(9, ServerStones(player));
				Assert.Equal(new[] { cards, friends }, new[] { PlayerData.Status.CardCapacity, PlayerData.Status.FriendCapacity });
			}
		}

		[Theory]
		[InlineData("CharacterBox", 10, 300, 20, typeof(CharacterBoxAlreadyDialog))]
		[InlineData("FriendMaximum", 10, 100, 50, typeof(CharacterBoxAlreadyDialog))]
		[InlineData("FriendMaximum", 0, 100, 20, typeof(CharacterBoxShortageDialog))]
		public void AtTheLimitOrWithNoStonesTheExpansionOpensItsNotice(string menu, int stones, int cards, int friends, System.Type dialog)
		{
			using (var player = new Player())
			{
				OpenShop(player);
				// Set after the shop opens, so the menu's check sees them. 300 cards and 50
				// friends are at the limit, and 0 stones is a shortage. Each case opens its notice
				// and never the consumption dialog.
				PlayerData.Status.Stones = stones;
				PlayerData.Status.CardCapacity = cards;
				PlayerData.Status.FriendCapacity = friends;
				Step(player, "ShopScene.OnClick" + menu + "Expansion");
				Assert.NotNull(Object.FindObjectOfType(dialog));
				Assert.Null(Object.FindObjectOfType(menu == "CharacterBox" ? typeof(CharacterBoxConsumptionDialog) : typeof(FriendMaximumConsumptionDialog)));
			}
		}

		[Fact]
		public void AShortageLeadsToTheStoneListOverTheHiddenShop()
		{
			using (var player = new Player())
			{
				OpenShop(player);
				PlayerData.Status.Stones = 0;
				Step(player, "ShopScene.OnClickCharacterBoxExpansion");
				Step(player, "CharacterBoxShortageDialog.OnClickStonePurchase");
				Assert.Contains("鬼呪石1個\n120\n", player.Screen());
				// The stone list replaces the shop instead of stacking on it, so BackButton must
				// bring ShopScene back.
				Assert.Null(Object.FindObjectOfType<ShopScene>());

				Step(player, "BackButton");
				Assert.NotNull(Object.FindObjectOfType<ShopScene>());
			}
		}

		[Fact]
		public void TheSettlementNoticeOpensClosesAndOpensAgain()
		{
			using (var player = new Player())
			{
				OpenShop(player);
				Step(player, "ShopScene.OnClickFundSettlementMethod");
				Assert.NotNull(Object.FindObjectOfType<FundSettlementMethodScene>());
				Step(player, "FundSettlementMethodScene.OnClose");
				Assert.Null(Object.FindObjectOfType<FundSettlementMethodScene>());
				Step(player, "ShopScene.OnClickFundSettlementMethod");
				Assert.NotNull(Object.FindObjectOfType<FundSettlementMethodScene>());
			}
		}
	}
}
