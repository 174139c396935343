/*
 * Shows the startup notes, checks BootInited once per frame, and moves to TitleScene as soon as
 * BootScene sets it true.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 起動時の注意事項シーン
/// 起動処理が終わったらタイトルへ進む
/// </summary>
public class StartupNoteScene : MonoBehaviour
{
	/// <summary>
	/// BootSceneが起動処理の完了を知らせる
	/// </summary>
	public bool BootInited { get; set; }

	void Start()
	{
		StartCoroutine(WaitBootRoutine());
	}

	IEnumerator WaitBootRoutine()
	{
		while (!BootInited)
		{
			yield return null;
		}
		SceneManager.ChangeScene("TitleScene");
	}
}
