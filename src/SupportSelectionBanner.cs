/*
 * Shows one supporter's name, level, leader card and special skill name, and keeps the id and
 * skill texts for the scene to read. A click goes to OnTapBanner of the parent
 * SupportSelectionScene.
 */
using UnityEngine;

/// <summary>
/// サポート選択画面のサポーター1人分のバナー
/// </summary>
[RequireComponent(typeof(UIButton))]
public class SupportSelectionBanner : MonoBehaviour
{
	[SerializeField]
	UILabel Name;

	[SerializeField]
	UILabel Level;

	[SerializeField]
	UILabel Leader;

	[SerializeField]
	UILabel Special;

	public int playerId { get; private set; }

	/// <summary>
	/// リーダーカードの必殺技の名前と説明
	/// </summary>
	public string specialName { get; private set; }
	public string specialDescription { get; private set; }

	public void SetSupporter(int id, string playerName, int playerLevel, Data.Gen.MstCardInfo leader, Data.Gen.MstSpecialSkill special)
	{
		playerId = id;
		// Without a special skill both texts become empty, so the Special label shows nothing.
		specialName = special != null ? special.mss_name : string.Empty;
		specialDescription = special != null ? special.mss_text : string.Empty;
		Name.text = playerName;
		Level.text = string.Format("Lv.{0}", playerLevel);
		// leader is dereferenced here, so it must not be null.
		Leader.text = leader.mci_name;
		Special.text = specialName;
	}

	void OnClick()
	{
		GetComponentInParent<SupportSelectionScene>().OnTapBanner(this);
	}
}
