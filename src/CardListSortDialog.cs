/*
 * Sort dialog. Open shows a dialog through CommonUI and stores the callback on the component that
 * call returns. A sort-button tap sorts the card list view found in the scene, calls and clears
 * the callback, and hides the dialog.
 */
using UnityEngine;

public class CardListSortDialog : MonoBehaviour
{
	private CardListView mView;
	private System.Action<CardListSortDialogButton.SortType> closeCallback;

	public CardListView GetView()
	{
		// Looked up once, then cached.
		return mView ?? (mView = GameObject.FindObjectOfType<CardListView>());
	}
	
	/// <summary>
	/// SortDialog表示
	/// </summary>
	/// <param name="callback">閉じる時に呼ばれるコールバック</param>
	public void Open(System.Action<CardListSortDialogButton.SortType> callback)
	{
		CardListSortDialog dialog = CommonUI.OpenDialog(gameObject, null, true).GetComponent<CardListSortDialog>();
		// The callback is stored on the returned dialog, which may not be this instance.
		dialog.closeCallback = callback;
	}
	
	/// <summary>
	/// ソートボタン押下通知
	/// </summary>
	/// <param name="type">タイプ</param>
	public void OnTapSortButton(CardListSortDialogButton.SortType type)
	{
		var sortType = type.GetSortType();
		GetView().Sort(sortType);
		if (null != closeCallback)
		{
			closeCallback(type);
		}
		// Cleared so that a later tap cannot call it again.
		closeCallback = null;
		gameObject.SetActive(false);
	}
}
