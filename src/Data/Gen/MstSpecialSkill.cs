namespace Data.Gen {
	/// <summary>
	///	スペシャルスキルのテーブル
	/// </summary>
	public class MstSpecialSkill : GenData
	{
		public MstSpecialSkill ()
		{
		}
		
		public override string Id {
			get {
				// The numeric id is used as the text key, so id 7 is stored under "7".
				return this.mss_id.ToString ();
			}
		}
		
		/// <summary>
		/// スペシャルスキルID
		/// </summary>
		public uint mss_id { get; set; }

		/// <summary>
		/// スペシャルスキル名
		/// </summary>
		public string mss_name { get; set; }

		/// <summary>
		/// スペシャルスキル説明
		/// </summary>
		public string mss_text { get; set; }

		/// <summary>
		/// スペシャルスキルの属性
		/// </summary>
		public uint mss_skill_attributeid { get; set; }

		/// <summary>
		/// スペシャルスキル画像ファイル名
		/// </summary>
		public string mss_image { get; set; }

		/// <summary>
		/// スペシャルスキル発動効果1
		/// </summary>
		public uint mss_effect1 { get; set; }

		/// <summary>
		/// スペシャルスキル効果パラメータ1
		/// </summary>
		public int mss_effect1_param { get; set; }

		/// <summary>
		/// スペシャルスキル発動効果2
		/// </summary>
		public uint mss_effect2 { get; set; }

		/// <summary>
		/// スペシャルスキル効果パラメータ2
		/// </summary>
		public int mss_effect2_param { get; set; }

		/// <summary>
		/// スペシャルスキル発動効果3
		/// </summary>
		public uint mss_effect3 { get; set; }

		/// <summary>
		/// スペシャルスキル効果パラメータ3
		/// </summary>
		public int mss_effect3_param { get; set; }

		/// <summary>
		/// スキル発動時のモーションキー
		/// </summary>
		public string mss_motion_key { get; set; }

		/// <summary>
		/// スキル発動時のボイスキー
		/// </summary>
		public string mss_voice_key { get; set; }

		/// <summary>
		/// スキル発動時に吹き出しに表示されるテキスト
		/// </summary>
		public string mss_voice_text { get; set; }
	}
}
