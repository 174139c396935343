/*
 * The shop needs nothing fetched ahead, so PreLoad ends immediately.
 */
using System.Collections;

/// <summary>
/// ショップのコンテキスト
/// </summary>
public class ShopSceneContext : ISceneContext
{
	public IEnumerator PreLoad()
	{
		yield break;
	}
}
