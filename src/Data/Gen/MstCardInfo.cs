/*
 * Master record of a card's profile, art keys, battle type, costs, skill slots and placement
 * values. It is stored and looked up by mci_id as a string, which MstCardInfoExtension and
 * PlayerCardExtension use for paths, skills and sale price.
 */
using Data.Gen.Constants;

namespace Data.Gen
{
	/// <summary>
	/// MstCardInfoのレコード定義
	/// </summary>
	public class MstCardInfo: GenData
	{
		public MstCardInfo()
		{
		}
		
		public override string Id
		{
			// PlayerCardExtension.GetInfo finds this record by passing card.CardId as this key.
			get { return this.mci_id.ToString(); }
		}
		
		/// <summary>
		///  順番に上げていけ！
		/// </summary>
		public uint mci_id { get; set; }
		public string mci_name { get; set; }
		public string mci_alias { get; set; }
		public uint mci_race { get; set; }
		public string mci_community { get; set; }
		/// <summary>
		///  歳
		/// </summary>
		public int mci_age { get; set; }
		public string mci_birthday { get; set; }
		/// <summary>
		///  cm
		/// </summary>
		public int mci_height { get; set; }
		/// <summary>
		///  kg
		/// </summary>
		public int mci_weight { get; set; }
		public uint mci_blood_type { get; set; }
		public string mci_icon { get; set; }
		public string mci_image { get; set; }
		/// <summary>
		/// Only the image key is stored; GetSDCharPath and GetBgPath insert these two into their
		/// resource paths.
		/// </summary>
		public string mci_sd_image { get; set; }
		public string mci_bg_image { get; set; }
		public string mci_text { get; set; }
		/// <summary>
		///   1.属性無し 2.赤 3.緑 4.青 5.黄 6.紫
		/// </summary>
		public uint mci_attribute_id { get; set; }
		public uint mci_battle_type_id { get; set; }
		/// <summary>
		/// GetSellPrice looks up price rows by this type id and then matches them by mci_rarity.
		/// </summary>
		public uint mci_card_type_id { get; set; }
		public uint mci_rarity { get; set; }
		public uint mci_exppattern_id { get; set; }
		public uint mci_mixpattern_id { get; set; }
		public uint mci_motion_id { get; set; }
		public uint mci_voice_id { get; set; }
		public uint mci_teamcost { get; set; }
		public uint mci_sortiecost_lv0 { get; set; }
		public uint mci_sortiecost_lv1 { get; set; }
		public uint mci_sortiecost_lv2 { get; set; }
		public uint mci_sortiecost_lv3 { get; set; }
		public uint mci_sortiecost_lv4 { get; set; }
		public uint mci_sortiecost_lv5 { get; set; }
		/// <summary>
		/// Skill ids for levels 1 to 4; 0 marks an empty slot, which GetLimitSkillLevel and the
		/// level-taking GetSkillInfo treat as absent.
		/// </summary>
		public uint mci_specialskill1_id { get; set; }
		public uint mci_specialskill2_id { get; set; }
		public uint mci_specialskill3_id { get; set; }
		public uint mci_specialskill4_id { get; set; }
		/// <summary>
		/// 0 means no leader skill; GetLeaderSkill then returns null.
		/// </summary>
		public uint mci_leaderskill_id { get; set; }
		public uint mci_best_place_flont1 { get; set; }
		public uint mci_best_place_flont2 { get; set; }
		public uint mci_best_place_side1 { get; set; }
		public uint mci_best_place_side2 { get; set; }
		public uint mci_best_place_behind1 { get; set; }
		public uint mci_best_place_behind2 { get; set; }
	}
}
