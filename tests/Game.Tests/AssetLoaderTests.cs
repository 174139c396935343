using System;
using Host;
using UniRx;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class AssetLoaderTests
	{
		const string Prologue = "Tutorial/Text/TutorialPrologueScenarioScript";

		static AssetLoader Load(params string[] keys)
		{
			var loader = new AssetLoader();
			loader.Add(keys);
			return Load(loader);
		}

		static AssetLoader Load(AssetLoader loader)
		{
			loader.Load();
			// RunFrames returns whether the condition turned true, so a loader still busy after
			// 300 frames fails the test.
			Assert.True(Engine.RunFrames(300, () => loader.isDone));
			return loader;
		}

		static Player Booted()
		{
			var player = new Player();
			player.Boot();
			player.Settle();
			return player;
		}

		[Fact]
		public void LoadsABundleFromTheStorageAResourceAndAWebFile()
		{
			using (var player = Booted())
			{
				var web = player.Server.Url + "/AssetBundle/Android/crc.txt";
				var loader = Load(Prologue, "Story/Background/prologue", "UI/sozai/icon", web);

				Assert.Null(loader.error);
				Assert.Contains("<scenario>", ((TextAsset)loader.Get(Prologue)).text);
				Assert.NotNull(loader.Get("Story/Background/prologue"));
				Assert.NotNull(loader.Get("UI/sozai/icon"));
				Assert.IsType<Texture2D>(loader.Get(web));
				Assert.True(new AssetProfile(Prologue).IsCached);
			}
		}

		[Theory]
		[InlineData("Story/Missing/x", "AssetBundle CRC Not Found : Story/Missing")]
		[InlineData("Story/Character/x", "CRC Mismatch")]
		[InlineData("/Missing.png", "404")]
		public void ALoadThatFailsSurfacesItsError(string key, string error)
		{
			using (var player = Booted())
			{
				// a bundle changed on the storage after its CRC table was made
				player.Server.Bundles[new AssetProfile("Story/Character/x").BundleFileName] = new byte[32];
				var loader = Load(key.StartsWith("/") ? player.Server.Url + key : key);

				Assert.StartsWith(error, loader.error.Message);
				// Even a failed load ends at full progress.
				Assert.Equal(1f, loader.progress);
			}
		}

		[Fact]
		public void AFileAddedUnderTwoTypesLoadsForBoth()
		{
			using (var player = Booted())
			{
				var web = player.Server.Url + "/AssetBundle/Android/crc.txt";
				var loader = new AssetLoader();
				loader.Add(web);
				// The same url is added a second time under Texture2D, and both entries must load
				// without error.
				loader.Add<Texture2D>(web);

				Assert.Null(Load(loader).error);
				Assert.NotNull(loader.Get<Texture2D>(web));
			}
		}

		// A CRC table that can't be downloaded fails the bundle's load, again after the retry's new download.
		[Fact]
		public void ABundleWhoseCRCTableCantBeHadFailsItsLoad()
		{
			using (var player = Booted())
			{
				// Clearing the table makes the load fetch it again, this time from the missing
				// path set next.
				AssetProfile.ClearCRCTable();
				WebAPI.WebAPIConf.StorageServerPath = player.Server.Url + "/Missing";

				Assert.StartsWith("404", Load("Story/Background/x").error.Message);
			}
		}

		[Fact]
		public void ABundleCachedInOneRunIsNotDownloadedInTheNext()
		{
			TitleTests.SecondRun(first => Assert.Null(Load("Story/Background/x").error), second =>
			{
				second.Boot();
				second.Settle();
				// With the server's bundles gone, the second run's load can only succeed from the
				// first run's cache.
				second.Server.Bundles.Clear();

				Assert.Null(Load("Story/Background/y").error);
			});
		}

		[Fact]
		public void AtMostFourLoadsRunAtATime()
		{
			using (var player = Booted())
			{
				var loader = new AssetLoader();
				loader.Add("A/1", "A/2", "A/3", "A/4", "A/5", "A/6");
				loader.Load();
				int most = 0;
				// Records the highest request count seen in any frame; six keys must peak at
				// exactly four.
				Engine.RunFrames(100, () =>
				{
					most = Math.Max(most, Engine.PendingRequests);
					return loader.isDone;
				});

				Assert.Null(loader.error);
				Assert.Equal(4, most);
			}
		}
	}
}
