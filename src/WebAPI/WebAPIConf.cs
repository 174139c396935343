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
