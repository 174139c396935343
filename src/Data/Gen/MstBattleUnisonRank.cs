using Data.Gen.Constants;

namespace Data.Gen
{
	/// <summary>
	/// MstBattleUnisonRankのレコード定義
	/// </summary>
	public class MstBattleUnisonRank: GenData
	{
		public MstBattleUnisonRank()
		{
		}
		
		public override string Id
		{
			get { return this.mbur_id.ToString(); }
		}
		
		/// <summary>
		///  合体攻撃力ランクID
		/// </summary>
		public uint mbur_id { get; set; }
		/// <summary>
		///  合体攻撃力ランク名
		/// </summary>
		public string mbur_name { get; set; }
		/// <summary>
		///  開放条件ポイント合計
		/// </summary>
		public uint mbur_need_point { get; set; }
		/// <summary>
		///  合体攻撃力上昇
		/// </summary>
		public uint mbur_rate { get; set; }
	}
}
