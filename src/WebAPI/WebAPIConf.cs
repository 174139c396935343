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
	}
}
