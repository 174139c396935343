using Data.Gen.Constants;

namespace Data.Gen
{
	/// <summary>
	/// MstItemのレコード定義
	/// </summary>
	public class MstItem: GenData
	{
		public MstItem()
		{
		}
		
		public override string Id
		{
			get { return this.mi_id.ToString(); }
		}
		
		public uint mi_id { get; set; }
		public string mi_name { get; set; }
		/// <summary>
		///  アイテムの種別 1:スタミナ回復 2:カード限界突破素材
		/// </summary>
		public uint mi_type { get; set; }
		/// <summary>
		///  アイテムごとの固有の情報
		/// </summary>
		public uint mi_param { get; set; }
		/// <summary>
		///  説明文
		/// </summary>
		public string mi_text { get; set; }
		public string mi_startdate { get; set; }
		public string mi_enddate { get; set; }
		/// <summary>
		///  並び順
		/// </summary>
		public uint priority { get; set; }
	}
}
