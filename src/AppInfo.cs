using UnityEngine;

/// <summary>
/// アプリケーション情報
/// AppInfoオブジェクトから参照するオブジェクトはProject/Build/Appフォルダにあるたくさんのビルド設定アセットより優先される
/// </summary>
public class AppInfo : ScriptableObject
{
    /// <summary>
    /// Static reference for reading these settings at runtime; this class never assigns it itself.
    /// </summary>
    public static AppInfo info;

    /// <summary>
    /// アプリのバンドルID / com.Company.ProductName.ios-jp
    /// </summary>
    public string bundleIdentifier = string.Empty;

    /// <summary>
    /// ビルドのバージョン
    /// Androidの場合はVerionを変更する度にVersionCodeを上げる
    /// </summary>
    public string version = "1.0.0";

    /// <summary>
    /// Androidのビルドにだけ必要
    /// GooglePlayに提出する時はVersionCodeを単調増加させなければならない
    /// </summary>
    public int versionCode = 1;

    /// <summary>
    /// APIサーバーのURL
    /// </summary>
    public string APIServer = "http://dev.api-server.example/apphome/htdocs";

    /// <summary>
    /// S3のURL
    /// </summary>
    public string S3Server = "https://s3-ap-northeast-1.amazonaws.com/example-data/DEV1/JP";

	/// <summary>
	/// Androidアプリの公開鍵
	/// </summary>
	public string AndroidStorePublicKey = string.Empty;
}
