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

		[Fact]
		public void TheGashaTopShowsEachGashasPriceItsPrizeListAndResetsABox()
		{
			using (var player = new Player())
			{
				OpenGashaTop(player);
				Assert.Contains("Draw 1 6 stones\n[PrizeList1]\nBox draw 1 3 stones\n[PrizeList2]\n4\n[ResetBox2]\n", player.Screen());

				player.Tap("PrizeList2");
				player.Settle();
				Assert.Contains("十字名剣オークレール\nLeader 1\nSkill 1\n灼炎の魔神フレスベルク\nLeader 1\nSkill 1\n", player.Screen());
				Assert.DoesNotContain("[PrizeList1]", player.Screen());
				Assert.Equal(new[] { true, false, true, false }, Object.FindObjectsOfType<GashaPrizeListNode>().Select(x => x.GetFlag.activeSelf));
				player.Tap("BackButton");
				player.Settle();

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
	}
}
