/*
 * Context with nothing to fetch; PreLoad ends without yielding anything.
 */
using System.Collections;

/// <summary>
/// 限界突破のベース選択のコンテキスト
/// </summary>
public class LimitBreakSelectBaseSceneContext : ISceneContext
{
	public IEnumerator PreLoad()
	{
		yield break;
	}
}
