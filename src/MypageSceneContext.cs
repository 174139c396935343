using System.Collections;

/// <summary>
/// マイページのコンテキスト
/// 表示するプレイヤーの情報はPlayerDataにある
/// </summary>
public class MypageSceneContext : ISceneContext
{
	public IEnumerator PreLoad()
	{
		yield break;
	}
}
