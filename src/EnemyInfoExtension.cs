/*
 * Builds battle resource paths for an enemy from its numeric icon value.
 */
using UnityEngine;
using WebAPI.Gen;

/// <summary>
/// EnemyInfoのパス情報を返すメソッドの拡張クラス
/// </summary>
public static class EnemyInfoExtension
{
	/// <summary>
	/// sdキャラのパスを取得する。
	/// </summary>
	public static string GetSDCharPath(this BeginBattle.BeginBattleResponse.EnemyInfo info)
	{
		// The icon is placed twice, so icon 12 gives Battle/BattleMain/12/enemy_sd_12.
		return string.Format("Battle/BattleMain/{0}/enemy_sd_{0}", info.icon);
	}
	
	public static string GetIconPath(this BeginBattle.BeginBattleResponse.EnemyInfo info)
	{
		return string.Format("Battle/BattleMain/{0}/enemy_icon_{0}", info.icon);
	}
}
