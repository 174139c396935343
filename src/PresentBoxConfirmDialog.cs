/*
 * Dialog for one received present, looked up by id in the received list. Delete plays a sound and
 * hands the id to the scene, and OnClose destroys the dialog.
 */
using UnityEngine;

/// <summary>
/// 1件受け取ったあとのダイアログ、受け取ったプレゼントを履歴から削除できる
/// </summary>
public class PresentBoxConfirmDialog : MonoBehaviour
{
	[SerializeField] private UILabel presentLabel;

	private PresentBoxScene mScene;
	private string mId;

	public void Init(PresentBoxScene scene, string id)
	{
		mScene = scene;
		mId = id;
		var present = scene.Context.getUserPresentBoxResponse.received_present_list[id];
		presentLabel.text = PresentBoxListView.GetPresentText(present.category, present.id, present.count);
	}

	/// <summary>
	/// 削除が終わるとシーンがOnCloseを呼ぶ
	/// </summary>
	public void OnClickDelete()
	{
		SoundManager.Play(SoundID.SE_0002, false, 2);
		mScene.Delete(mId);
	}

	public void OnClose()
	{
		Destroy(gameObject);
	}
}
