/*
 * Battle setting record whose Id is its text key; the value is kept as a string for callers to
 * parse.
 */
using Data.Gen.Constants;

namespace Data.Gen
{
	/// <summary>
	/// MstBattleSettingParamsのレコード定義
	/// </summary>
	public class MstBattleSettingParams: GenData
	{
		public MstBattleSettingParams()
		{
		}
		
		public override string Id
		{
			get { return this.mbsp_key.ToString(); }
		}
		
		public string mbsp_key { get; set; }
		public string mbsp_value { get; set; }
		/// <summary>
		///  コメント
		/// </summary>
		public string mbsp_comment { get; set; }
	}
}
