using Data.Gen.Constants;

namespace Data.Gen
{
	/// <summary>
	/// MstBattleCharaStrengthenのレコード定義
	/// </summary>
	public class MstBattleCharaStrengthen: GenData
	{
		public MstBattleCharaStrengthen()
		{
		}
		
		public override string Id
		{
			get { return this.mbcs_level.ToString(); }
		}
		
		/// <summary>
		///  キャラクター強化レベル
		/// </summary>
		public uint mbcs_level { get; set; }
		/// <summary>
		///  攻撃力上昇率
		/// </summary>
		public uint mbcs_attack_rate { get; set; }
		/// <summary>
		///  防御力上昇率
		/// </summary>
		public uint mbcs_defense_rate { get; set; }
		/// <summary>
		///  回復力上昇率
		/// </summary>
		public uint mbcs_recover_rate { get; set; }
		/// <summary>
		///  耐久力上昇率
		/// </summary>
		public uint mbcs_hitpoint_rate { get; set; }
		/// <summary>
		///  絆攻撃力上昇率
		/// </summary>
		public uint mbcs_unison_rate { get; set; }
		/// <summary>
		///  速力上昇率
		/// </summary>
		public uint mbcs_agility_rate { get; set; }
		/// <summary>
		///  体力上昇率
		/// </summary>
		public uint mbcs_vitality_rate { get; set; }
	}
}
