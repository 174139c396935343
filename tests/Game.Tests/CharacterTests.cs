/*
 * Each test builds a Player, starts the game through TitleTests.Start and taps the footer's
 * character button, then drives the card list, card detail, collection and party editor by tapping
 * named objects and reading the screen text. The local Tap settles after every name, so each
 * assertion sees the screen after all its taps have finished. Order checks go through InOrder, and
 * the lock state on the server goes through Protected, which fetches the card info again before
 * reading PlayerData.
 */
using System.Linq;
using Host;
using UniRx;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class CharacterTests
	{
		// Home, then the footer's character button.
		static Player AtCharacterMenu()
		{
			// The caller owns the returned Player and disposes it in its using block.
			var player = new Player();
			TitleTests.Start(player);
			Tap(player, "CharacterButton");
			return player;
		}

		static void Tap(Player player, params string[] names)
		{
			foreach (var name in names)
			{
				player.Tap(name);
				player.Settle();
			}
		}

		// The texts are all on the screen, in this order.
		static bool InOrder(Player player, params string[] texts)
		{
			// Each text's position in the screen dump, with -1 for an absent one; texts found at
			// 40 and 12 give [40, 12], which fails because sorting it gives [12, 40].
			var at = texts.Select(t => player.Screen().IndexOf(t)).ToArray();
			return at.All(i => i >= 0) && at.SequenceEqual(at.OrderBy(i => i));
		}

		// The card's flag on the server, as the player data fetched again has it.
		static bool Protected(Player player, int id)
		{
			// Subscribe starts the card fetch and Settle runs frames until it lands, so the flag
			// read next comes from the server rather than from the local toggle.
			PlayerDataManager.GetInfo(PlayerDataManager.InfoKey.Card).Subscribe();
			player.Settle();
			return PlayerData.Card[id].Protected;
		}

		[Fact]
		public void TheCardListSortsByTheChosenTypeAndKeepsItInTheOptions()
		{
			using (var player = AtCharacterMenu())
			{
				Assert.True(InOrder(player, "[Card_1]", "[Card_2]", "5/100"));

				Tap(player, "SortButton", "SortAttack");
				Assert.True(InOrder(player, "[Card_2]", "[Card_1]"));
				Assert.Equal(CardListView.SortType.Attack, PlayerOption.Load().CardListSortType);

				// Going home and back builds the list again, so this order must come from the sort
				// type saved in the options.
				Tap(player, "MypageButton", "CharacterButton");
				Assert.True(InOrder(player, "[Card_2]", "[Card_1]"));

				Tap(player, "SortButton", "SortRarity");
				Assert.True(InOrder(player, "[Card_1]", "[Card_2]"));
				Assert.Equal(CardListView.SortType.Rarity, PlayerOption.Load().CardListSortType);
			}
		}

		[Fact]
		public void ACardsDetailLocksAndUnlocksItOnTheServer()
		{
			using (var player = AtCharacterMenu())
			{
				Tap(player, "Card_1");
				Assert.Contains("十字名剣オークレール\n吸血鬼\n5\n1/40\n", player.Screen());

				Tap(player, "UnlockButton");
				Assert.Contains("[LockButton]", player.Screen());
				Assert.True(Protected(player, 1));

				Tap(player, "LockButton");
				Assert.Contains("[UnlockButton]", player.Screen());
				Assert.False(Protected(player, 1));

				// The description tab puts the card's SD figure on its stand.
				Tap(player, "DescriptionButton");
				// Exactly one Animator under the stand means one figure was placed on it.
				Assert.Single(Object.FindObjectOfType<CharacterDetailScene>().SDCharStand.GetComponentsInChildren<Animator>());
				Assert.DoesNotContain("エラーが発生しました", player.Screen());

				Tap(player, "CloseButton");
				Assert.DoesNotContain("十字名剣オークレール", player.Screen());
			}
		}

		// The server's special force of card 1011, current now, marks its detail.
		[Fact]
		public void ACardWithASpecialForceNowShowsItsMarkInItsDetail()
		{
			using (var player = AtCharacterMenu())
			{
				Tap(player, "Card_1");
				Assert.True(Object.FindObjectOfType<CharacterDetailScene>().SpecialForce.gameObject.activeSelf);
			}
		}

		[Fact]
		public void ALockTheServerDoesNotAnswerLeavesTheCardAsItWas()
		{
			using (var player = AtCharacterMenu())
			{
				Tap(player, "Card_1");
				// With the server down the unlock request fails with 503; the button and the local
				// flag must stay as they were.
				player.Server.Down = true;
				Tap(player, "UnlockButton");

				Assert.Contains("code=503", player.Screen());
				Assert.Contains("[UnlockButton]", player.Screen());
				Assert.False(PlayerData.Card[1].Protected);
			}
		}

		[Fact]
		public void TheCollectionSortsAndOpensTheDetailOfAnOwnedEntry()
		{
			using (var player = AtCharacterMenu())
			{
				Tap(player, "CollectionButton");
				Assert.True(InOrder(player, "0001", "0002", "0003", "0004"));

				Tap(player, "SortButton", "SortRarity");
				Assert.True(InOrder(player, "0001", "0003", "0002", "0004"));

				Tap(player, "Collection_2");
				// Only an owned entry opens a detail, so this tap must add no detail scene while
				// Collection_3's does.
				Assert.DoesNotContain("CollectionDetailScene", player.Scenes());
				Tap(player, "Collection_3");
				Assert.Contains("氷嵐の大精霊シルフ", player.Screen());
			}
		}

		[Theory]
		[InlineData("SortAttack", new[] { "0003", "0001", "0002", "0004" })]	// owned first, the strongest first
		[InlineData("SortTribe", new[] { "0001", "0003", "0002", "0004" })]		// a tie goes by number
		[InlineData("SortID", new[] { "0001", "0002", "0003", "0004" })]		// the number alone, owned or not
		public void TheCollectionsOrdersPutOwnedEntriesFirstAndTiesByNumber(string sort, string[] order)
		{
			using (var player = AtCharacterMenu())
			{
				// SortAttack is applied first so every case starts from the same order; the chosen
				// sort then reorders it.
				Tap(player, "CollectionButton", "SortButton", "SortAttack", "SortButton", sort);
				Assert.True(InOrder(player, order));
			}
		}

		[Fact]
		public void PartyEditingPagesBetweenTheParties()
		{
			using (var player = AtCharacterMenu())
			{
				Tap(player, "PartyEditButton");
				Assert.Contains("Party 1", player.Screen());

				Tap(player, "PartySelector.MoveRight");
				Assert.Contains("Party 2", player.Screen());

				// The second left move starts from Party 1, and the screen must still show Party 1
				// after it.
				Tap(player, "PartySelector.MoveLeft", "PartySelector.MoveLeft");
				Assert.Contains("Party 1", player.Screen());
			}
		}
	}
}
