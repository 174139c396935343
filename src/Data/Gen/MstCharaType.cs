using Data.Gen.Constants;

namespace Data.Gen
{
	/// <summary>
	/// MstCharaTypeのレコード定義
	/// </summary>
	public class MstCharaType: GenData
	{
		public MstCharaType()
		{
		}
		
		public override string Id
		{
			get { return this.mct_id.ToString(); }
		}
		
		public uint mct_id { get; set; }
		/// <summary>
		///  キャラクター効果の名称
		/// </summary>
		public string mct_name { get; set; }
		/// <summary>
		///  効果１のタイプ
		/// </summary>
		public uint mct_effect_type1 { get; set; }
		/// <summary>
		///  効果１の正面のときの効果量
		/// </summary>
		public uint mct_effect_flont_param1 { get; set; }
		/// <summary>
		///  効果１の背面のときの効果量
		/// </summary>
		public uint mct_effect_behind_param1 { get; set; }
		/// <summary>
		///  効果１の横面のときの効果量
		/// </summary>
		public uint mct_effect_side_param1 { get; set; }
		/// <summary>
		///  効果２のタイプ
		/// </summary>
		public uint mct_effect_type2 { get; set; }
		/// <summary>
		///  効果２の正面のときの効果量
		/// </summary>
		public uint mct_effect_flont_param2 { get; set; }
		/// <summary>
		///  効果２の背面のときの効果量
		/// </summary>
		public uint mct_effect_behind_param2 { get; set; }
		/// <summary>
		///  効果２の横面のときの効果量
		/// </summary>
		public uint mct_effect_side_param2 { get; set; }
		/// <summary>
		///  効果３のタイプ
		/// </summary>
		public uint mct_effect_type3 { get; set; }
		/// <summary>
		///  効果３%の正面の効果量
		/// </summary>
		public uint mct_effect_flont_param3 { get; set; }
		/// <summary>
		///  効果３%の背面の効果量
		/// </summary>
		public uint mct_effect_behind_param3 { get; set; }
		/// <summary>
		///  効果３%の横面の効果量
		/// </summary>
		public uint mct_effect_side_param3 { get; set; }
	}
}
