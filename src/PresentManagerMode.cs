/// <summary>
/// PresentManagerのmode
/// </summary>
public enum PresentManagerMode
{
	RECEIVE = 1,		// 1件受け取り
	DELETE = 2,			// 1件削除
	RECEIVE_ALL = 3,	// 全受け取り
	DELETE_ALL = 4,		// 全削除
}
