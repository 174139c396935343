using System.Linq;
using Data.Gen;
using MsgPack;
using UniRx;
using Xunit;

namespace Game.Tests
{
	public class MasterDataTests
	{
		// A table is read from the cache only when the saved version equals the server's and the cache is there.
		[Theory]
		[InlineData(false, true, true, true)]
		[InlineData(false, false, true, false)]
		[InlineData(true, true, true, false)]
		[InlineData(false, true, false, false)]
		public void ATableComesFromTheCacheOnlyWhenItsVersionIsUnchangedAndItIsCached(bool changed, bool cached, bool versionKept, bool fromCache)
		{
			TitleTests.SecondRun(first =>
			{
				if (cached)
					DataStorage.Temp.Write("MasterCache_MstTips", new ObjectPacker().Pack(new[] { new MstTips { mti_id = 1, mti_text = "cached" } }));
				else
					DataStorage.Temp.Delete("MasterCache_MstTips");
				if (!versionKept)
					DataStorage.Temp.Delete("MasterVersion");
			}, second =>
			{
				if (changed)
					second.Server.UpdateMaster("MstTips");
				TitleTests.Start(second);

				Assert.Equal(fromCache ? new[] { "cached" } : new[] { "Tip 1", "Tip 2" }, MasterData.All<MstTips>().Select(x => x.mti_text).OrderBy(x => x));
				Assert.NotNull(DataStorage.Temp.Load("MasterCache_MstTips"));
			});
		}

		// A failed version request ends the start with its own error, which the error handler shows (here maintenance).
		[Fact]
		public void AFailedVersionRequestEndsTheInitWithItsError()
		{
			using (var player = new Host.Player())
			{
				TitleTests.Start(player);
				player.Server.GameStatus = 1;
				System.Exception error = null;
				MasterDataManager.Init().Subscribe(_ => { }, e => error = e);

				Assert.True(UnityEngine.Engine.RunFrames(100, () => error != null));
				Assert.Equal(1, Assert.IsType<WebAPI.WebAPIException>(error).GameStatus);
			}
		}
	}
}
