/// <summary>
/// ランキング画面
/// </summary>
public static class RankingScene
{
	/// <summary>
	/// カードのレベル表示、最大レベルで黄色、限界レベルでLv.MAX
	/// </summary>
	public static string GetCardLevelLabel(int level, int maxLevel, uint limitLevel)
	{
		var levelText = string.Format("Lv.{0}", level);
		// With maxLevel 50 and limitLevel 80, level 30 gives a plain Lv.30, level 60 a yellow
		// Lv.60, and 80 or more a red Lv.MAX.
		if (level < maxLevel)
		{
			return levelText;
		}
		if (level < limitLevel)
		{
			return string.Format("[ffff00]{0}[-]", levelText);
		}
		return "[ff0000]Lv.MAX[-]";
	}
}
