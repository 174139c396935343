/*
 * Ranking select needs nothing loaded beforehand, so PreLoad finishes immediately.
 */
using System.Collections;

/// <summary>
/// ランキング選択のコンテキスト
/// </summary>
public class RankingSelectSceneContext : ISceneContext
{
	public IEnumerator PreLoad()
	{
		yield break;
	}
}
