using Data.Gen.Constants;

namespace Data.Gen
{
	/// <summary>
	/// MstBattleBondsLevelのレコード定義
	/// </summary>
	public class MstBattleBondsLevel: GenData
	{
		public MstBattleBondsLevel()
		{
		}
		
		public override string Id
		{
			get { return this.mbbl_level.ToString(); }
		}
		
		/// <summary>
		///  レベル
		/// </summary>
		public uint mbbl_level { get; set; }
		/// <summary>
		///  絆レベル停滞解除コスト
		/// </summary>
		public uint mbbl_cost { get; set; }
		/// <summary>
		///  絆レベル停滞解除確率
		/// </summary>
		public uint mbbl_rate { get; set; }
		/// <summary>
		///  所有可能最大絆数値
		/// </summary>
		public uint mbbl_max_bonds { get; set; }
	}
}
