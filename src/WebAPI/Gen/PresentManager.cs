using System;

namespace WebAPI.Gen
{
	/// <summary>
	/// プレゼント受け取り処理
	/// </summary>
	public class PresentManager : GenAPI<PresentManager.PresentManagerResponse>
	{
		/// <summary>
		/// Response shape for every mode: the listing lists and the result block sit side by side,
		/// so a mode may leave some of them unset.
		/// </summary>
		public class PresentManagerResponse : SessionResponse
		{
			public class Result
			{
				public int recieve_limit { get; set; }
				/// <summary>
				/// 獲得アイテム
				/// </summary>
				public ReceivedInfo received_info { get; set; }
				/// <summary>
				/// 受け取り済みのプレゼント内容
				/// </summary>
				public ReceivedList received_list { get; set; }
				/// <summary>
				/// 受け取り可能なプレゼント内容
				/// </summary>
				public UnreceivedList unreceived_list { get; set; }
				/// <summary>
				/// 削除したプレゼント数
				/// </summary>
				public int delete_count { get; set; }
			}
			/// <summary>
			/// One category, id and count triple for what a single receive gave.
			/// </summary>
			public class ReceivedInfo
			{
				public int category { get; set; }
				public int id { get; set; }
				public int count { get; set; }
			}
			public class ReceivedList
			{
				public int stone { get; set; }
				public int medal { get; set; }
				public int card { get; set; }
				/// <summary>
				/// item is a keyed map of counts, while the other rewards are single totals.
				/// </summary>
				public HashResponse<int> item { get; set; }
				/// <summary>
				/// 獲得GOLD
				/// </summary>
				public int gold { get; set; }
				public int card_exp { get; set; }
			}
			public class UnreceivedList
			{
				public int stone { get; set; }
				public int medal { get; set; }
				public int card { get; set; }
				public HashResponse<int> item { get; set; }
				public int gold { get; set; }
				public int card_exp { get; set; }
			}
			public class PresentList
			{
				/// <summary>
				/// タイトル
				/// </summary>
				public string title { get; set; }
				/// <summary>
				/// 内容
				/// </summary>
				public string text { get; set; }
				/// <summary>
				/// アイテム名
				/// </summary>
				public string name { get; set; }
				/// <summary>
				/// 獲得数
				/// </summary>
				public int count { get; set; }
				/// <summary>
				/// 受け取り期限
				/// </summary>
				public DateTime receive_limit { get; set; }
				/// <summary>
				/// プレゼントボックスに存在するプレゼントの固有ID 使用するのはこのID
				/// </summary>
				public int id { get; set; }
				/// <summary>
				/// カテゴリ（アイテムのカテゴリ）
				/// </summary>
				public int category { get; set; }
				public int level { get; set; }
			}
			/// <summary>
			/// Same fields as PresentList plus receive_date, for presents already taken.
			/// </summary>
			public class ReceivedPresentList
			{
				/// <summary>
				/// タイトル
				/// </summary>
				public string title { get; set; }
				/// <summary>
				/// 内容
				/// </summary>
				public string text { get; set; }
				/// <summary>
				/// アイテム名
				/// </summary>
				public string name { get; set; }
				/// <summary>
				/// 獲得数
				/// </summary>
				public int count { get; set; }
				/// <summary>
				/// 受け取り期限
				/// </summary>
				public DateTime receive_limit { get; set; }
				public DateTime receive_date { get; set; }
				/// <summary>
				/// プレゼントボックスに存在するプレゼントの固有ID 使用するのはこのID
				/// </summary>
				public int id { get; set; }
				/// <summary>
				/// カテゴリ（アイテムのカテゴリ）
				/// </summary>
				public int category { get; set; }
				public int level { get; set; }
			}

			/// <summary>
			/// present_count is sent separately from present_list, so read the count from it rather
			/// than from the list.
			/// </summary>
			public Result result { get; set; }
			/// <summary>
			/// 存在するプレゼントの個数
			/// </summary>
			public int present_count { get; set; }
			/// <summary>
			/// 存在するプレゼントリスト
			/// </summary>
			public HashResponse<PresentList> present_list { get; set; }
			/// <summary>
			/// 受け取り済みプレゼントリスト
			/// </summary>
			public HashResponse<ReceivedPresentList> received_present_list { get; set; }
		}

		/// <summary>
		/// mode => 
		/// return_mode(mode==1 or 3 or 5)
		/// 0 : プレゼント一覧
		/// 1 : 1件プレゼント受け取り
		/// 2 : プレゼント削除
		/// 3 : プレゼント全受け取り
		/// 4 : 全プレゼント削除
		/// 5 : 選択プレゼント全受け取り
		/// present_id
		/// mode==1,2の時 : 受け取り/削除するpresent_id
		/// mode==3,4の時 : 受け取り/削除するpresent_ids
		/// </summary>
		public PresentManager(int mode, int present_id)
		{
			useSession = true;
			url = "/present_box/present_manager.php";
			// Both fields are always posted. present_id goes out even in modes whose summary gives
			// it no role, and it holds one int only.
			AddFormField("mode", mode);
			AddFormField("present_id", present_id);
		}
	}
}
