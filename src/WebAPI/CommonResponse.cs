using System;

namespace WebAPI
{
	/// <summary>
	/// 全APIが含めるレスポンスの基礎データ
	/// </summary>
	public class CommonResponse
	{
		/// <summary>
		/// 現在時刻
		/// </summary>
		public System.DateTime cur_time { get; set;}

		/// <summary>
		/// クライアントiOS側アプリケーションのバージョン
		/// </summary>
		public string app_version_ios { get; set;}

		/// <summary>
		/// クライアントAndroid側アプリケーションのバージョン
		/// </summary>
		public string app_version_android { get; set;}

		/// <summary>
		/// サーバーバージョン
		/// </summary>
		public string server_version { get; set;}

		/// <summary>
		/// 実行結果（ 0:正常終了  1:エラー ）
		/// </summary>
		public int result_code { get; set;}

		/// <summary>
		/// メッセージ
		/// </summary>
		public string result_msg { get; set;}

		/// <summary>
		/// エラーコード
		/// </summary>
		public int error_code { get; set;}

		/// <summary>
		/// ゲーム状態
		/// </summary>
		public int game_status { get; set;}
	}
}
