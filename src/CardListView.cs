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
}
