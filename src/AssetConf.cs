/// <summary>
/// アセットバンドルの設定
/// サーバーのアセット置き場にも同じファイルを使うので、型が重ならないようinternal
/// </summary>
static class AssetConf
{
	/// <summary>
	/// バンドルの暗号化の鍵
	/// </summary>
	public static string BundleFilterKey = "bundle-filter-key";

	/// <summary>
	/// バンドルの暗号化の初期化ベクトル
	/// </summary>
	public static string BundleFilterIV = "bundle-filter-iv";

	/// <summary>
	/// ダウンロードしたバンドルをCRC一覧で検査する
	/// </summary>
	public static bool CheckCRC = true;

	/// <summary>
	/// バンドルに入っているアセットのパスの先頭、それ以外はResourcesから読む
	/// </summary>
	public static string[] BundleCategories = { "Tutorial/Text", "Story" };
}
