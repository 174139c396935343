namespace Data.Gen {
		/// <summary>
		/// プレイヤーレベルのテーブル
		/// </summary>
		public class MstPlayerLevel : GenData
		{
			
			public MstPlayerLevel ()
			{
			}
			
			public override string Id {
				get {
					// The level number is the key, so level 10 is fetched with
					// Get<MstPlayerLevel>("10").
					return this.mpl_level.ToString ();
				}
			}
			
			/// <summary>
			/// レベル
			/// </summary>
			public uint mpl_level { get; set; }

			/// <summary>
			/// 必要経験値
			/// </summary>
			public uint mpl_exp { get; set; }

			/// <summary>
			/// レベルアップ時に回復するアクションポイント
			/// </summary>
			public uint mpl_ap { get; set; }

			/// <summary>
			/// コスト
			/// </summary>
			public uint mpl_cost { get; set; }
		}
	}
