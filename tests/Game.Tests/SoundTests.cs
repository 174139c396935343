/*
 * Checks the BGM and voice SoundManager plays, through the child AudioSource named after each clip
 * id.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SoundTests
	{
		// The sound manager's source playing the clip of that id (its child is named by the clip).
		static AudioSource Source(string id)
		{
			var child = GameObject.Find("SoundManager").transform.Find(id);
			return child == null ? null : child.GetComponent<AudioSource>();
		}

		static void Tap(Player player, params string[] targets)
		{
			foreach (var target in targets)
			{
				player.Tap(target);
				player.Settle();
			}
		}

		[Fact]
		public void TheQuestMapsBGMPlaysAtTheOptionsVolumeAndTheBattlesReplacesIt()
		{
			using (var player = new Player())
			{
				// Set in the options before boot, so the map's BGM must start at 0.25.
				PlayerOption.Load().BgmVolume = 0.25f;
				TitleTests.Start(player);
				Tap(player, "QuestButton");
				var map = Source("bgm_0002");
				Assert.True(map.isPlaying);
				Assert.Equal(0.25f, map.volume);

				BattleTests.Sortie(player, 1011);
				// Unity's == is true for a destroyed object, so this asserts the map's source was
				// destroyed when the battle BGM replaced it.
				Assert.True(map == null);
				Assert.True(Source("bgm_0005").isPlaying);
			}
		}

		[Fact]
		public void TheProloguesFirstLinePlaysItsVoice()
		{
			using (var player = new Player())
			{
				player.Boot();
				player.Settle();
				Tap(player, "StartButton");
				Assert.Contains("シノア\nプロローグの一行目\n", player.Screen());
				Assert.True(Source("prologue_001").isPlaying);
			}
		}
	}
}
