/*
 * Each sort button carries one serialized SortType and forwards it on tap to the nearest sort
 * dialog among its parents, which is looked up once and cached.
 */
using UnityEngine;

/// <summary>
/// カード一覧画面のソートボタン挙動
/// </summary>
public class CollectionListSortDialogButton : MonoBehaviour
{
	/// <summary>
	/// ソートボタン
	/// </summary>
	public enum SortType
	{
		ID			=0,
		Rarity		,
		Unison		,
		Attribute	,
		Type		,
		Tribe		,
		TeamCost	,
		BattleCost	,
		HP			,
		Attack		,
		Defense		,
		Recover		,
		Speed		,
	}

	public SortType type;

	private CollectionListSortDialog mDialog;
	public CollectionListSortDialog GetDialog()
	{
		return mDialog ?? (mDialog = GetComponentInParent<CollectionListSortDialog>());
	}

	public void OnTap()
	{
		GetDialog().OnTapSortButton(type);
	}
}
