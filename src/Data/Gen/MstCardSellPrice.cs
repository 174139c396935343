using Data.Gen.Constants;

namespace Data.Gen
{
	/// <summary>
	/// MstCardSellPriceのレコード定義
	/// </summary>
	public class MstCardSellPrice: GenData
	{
		public MstCardSellPrice()
		{
		}
		
		public override string Id
		{
			get { return this.mcsp_type_id.ToString(); }
		}
		
		/// <summary>
		///  assetのcard_type.xlsと対応
		/// </summary>
		public uint mcsp_type_id { get; set; }
		/// <summary>
		///  1～5
		/// </summary>
		public uint mcsp_rarity { get; set; }
		/// <summary>
		///  売却基礎価格
		/// </summary>
		public uint mcsp_base_price { get; set; }
		/// <summary>
		///  レベルあたりの加算分価格
		/// </summary>
		public uint mcsp_level_bonus { get; set; }
	}
}
