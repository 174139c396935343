/// <summary>
/// クエストのUIのアセットのパス
/// </summary>
public static class AssetDataPathQuest
{
	/// <summary>
	/// Each value is the constant's name without the leading underscore, with the first underscore
	/// turned into a slash.
	/// </summary>
	public const string _UIPrefab_QuestTopPanel = "UIPrefab/QuestTopPanel";
	/// <summary>
	/// The three list prefabs differ only in their two-digit suffix.
	/// </summary>
	public const string _UIPrefab_QuestIchiran01 = "UIPrefab/QuestIchiran01";
	public const string _UIPrefab_QuestIchiran02 = "UIPrefab/QuestIchiran02";
	public const string _UIPrefab_QuestIchiran03 = "UIPrefab/QuestIchiran03";
}
