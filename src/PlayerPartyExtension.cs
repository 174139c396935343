/*
 * Party helpers that resolve member ids to player cards and compute a rank score and a unison rank
 * name.
 */
using UniLinq;
using System.Collections.Generic;
using UnityEngine;

public static class PlayerPartyExtension
{
	/// <summary> カード一覧 </summary>
	public static List<Data.Player.Card> GetMembers(this Data.Player.Party party)
	{
		// Always five entries in the order leader, Member1 to Member4; an id of 0 gives null so
		// each slot keeps its position.
		return new List<Data.Player.Card>(new[]
		{
			party.Leader	!= 0 ? PlayerData.Card[party.Leader]	: null,
			party.Member1	!= 0 ? PlayerData.Card[party.Member1]	: null,
			party.Member2	!= 0 ? PlayerData.Card[party.Member2]	: null,
			party.Member3	!= 0 ? PlayerData.Card[party.Member3]	: null,
			party.Member4	!= 0 ? PlayerData.Card[party.Member4]	: null,
		});
	}

	/// <summary> パーティの評価値 </summary>
	public static int GetRank(this Data.Player.Party party)
	{
		var rank = party.GetMembers()
				.Where(x=>x != null)
				.Sum(x=>x.GetRankScore());

		return Mathf.RoundToInt(rank);
	}

	/// <summary> パーティの合体攻撃力合計値から求めたランク名 </summary>
	public static string GetUnisonRank(this Data.Player.Party party)
	{
		var result = party.GetMembers()
						.Where(x => x != null)
						.Sum(x => (int)x.GetUnison());

		// Sorted by required points from highest to lowest, so the first row the total reaches is
		// the highest rank earned; with thresholds 0, 1000 and 3000, a total of 2500 picks 1000,
		// and a total below all of them gives an empty string.
		var masters = MasterData.All<Data.Gen.MstBattleUnisonRank>().OrderByDescending(x => x.mbur_need_point);

		var master = masters.FirstOrDefault(x => result >= x.mbur_need_point);
		return master != null ? master.mbur_name : string.Empty;
	}
}
