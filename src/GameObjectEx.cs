/*
 * Depth-first search: each child's name is checked before that child's own descendants, so the
 * first match in child order wins; the parent itself is never checked.
 */
using UnityEngine;

/// <summary>
/// GameObject の拡張
/// </summary>
public static class GameObjectEx
{
	/// <summary>
	/// 子孫から名前で探す、見つからなければ null
	/// </summary>
	public static GameObject FindChildRecursively(this GameObject parent, string name)
	{
		foreach (Transform child in parent.transform)
		{
			if (child.name == name)
			{
				return child.gameObject;
			}
			var found = FindChildRecursively(child.gameObject, name);
			if (null != found)
			{
				return found;
			}
		}
		return null;
	}
}
