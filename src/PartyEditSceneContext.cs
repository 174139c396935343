/*
 * Coroutine preload for party editing: it defaults to the main party when none is set, then loads
 * the icons of every non-null member across all player parties.
 */
using Data.Player;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

public class PartyEditSceneContext : ISceneContext
{
	public AssetLoader assets { get; set; }

	public Party party { get; set; }

	public IEnumerator PreLoad()
	{
		if (party == null)
		{
			party = PlayerData.Status.GetMainParty();
		}
		assets = new AssetLoader();
		assets.Add((from x in PlayerData.Party.SelectMany((KeyValuePair<int, Party> x) => x.Value.GetMembers())
			where x != null
			select x.GetInfo().GetIconPath()).ToArray());
		assets.Load();
		// Yields one frame per loop until the loader reports done, then raises any load error from
		// the coroutine.
		while (!assets.isDone)
		{
			yield return null;
		}
		if (assets.error != null)
		{
			throw assets.error;
		}
	}
}
