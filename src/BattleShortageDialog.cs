/*
 * Dialog with a cancel action that plays a sound and destroys the dialog.
 */
using UnityEngine;

/// <summary>
/// コンティニューの鬼呪石が足りない時のダイアログ
/// </summary>
public class BattleShortageDialog : MonoBehaviour
{
	/// <summary>石購入画面を開いている間に止めるバトルのカメラ</summary>
	GameObject[] mBattleCameras;

	public void Init(GameObject[] battleCameras)
	{
		// Stores the cameras passed in; the shown methods do not use them yet.
		mBattleCameras = battleCameras;
	}

	public void OnClickCancel()
	{
		SoundManager.Play(SoundID.SE_0003, false, 2);
		Destroy(gameObject);
	}
}
