using Data.Gen.Constants;

namespace Data.Gen
{
	/// <summary>
	/// MstCardExpPatternのレコード定義
	/// </summary>
	public class MstCardExpPattern: GenData
	{
		public MstCardExpPattern()
		{
		}
		
		public override string Id
		{
			get { return this.mcep_id.ToString(); }
		}
		
		/// <summary>
		///  基礎ステータスID
		/// </summary>
		public uint mcep_id { get; set; }
		/// <summary>
		///  レベル
		/// </summary>
		public uint mcep_level { get; set; }
		public uint mcep_exp { get; set; }
	}
}
