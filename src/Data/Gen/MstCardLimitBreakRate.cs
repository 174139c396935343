using Data.Gen.Constants;

namespace Data.Gen
{
	/// <summary>
	/// MstCardLimitBreakRateのレコード定義
	/// </summary>
	public class MstCardLimitBreakRate: GenData
	{
		public MstCardLimitBreakRate()
		{
		}
		
		public override string Id
		{
			get { return this.mclbr_card_rarity.ToString(); }
		}
		
		/// <summary>
		///  キャラクターレア度
		/// </summary>
		public uint mclbr_card_rarity { get; set; }
		/// <summary>
		///  素材のレア度
		/// </summary>
		public uint mclbr_material_card_rarity { get; set; }
		/// <summary>
		///  カードタイプ
		/// </summary>
		public uint mclbr_card_type_id { get; set; }
		/// <summary>
		///  異なる属性の割合増加量
		/// </summary>
		public uint mclbr_diff_attribute_rate { get; set; }
		/// <summary>
		///  同じ属性の割合増加量
		/// </summary>
		public uint mclbr_same_attribute_rate { get; set; }
		/// <summary>
		///  異なるレベルの割合増加量
		/// </summary>
		public uint mclbr_diff_level_rate { get; set; }
		/// <summary>
		///  同じレベルの割合増加量
		/// </summary>
		public uint mclbr_same_level_rate { get; set; }
	}
}
