/*
 * Dialog that shows one present's text. Its expansion button plays a sound and asks the scene to
 * open the box expansion without closing the dialog, and its close button plays a sound and
 * destroys it.
 */
using UnityEngine;

/// <summary>
/// キャラクターボックスがいっぱいで受け取れなかったときのダイアログ、ボックスの拡張を開ける
/// </summary>
public class PresentBoxCharacterOverDialog : MonoBehaviour
{
	[SerializeField] private UILabel presentLabel;

	private PresentBoxScene mScene;

	public void Init(PresentBoxScene scene, WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse.PresentList present)
	{
		mScene = scene;
		presentLabel.text = PresentBoxListView.GetPresentText(present.category, present.id, present.count);
	}

	/// <summary>
	/// 拡張から戻ったときのためにダイアログは残す、シーンを離れるときはシーンが破棄する
	/// </summary>
	public void OnClickExpansion()
	{
		SoundManager.Play(SoundID.SE_0002, false, 2);
		mScene.OpenExpansionScene();
	}

	public void OnClose()
	{
		SoundManager.Play(SoundID.SE_0003, false, 2);
		Destroy(gameObject);
	}
}
