/*
 * Parses small scenario strings with TalkScenarioScript and checks each element's tag, text and
 * preload path.
 */
using System.Linq;
using TalkScenario;
using Xunit;

namespace Game.Tests
{
	public class TalkScenarioTests
	{
		[Theory]
		[InlineData("<background src='a'/>", "Story/Background/a")]
		[InlineData("<chara src='b'/>", "Story/Character/b")]
		[InlineData("<p voice='v'>x</p>", "Voice/v")]
		[InlineData("<p>x</p>", null)]
		[InlineData("<chara/>", null)]
		[InlineData("<wait src='c'/>", null)]
		public void ANodeNamesTheAssetItsTagPreloads(string node, string path)
		{
			// Only a src or voice attribute yields a path. Plain text, a chara without src, and a
			// wait tag give null.
			var script = new TalkScenarioScript("<scenario><body>" + node + "</body></scenario>");
			Assert.Equal(path, script.Elements.Single().GetResourcePath());
		}

		[Fact]
		public void HeadNodesComeFirstAndATextTakesThePlayerName()
		{
			PlayerData.Status.Name = "Yu";
			// The head comes last in the markup, yet its background is the first element.
			var script = new TalkScenarioScript("<scenario><body><p>{0}, wake up</p></body><head><background src='a'/></head></scenario>");
			Assert.Equal(new[] { "background", "p" }, script.Elements.Select(x => x.TagName));
			Assert.Equal("Yu, wake up", script.Elements.Last().Text);
		}
	}
}
