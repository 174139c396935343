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

		/// <summary>
		/// ドロップアイテムの種別（drop_item_category）
		/// </summary>
		public enum ETYPE
		{
			LIMIT_UP = 2,		// 限界突破素材
			SPECIAL_UP = 3,		// 特殊アイテム
			FCM_EXP_UP = 4,		// 熟練度上昇素材
			SKILL_UP = 5,		// 技能成長素材
			CLASS_UP = 6,		// 階級ポイント素材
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
