/*
 * Checks home's status line and the order of its buttons, opens the shop, then sets the stones
 * locally to 25 and returns home, where the status is drawn again from PlayerData.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MypageTests
	{
		[Fact]
		public void HomeShowsThePlayersStatusAndItsButtonsLeadToTheFeaturesAndBack()
		{
			using (var player = new Player())
			{
				TitleTests.Start(player);
				Assert.Contains("[MypageButton]", player.Screen());
				Assert.Contains("Player1\nLv.1\n10\n[FriendMenuButton]\n[ShopMenuButton]\n[CharacterMenuButton]\n[PresentBoxButton]\n[ItemListButton]\n[NoticeButton]\n[DebugMenuButton]\n", player.Screen());

				player.Tap("ShopMenuButton");
				player.Settle();
				Assert.Contains(Engine.RootObjects, o => o.name == "ShopScene");

				PlayerData.Status.Stones = 25;
				player.Tap("MypageButton");
				player.Settle();
				Assert.Contains("Player1\nLv.1\n25\n", player.Screen());
			}
		}
	}
}
