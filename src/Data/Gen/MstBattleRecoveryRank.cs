using Data.Gen.Constants;

namespace Data.Gen
{
	/// <summary>
	/// MstBattleRecoveryRankのレコード定義
	/// </summary>
	public class MstBattleRecoveryRank: GenData
	{
		public MstBattleRecoveryRank()
		{
		}
		
		public override string Id
		{
			get { return this.mbrr_id.ToString(); }
		}
		
		/// <summary>
		///  体力回復技術ランクID
		/// </summary>
		public uint mbrr_id { get; set; }
		/// <summary>
		///  体力回復技術ランク名
		/// </summary>
		public string mbrr_name { get; set; }
		/// <summary>
		///  開放条件ポイント合計
		/// </summary>
		public uint mbrr_cond_point { get; set; }
		/// <summary>
		///  体力回復
		/// </summary>
		public uint mbrr_rate { get; set; }
	}
}
