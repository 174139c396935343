/*
 * Opens the gasha top from home and checks its prices, the prize list and a box reset, a paid draw
 * through the movie to the card list, and two draws the server refuses. Draws made outside the
 * screen go through ExecGasha and run for up to 100 frames until isDone. A refused draw must leave
 * the stone count unchanged and end on the scene its dialog button leads to.
 */
using System.Linq;
using Host;
using UnityEngine;
using WebAPI.Gen;
using Xunit;

namespace Game.Tests
{
	public class GashaTests
	{
		// From home to the gasha top, by the footer.
		static void OpenGashaTop(Player player)
		{
			TitleTests.Start(player);
			player.Tap("GashaButton");
			player.Settle();
		}

		/// <summary>
		/// A scene counts as loaded when a root object carries its name.
		/// </summary>
		static bool Loaded(string scene)
		{
			return Engine.RootObjects.Any(o => o.name == scene);
		}

		[Fact]
		public void TheGashaTopShowsEachGashasPriceItsPrizeListAndResetsABox()
		{
			using (var player = new Player())
			{
				OpenGashaTop(player);
				Assert.Contains("[Draw1]\nDraw 1 6 stones\n[PrizeList1]\n[Draw2]\nBox draw 1 3 stones\n[PrizeList2]\n4\n[ResetBox2]\n", player.Screen());

				player.Tap("PrizeList2");
				player.Settle();
				Assert.Contains("十字名剣オークレール\nLeader 1\nSkill 1\n灼炎の魔神フレスベルク\nLeader 1\nSkill 1\n", player.Screen());
				Assert.DoesNotContain("[PrizeList1]", player.Screen());
				// One flag per prize node, in the order FindObjectsOfType gives; true where the
				// node's get flag is shown.
				Assert.Equal(new[] { true, false, true, false }, Object.FindObjectsOfType<GashaPrizeListNode>().Select(x => x.GetFlag.activeSelf));
				player.Tap("BackButton");
				player.Settle();

				// One direct draw from box gasha 2 takes a prize out, so the top shows 3 left, and
				// the reset brings it back to 4.
				var draw = new ExecGasha(2);
				draw.Call();
				Engine.RunFrames(100, () => draw.isDone);
				player.Tap("GashaButton");
				player.Settle();
				Assert.Contains("[PrizeList2]\n3\n[ResetBox2]\n", player.Screen());
				player.Tap("ResetBox2");
				player.Settle();
				Assert.Contains("[PrizeList2]\n4\n[ResetBox2]\n", player.Screen());
			}
		}

		[Fact]
		public void ADrawTakesTheStonesPlaysTheMovieAndPutsTheCardInThePlayersBox()
		{
			using (var player = new Player())
			{
				OpenGashaTop(player);
				player.Tap("Draw1");
				player.Settle();
				Assert.True(Loaded("GashaMovieScene"));
				// 10 starting stones minus Draw 1's 6 leave 4, and the card count goes from five
				// to six.
				Assert.Equal(4, PlayerData.Status.Stones);
				Assert.Equal(6, PlayerData.Card.Count);
				Assert.NotNull(MasterData.Get<Data.Gen.MstCardInfo>(PlayerData.Card.Values.Last().CardId));

				// Two FlickArea taps take the movie through to the list of cards got.
				player.Tap("FlickArea");
				player.Settle();
				player.Tap("FlickArea");
				player.Settle();
				Assert.True(Loaded("GashaGetCardListScene"));
				Assert.Contains(MasterData.Get<Data.Gen.MstCardInfo>(PlayerData.Card.Values.Last().CardId).mci_name, player.Screen());
				player.Tap("BackButton");
				player.Settle();
				Assert.True(Loaded("GashaScene"));
			}
		}

		[Theory]
		[InlineData(false, "エラーが発生しました\ncode=90303", "タイトルに戻る", "TitleScene")]
		[InlineData(true, "開催期間が終了しました。", "OK", "GashaScene")]
		public void ADrawTheServerRefusesTakesNothingAndEndsInItsDialog(bool closed, string title, string button, string next)
		{
			using (var player = new Player())
			{
				OpenGashaTop(player);
				if (closed)
				{
					// EndGasha closes gasha 1 on the server while its button is still on the
					// screen.
					player.Server.EndGasha(1);
				}
				else
				{
					// After this direct draw, 10 minus 6 leaves 4 stones against Draw1's price of
					// 6.
					var draw = new ExecGasha(1);
					draw.Call();
					Engine.RunFrames(100, () => draw.isDone);
				}

				int stones = PlayerData.Status.Stones;
				player.Tap("Draw1");
				player.Settle();
				Assert.Contains(title, player.Screen());
				Assert.Equal(stones, PlayerData.Status.Stones);

				player.Tap(button);
				player.Settle();
				Assert.True(Loaded(next));
				Assert.DoesNotContain("[Draw1]", player.Screen());
			}
		}
	}
}
