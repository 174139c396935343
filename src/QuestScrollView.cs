/*
 * Fills a grid with max instances of a prefab under this object, then re-lays them out and resets
 * the scroll. Delete destroys every child one by one from index 0.
 */
using UnityEngine;

/// <summary>
/// クエストに表示されるスクロールビュー
/// </summary>
[RequireComponent(typeof(UIGrid))]
[RequireComponent(typeof(UIScrollView))]
public class QuestScrollView : MonoBehaviour {

	private UIGrid mGrid;
	private UIScrollView mScrollView;
	private GameObject[] mChilds;

	public GameObject[] childs
	{
		get {
			return mChilds;
		}
	}

	/// <summary>	
	/// ヌルの子供を入れていっぱい生成する
	/// </summary>
	public GameObject[] Create(GameObject prefab, int max) {

		mChilds = new GameObject[max];

		for (int i=0; i<max; i++)
		{
			mChilds[i] = (GameObject)Instantiate(prefab);
			mChilds [i].transform.parent = transform;
			// Scale is reset to one after reparenting, because assigning parent this way keeps the
			// world scale.
			mChilds [i].transform.localScale = Vector3.one;
		}

		mGrid.Reposition ();
		mScrollView.ResetPosition ();
		
		return mChilds;
	}

	/// <summary>
	/// 削除する
	/// </summary>
	public void Delete () {

		// The count is read once, and child 0 is detached on each pass so the next child moves to
		// index 0.
		for (int i = transform.childCount, j = 0; j < i; j++)
		{
			var child = transform.GetChild(0);
			child.parent = null;
			Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake () {
		mGrid = GetComponent<UIGrid>();
		mScrollView = GetComponent<UIScrollView>();
	}
}
