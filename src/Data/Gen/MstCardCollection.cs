/*
 * Record pairing mcc_id with mcc_cid; its Id is mcc_id as a decimal string.
 */
using Data.Gen.Constants;

namespace Data.Gen
{
	/// <summary>
	/// MstCardCollectionのレコード定義
	/// </summary>
	public class MstCardCollection: GenData
	{
		public MstCardCollection()
		{
		}
		
		public override string Id
		{
			get { return this.mcc_id.ToString(); }
		}
		
		public uint mcc_id { get; set; }
		public uint mcc_cid { get; set; }
	}
}
