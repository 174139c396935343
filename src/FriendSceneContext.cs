/*
 * PreLoad calls the friend list API and yields one frame at a time until it finishes. It throws
 * the API's error if there is one, and otherwise keeps the result for the friend scene.
 */
using System.Collections;

/// <summary>
/// フレンド画面のコンテキスト
/// </summary>
public class FriendSceneContext : ISceneContext
{
	/// <summary>
	/// フレンド一覧取得APIの結果、フレンド・申請中・承認待ちの一覧
	/// </summary>
	public WebAPI.Gen.GetFriendList.GetFriendListResponse friendList { get; private set; }

	public IEnumerator PreLoad()
	{
		var gen = new WebAPI.Gen.GetFriendList();
		gen.Call();
		while (!gen.isDone)
		{
			yield return null;
		}
		if (gen.error != null)
		{
			throw gen.error;
		}
		friendList = gen.result;
	}
}
