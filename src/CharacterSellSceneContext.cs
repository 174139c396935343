/*
 * Scene context that needs nothing preloaded and finishes at once.
 */
using System.Collections;

/// <summary>
/// キャラクター売却のコンテキスト
/// </summary>
public class CharacterSellSceneContext : ISceneContext
{
	public IEnumerator PreLoad()
	{
		yield break;
	}
}
