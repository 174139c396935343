/*
 * Builds the owned-card grid: it first loads every distinct icon texture, then makes one tappable
 * icon per card and orders them by the sort type saved in the player options. Icons keep their
 * card in a dictionary, which Sort uses to reorder the grid. The asset loader lives as long as
 * this view and is released in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

/// <summary>
/// 所持カード一覧
/// </summary>
public class CardListView : MonoBehaviour
{
	/// <summary>
	/// 並び順
	/// </summary>
	public enum SortType
	{
		ID,
		Rarity,
		Level,
		Attribute,
		Tribe,
		TeamCost,
		BattleCost,
		HP,
		Attack,
		Defense,
		Recover,
		Unison,
		Speed,
	}

	public UIGrid Grid;
	public PlayerCardIcon IconPrefab;

	/// <summary>
	/// Maps each created icon to its card; Sort reads keys from here.
	/// </summary>
	Dictionary<PlayerCardIcon, Data.Player.Card> mIcons = new Dictionary<PlayerCardIcon, Data.Player.Card>();
	AssetLoader mAssets;

	/// <summary>
	/// 所持カードのアイコンを読み込んで並べる、並び順はオプションのもの
	/// タップでキャラ確認を開く
	/// </summary>
	public IEnumerator Init()
	{
		mAssets = new AssetLoader();
		// Distinct avoids loading a shared icon path twice when several cards use the same
		// character.
		mAssets.Add(PlayerData.Card.Values.Select(x => x.GetInfo().GetIconPath()).Distinct().ToArray());
		mAssets.Load();
		while (!mAssets.isDone)
		{
			yield return null;
		}
		if (mAssets.error != null)
		{
			// A loading error aborts Init before any icon is created.
			throw mAssets.error;
		}

		foreach (var card in PlayerData.Card.Values)
		{
			var icon = NGUITools.AddChild(Grid.gameObject, IconPrefab.gameObject).GetComponent<PlayerCardIcon>();
			icon.name = string.Format("Card_{0}", card.Id);
			NGUITools.AddMissingComponent<UIButton>(icon.gameObject);
			// ロック中のカードにはロックアイコン
			icon.Init(card, mAssets.Get(card.GetInfo().GetIconPath()) as Texture, (x, c) => x.LockIcon.gameObject.SetActive(c != null && c.Protected));
			icon.SetEvents(c => CharacterDetailScene.Open(c, icon.NotifyUpdate), null);
			mIcons.Add(icon, card);
		}
		// The initial order comes from the saved option, so a type changed elsewhere takes effect
		// the next time Init runs.
		Sort(PlayerOption.Load().CardListSortType);
	}

	void OnDestroy()
	{
		if (mAssets != null)
		{
			// mAssets is null when Init never ran, hence the check.
			mAssets.Dispose();
		}
	}

	/// <summary>
	/// 並び替え、同じ値ならIDの順
	/// </summary>
	public void Sort(SortType type)
	{
		var key = GetKey(type);
		// Ordering by the pair (key, Id) breaks ties by card ID; example for Level: levels 10 and
		// 10 with IDs 7 and 3 put ID 3 first, ahead of any level 9 card.
		foreach (var icon in mIcons.Keys.OrderBy(x => (key(mIcons[x]), mIcons[x].Id)).ToArray())
		{
			// Moving each icon to the end in sorted order makes the sibling order match;
			// Reposition then lays them out.
			icon.transform.SetAsLastSibling();
		}
		Grid.Reposition();
	}

	/// <summary>
	/// 並べる値、小さい順なので大きい順に並べるものは符号を反転
	/// 属性と種族は番号の順、ほかは大きい順
	/// </summary>
	static Func<Data.Player.Card, long> GetKey(SortType type)
	{
		// Sort is ascending, so negating a value puts larger values first; example: rarities 5 and
		// 3 become -5 and -3, so rarity 5 comes first. ID and any unlisted type fall back to the
		// card ID.
		switch (type)
		{
		case SortType.Rarity:
			return x => -x.GetInfo().mci_rarity;
		case SortType.Level:
			return x => -x.Level;
		case SortType.Attribute:
			return x => x.GetInfo().mci_attribute_id;
		case SortType.Tribe:
			return x => x.GetInfo().mci_race;
		case SortType.TeamCost:
			return x => -x.GetInfo().mci_teamcost;
		case SortType.BattleCost:
			return x => -x.GetInfo().mci_sortiecost_lv0;
		case SortType.HP:
			return x => -x.GetHitpoint();
		case SortType.Attack:
			return x => -x.GetAttack();
		case SortType.Defense:
			return x => -x.GetDefense();
		case SortType.Recover:
			return x => -x.GetRecover();
		case SortType.Unison:
			return x => -x.GetUnison();
		case SortType.Speed:
			return x => -x.GetSpeed();
		default:
			return x => x.Id;
		}
	}
}
