/*
 * Checks that the notice web view opens from the title screen and that tapping its links leads to
 * the right scene or page.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class WebViewTests
	{
		/// <summary>
		/// Settling after each tap lets the screen finish changing before the next assertion reads
		/// it.
		/// </summary>
		static void Tap(Player player, string name)
		{
			player.Tap(name);
			player.Settle();
		}

		[Fact]
		public void ANoticeOpensInTheWebViewAndItsPresentBoxLinkLeadsToThePresentBox()
		{
			using (var player = new Player())
			{
				TitleTests.Start(player);
				Tap(player, "NoticeButton");
				Assert.Contains("お知らせ", player.Screen());

				Tap(player, "present_box");
				Assert.Contains(Engine.RootObjects, o => o.name == "PresentBoxScene");
				Assert.Contains("[Present_1]", player.Screen());
			}
		}

		[Fact]
		public void TheGameGuideOpensTheSettingsPageAndALinkWithAPathOpensThatPage()
		{
			using (var player = new Player())
			{
				TitleTests.Start(player);
				Tap(player, "NoticeButton");
				Tap(player, "game_guide");
				// The query string is cut off so that only the page path is compared.
				Assert.EndsWith("/help/gameguide.html", Object.FindObjectOfType<WebViewObject>().Url.Split('?')[0]);

				Tap(player, "information?/information/notice.html");
				Assert.EndsWith("/information/notice.html", Object.FindObjectOfType<WebViewObject>().Url.Split('?')[0]);
			}
		}
	}
}
