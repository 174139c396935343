namespace Data.Gen {
	/// <summary>
	///	ヘルプ説明(TIPS)のテーブル
	/// </summary>
	public class MstTips : GenData
	{
		public MstTips ()
		{
		}
		
		public override string Id {
			get {
				// The numeric id is used as the text key, so id 3 is stored under "3".
				return mti_id.ToString ();
			}
		}

		/// <summary>
		/// ヘルプ説明ID
		/// </summary>
		public uint mti_id { get; set; }

		/// <summary>
		/// ヘルプ説明テキスト
		/// </summary>
		public string mti_text { get; set; }

		/// <summary>
		/// ヘルプ説明画像名
		/// </summary>
		public uint mti_image { get; set; }
		
	}
}
