/// <summary>
/// 共通UIのアセットのパス
/// </summary>
public static class AssetDataPath
{
	/// <summary>
	/// Each constant's value is its own name without the leading underscore, with the first
	/// underscore turned into a slash, so a new path should keep that pattern.
	/// </summary>
	public const string _UICommonPath_head_title_panel_quest = "UICommonPath/head_title_panel_quest";
	public const string _UICommonPath_sozai_button_button_Panel_tob = "UICommonPath/sozai_button_button_Panel_tob";
	/// <summary>
	/// The three override-controller paths share one naming shape and differ only in their number
	/// segments.
	/// </summary>
	public const string _UICommonPath_button_button_03_0_99_override_controller = "UICommonPath/button_button_03_0_99_override_controller";
	public const string _UICommonPath_button_button_23_0_29_override_controller = "UICommonPath/button_button_23_0_29_override_controller";
	public const string _UICommonPath_button_button_13_0_29_override_controller = "UICommonPath/button_button_13_0_29_override_controller";
}
