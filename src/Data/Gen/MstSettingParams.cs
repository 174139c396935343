namespace Data.Gen {
		/// <summary>
		/// 設定値のテーブル
		/// </summary>
		public class MstSettingParams : GenData
		{
			public MstSettingParams ()
			{
			}
			
			public override string Id {
				get {
					// The setting key is used as stored; a null key makes reading Id throw.
					return this.sp_key.ToString ();
				}
			}

			/// <summary>
			/// 設定キー
			/// </summary>
			public string sp_key { get; set; }

			/// <summary>
			/// 設定値
			/// </summary>
			public string sp_value { get; set; }

			/// <summary>
			/// コメント
			/// </summary>
			public string sp_comment { get; set; }

		}
}
