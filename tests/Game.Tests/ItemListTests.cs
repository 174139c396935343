/*
 * From home, the item list must show the held counts of the items on sale now and leave out the
 * spring ticket, and its back button must return to RecordMenuScene.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ItemListTests
	{
		[Fact]
		public void TheItemListShowsTheItemsOnSaleNowWithTheCountsHeld()
		{
			using (var player = new Player())
			{
				TitleTests.Start(player);
				player.Tap("ItemListButton");
				player.Settle();
				// mint is held, elixir not, the spring ticket's window has ended
				Assert.Contains("mint\n×3\nelixir\n×0\n", player.Screen());
				Assert.DoesNotContain("spring ticket", player.Screen());

				player.Tap("BackButton");
				player.Settle();
				Assert.Contains(Engine.RootObjects, o => o.name == "RecordMenuScene");
			}
		}
	}
}
