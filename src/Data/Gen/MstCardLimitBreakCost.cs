using Data.Gen.Constants;

namespace Data.Gen
{
	/// <summary>
	/// MstCardLimitBreakCostのレコード定義
	/// </summary>
	public class MstCardLimitBreakCost: GenData
	{
		public MstCardLimitBreakCost()
		{
		}
		
		public override string Id
		{
			get { return this.mclbc_card_rarity.ToString(); }
		}
		
		/// <summary>
		///  キャラクターレア度
		/// </summary>
		public uint mclbc_card_rarity { get; set; }
		/// <summary>
		///  キャラクターレベル
		/// </summary>
		public uint mclbc_level { get; set; }
		/// <summary>
		///  素材消費コスト
		/// </summary>
		public uint mclbc_cost { get; set; }
	}
}
