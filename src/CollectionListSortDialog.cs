/*
 * Open registers a one-shot callback on the dialog instance that CommonUI returns. A sort button
 * tap then sorts the list view found in the scene, hides the dialog, and fires and clears the
 * callback.
 */
using UnityEngine;

/// <summary>
/// カード一覧画面 左上の「ソート」ボタンで出てくるダイアログ内の管理
/// </summary>
public class CollectionListSortDialog : MonoBehaviour
{
	private CollectionListView mView;

	/// <summary>
	/// 一覧を管理しているオブジェクトを持ってくる
	/// </summary>
	public CollectionListView GetView()
	{
		return mView ?? (mView = FindObjectOfType<CollectionListView>());
	}

	// 閉じる様処理を差し込む用
	private System.Action<CollectionListSortDialogButton.SortType> closeCallback = null;

	/// <summary>
	/// ソートダイアログを開く
	/// </summary>
	public void Open(System.Action<CollectionListSortDialogButton.SortType> callback)
	{
		var instance = CommonUI.OpenDialog(gameObject, null, true).GetComponent<CollectionListSortDialog>();
		instance.closeCallback = callback;
	}

	/// <summary>
	/// ソートボタンをタップ
	/// </summary>
	public void OnTapSortButton(CollectionListSortDialogButton.SortType type)
	{
		var comparison = type.GetComparison();
		// A type with no comparison does nothing, so the dialog stays open and keeps its callback.
		if (comparison == null) return;

		GetView().Sort(comparison);

		gameObject.SetActive(false);

		if (closeCallback != null)
		{
			closeCallback(type);
		}
		closeCallback = null;
	}
}
