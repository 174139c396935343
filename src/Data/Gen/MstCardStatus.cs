using Data.Gen.Constants;

namespace Data.Gen
{
	/// <summary>
	/// MstCardStatusのレコード定義
	/// </summary>
	public class MstCardStatus: GenData
	{
		public MstCardStatus()
		{
		}
		
		public override string Id
		{
			get { return this.mcs_id.ToString(); }
		}
		
		/// <summary>
		///  xlsに対応
		/// </summary>
		public uint mcs_id { get; set; }
		public uint mcs_maxlevel { get; set; }
		public uint mcs_limitlevel { get; set; }
		public uint mcs_agility { get; set; }
		public uint mcs_vitality { get; set; }
		public uint mcs_normal_resist { get; set; }
		public uint mcs_fit_resist { get; set; }
		/// <summary>
		///  攻撃力初期値
		/// </summary>
		public uint mcs_init_attack { get; set; }
		/// <summary>
		///  防御力初期値
		/// </summary>
		public uint mcs_init_defense { get; set; }
		/// <summary>
		///  回復力初期値
		/// </summary>
		public uint mcs_init_recover { get; set; }
		/// <summary>
		///  耐久初期値
		/// </summary>
		public uint mcs_init_hitpoint { get; set; }
		/// <summary>
		///  合体攻撃力初期値
		/// </summary>
		public uint mcs_init_unison { get; set; }
		/// <summary>
		///  攻撃力（限界突破前の値）最高値
		/// </summary>
		public uint mcs_max_attack { get; set; }
		/// <summary>
		///  防御力（限界突破前の値）最高値
		/// </summary>
		public uint mcs_max_defense { get; set; }
		/// <summary>
		///  回復力（限界突破前の最高値）
		/// </summary>
		public uint mcs_max_recover { get; set; }
		/// <summary>
		///  耐久(限界突破前の値)最高値
		/// </summary>
		public uint mcs_max_hitpoint { get; set; }
		/// <summary>
		///  合体攻撃力）限界突破前の値）最高値
		/// </summary>
		public uint mcs_max_unison { get; set; }
		/// <summary>
		///  攻撃力（限界突破後の限界値）
		/// </summary>
		public uint mcs_limit_attack { get; set; }
		/// <summary>
		///  防御力（限界突破後の値）
		/// </summary>
		public uint mcs_limit_defense { get; set; }
		/// <summary>
		///  回復力（限界突破後の値）
		/// </summary>
		public uint mcs_limit_recover { get; set; }
		/// <summary>
		///  耐久（限界突破後の値）
		/// </summary>
		public uint mcs_limit_hitpoint { get; set; }
		/// <summary>
		///  合体攻撃力（限界突破後の値）
		/// </summary>
		public uint mcs_limit_unison { get; set; }
		public uint mcs_max_attack_rate { get; set; }
		public uint mcs_max_defense_rate { get; set; }
		public uint mcs_max_recover_rate { get; set; }
		public uint mcs_max_hitpoint_rate { get; set; }
		public uint mcs_max_unison_rate { get; set; }
		public uint mcs_limit_attack_rate { get; set; }
		public uint mcs_limit_defense_rate { get; set; }
		public uint mcs_limit_recover_rate { get; set; }
		public uint mcs_limit_hitpoint_rate { get; set; }
		public uint mcs_limit_unison_rate { get; set; }
	}
}
