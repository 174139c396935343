using UnityEngine;

namespace WebAPI
{
	/// <summary>
	/// WebAPIの接続先
	/// BootSceneがAppInfoとバージョンチェックの結果から設定する
	/// </summary>
	public static class WebAPIConf
	{
		/// <summary>
		/// APIサーバーのURL
		/// </summary>
		public static string ServerPath;

		/// <summary>
		/// アセット置き場のURL
		/// </summary>
		public static string StorageServerPath;

		/// <summary>
		/// アセットをアセットバンドルでなくリソースから読み込む(デバッグ起動メニューで選ぶ)
		/// </summary>
		public static bool UseResources;

		/// <summary>
		/// リクエストの形式(デバッグ起動メニューで選ぶ)
		/// </summary>
		public enum ContentType
		{
			Form,
			Msgpack
		}
		public static ContentType contentType;

		/// <summary>
		/// レスポンスの形式(デバッグ起動メニューで選ぶ)
		/// </summary>
		public enum ViewType
		{
			Json,
			Msgpack
		}
		public static ViewType viewType;

		/// <summary>
		/// ログインの認証ハッシュに混ぜる鍵、サーバーと共有する
		/// </summary>
		public static string LoginHashKey = "login-hash-key";

		/// <summary>
		/// アセットバンドルのプラットフォーム別フォルダ
		/// </summary>
		public static string Platform
		{
			get { return Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Android"; }
		}

		/// <summary>
		/// アセットバンドルのCRC一覧
		/// </summary>
		public static string CRCTableURL
		{
			get { return string.Format("{0}/AssetBundle/{1}/crc.txt", StorageServerPath, Platform); }
		}
	}
}
