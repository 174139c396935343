/*
 * Turns a collection sort button type into a comparison for the collection list. Owned cards
 * always come before unowned ones; owned cards are ordered by the chosen value, and ties and all
 * unowned cards fall back to the collection number. The ID type alone compares only the collection
 * number and ignores ownership.
 */
using System;

/// <summary>
/// 図鑑のソートボタンの種類から並び順を作る
/// 所持カードが前、所持カード同士は値の順、同じ値と未所持カードは図鑑番号の順
/// </summary>
public static class CollectionListSortDialogSortTypeExtension
{
	public static Comparison<CollectionListCard> GetComparison(this CollectionListSortDialogButton.SortType type)
	{
		// 属性、タイプと種族は番号の順、ほかは大きい順(符号を反転)
		switch (type)
		{
		case CollectionListSortDialogButton.SortType.ID:
			// Plain number order, without the owned-first rule used by every other case.
			return (a, b) => a.CardCollection.mcc_id.CompareTo(b.CardCollection.mcc_id);
		case CollectionListSortDialogButton.SortType.Rarity:
			// Negated so higher values come first; example: rarity 5 becomes -5 and sorts before
			// rarity 3 at -3.
			return By(x => -x.CardInfo.mci_rarity);
		case CollectionListSortDialogButton.SortType.Unison:
			return By(x => -x.CardStatus.mcs_init_unison);
		case CollectionListSortDialogButton.SortType.Attribute:
			return By(x => x.CardInfo.mci_attribute_id);
		case CollectionListSortDialogButton.SortType.Type:
			return By(x => x.CardInfo.mci_battle_type_id);
		case CollectionListSortDialogButton.SortType.Tribe:
			return By(x => x.CardInfo.mci_race);
		case CollectionListSortDialogButton.SortType.TeamCost:
			return By(x => -x.CardInfo.mci_teamcost);
		case CollectionListSortDialogButton.SortType.BattleCost:
			return By(x => -x.CardInfo.mci_sortiecost_lv0);
		case CollectionListSortDialogButton.SortType.HP:
			return By(x => -x.CardStatus.mcs_init_hitpoint);
		case CollectionListSortDialogButton.SortType.Attack:
			return By(x => -x.CardStatus.mcs_init_attack);
		case CollectionListSortDialogButton.SortType.Defense:
			return By(x => -x.CardStatus.mcs_init_defense);
		case CollectionListSortDialogButton.SortType.Recover:
			return By(x => -x.CardStatus.mcs_init_recover);
		case CollectionListSortDialogButton.SortType.Speed:
			return By(x => -x.GetSpeed());
		default:
			// Callers get null for any type without a case here, which List.Sort treats as the
			// default comparer.
			return null;
		}
	}

	static Comparison<CollectionListCard> By(Func<CollectionListCard, long> key)
	{
		return (a, b) =>
		{
			// Ownership decides first: an owned card sorts before any unowned card, whatever its
			// value.
			if (a.hasCard != b.hasCard)
			{
				return a.hasCard ? -1 : 1;
			}
			// Keys are only compared when both cards are owned; two unowned cards count as equal
			// here and fall through to the collection number.
			int result = a.hasCard ? key(a).CompareTo(key(b)) : 0;
			// The collection number tie-break makes the order total, so the unstable List.Sort
			// still gives one fixed result.
			return result != 0 ? result : a.CardCollection.mcc_id.CompareTo(b.CardCollection.mcc_id);
		};
	}
}
