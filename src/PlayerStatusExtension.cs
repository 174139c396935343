/*
 * Derives current action points from recovery time and picks the player's main party.
 */
using UniLinq;

public static class PlayerStatusExtension
{
	/// <summary> アクション回復量の算出 </summary>
	public static int MathAP(this Data.Player.Status status)
	{
		// 現在のポイントが最大量を超えている場合はそのまま返す
		if (status.AP > status.MaxAP) return status.AP;

		// Time left until points are full again, measured against the server clock.
		var remain = status.RecoveryTime - WebAPI.Time.Now;

		// 1秒以内なので即時回復判定
		if (remain.TotalSeconds < 1) return status.MaxAP;

		var span = MasterData.Get<Data.Gen.MstSettingParams>("ACTION_POINT_RECOVERY_INTERVAL_TIME");
		var second = int.Parse(span.sp_value);

		// Each interval restores one point, so the missing count is the remaining whole seconds
		// divided by the interval, rounded up: MaxAP 100, interval 300 and 650.4 seconds left give
		// ceil(650 / 300) = 3 and a result of 97.
		return status.MaxAP - UnityEngine.Mathf.CeilToInt(UnityEngine.Mathf.Floor((float)remain.TotalSeconds) / second);
	}

	/// <summary> メインパーティを取得 </summary>
	public static Data.Player.Party GetMainParty(this Data.Player.Status status)
	{
		var parties = PlayerData.Party.Select(x => x.Value);
		// The party with SelectFlag 1 is chosen, else the first one; First throws when the player
		// has no parties.
		var party = parties.FirstOrDefault(x => x.SelectFlag == 1) ?? parties.First();
		return party;
	}
}
