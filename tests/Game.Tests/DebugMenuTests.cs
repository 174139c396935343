/*
 * From home, the debug menu refuses to give when no card is chosen, then gives card 1021 and 100
 * stones; back home the status shows 110 stones and PlayerData holds the card.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class DebugMenuTests
	{
		[Fact]
		public void TheDebugMenuGivesTheChosenCardAndStonesAndHomeShowsThem()
		{
			using (var player = new Player())
			{
				TitleTests.Start(player);
				player.Tap("DebugMenuButton");
				player.Settle();
				player.Tap("GiveButton");
				player.Settle();
				Assert.Contains("カードが選択されていません.", player.Screen());

				player.Tap("ListNode_1021");
				player.Tap("GiveButton");
				player.Settle();
				Assert.Contains("1021 :  灼炎の魔神フレスベルクの付与に成功しました.", player.Screen());
				player.Type("InputField", "100");
				player.Tap("GivePointButton");
				player.Settle();
				Assert.Contains("100鬼呪石の付与に成功しました.", player.Screen());

				player.Tap("BackButton");
				player.Settle();
				// 10 starting stones plus the 100 given make 110.
				Assert.Contains("Player1\nLv.1\n110\n", player.Screen());
				Assert.Contains(PlayerData.Card.Values, c => c.CardId == "1021");
			}
		}
	}
}
