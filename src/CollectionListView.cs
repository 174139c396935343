/*
 * Creates one entry per collection master row and reorders them on request with a comparison.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

/// <summary>
/// 図鑑一覧
/// </summary>
public class CollectionListView : MonoBehaviour
{
	public UIGrid Grid;
	public CollectionListCard CardPrefab;

	List<CollectionListCard> mCards = new List<CollectionListCard>();

	/// <summary>
	/// 図鑑の全カードを図鑑番号の順に並べる
	/// </summary>
	public void Init(CollectionScene scene)
	{
		// Initial order is the collection number, which matches the ID sort.
		foreach (var master in MasterData.All<Data.Gen.MstCardCollection>().OrderBy(x => x.mcc_id))
		{
			var card = NGUITools.AddChild(Grid.gameObject, CardPrefab.gameObject).GetComponent<CollectionListCard>();
			card.name = string.Format("Collection_{0}", master.mcc_id);
			card.Init(scene, master);
			mCards.Add(card);
		}
		Grid.Reposition();
	}

	public void Sort(Comparison<CollectionListCard> comparison)
	{
		// List.Sort is not stable, so the comparison itself has to settle ties.
		mCards.Sort(comparison);
		foreach (var card in mCards)
		{
			// Sibling order is rebuilt from the sorted list before the grid lays the entries out
			// again.
			card.transform.SetAsLastSibling();
		}
		Grid.Reposition();
	}
}
