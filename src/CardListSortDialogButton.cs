/*
 * A sort button that passes its Inspector-set SortType to the nearest CardListSortDialog among its
 * parents, found and cached on the first tap.
 */
using UnityEngine;

public class CardListSortDialogButton : MonoBehaviour
{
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
		Speed
	}

	private CardListSortDialog mDialog;

    /// <summary>
    /// ボタンを押したときに呼ばれるメソッドのパラメータ
    /// </summary>
	public SortType type;

	public CardListSortDialog GetDialog()
	{
		return mDialog ?? (mDialog = GetComponentInParent<CardListSortDialog>());
	}
	
	public void OnTap()
	{
		GetDialog().OnTapSortButton(type);
	}
}
