/// <summary>
/// Converts a sort option chosen on the card list sort dialog's buttons into the card list view's
/// own sort mode, so the dialog and the view each keep their own enum. Each named case maps to the
/// member with the same name.
/// </summary>
public static class CardListSortDialogSortTypeExtension
{
	public static CardListView.SortType GetSortType(this CardListSortDialogButton.SortType type)
	{
		switch (type)
		{
		case CardListSortDialogButton.SortType.ID:
			return CardListView.SortType.ID;
		case CardListSortDialogButton.SortType.Rarity:
			return CardListView.SortType.Rarity;
		case CardListSortDialogButton.SortType.Level:
			return CardListView.SortType.Level;
		case CardListSortDialogButton.SortType.Attribute:
			return CardListView.SortType.Attribute;
		case CardListSortDialogButton.SortType.Tribe:
			return CardListView.SortType.Tribe;
		case CardListSortDialogButton.SortType.TeamCost:
			return CardListView.SortType.TeamCost;
		case CardListSortDialogButton.SortType.BattleCost:
			return CardListView.SortType.BattleCost;
		case CardListSortDialogButton.SortType.HP:
			return CardListView.SortType.HP;
		case CardListSortDialogButton.SortType.Attack:
			return CardListView.SortType.Attack;
		case CardListSortDialogButton.SortType.Defense:
			return CardListView.SortType.Defense;
		case CardListSortDialogButton.SortType.Recover:
			return CardListView.SortType.Recover;
		case CardListSortDialogButton.SortType.Unison:
			return CardListView.SortType.Unison;
		case CardListSortDialogButton.SortType.Speed:
			return CardListView.SortType.Speed;
		// Any value without a case, such as an integer cast to the enum, falls back to sorting by
		// rarity.
		default:
			return CardListView.SortType.Rarity;
		}
	}
}
