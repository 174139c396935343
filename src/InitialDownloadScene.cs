/*
 * Init starts a download coroutine and returns at once. The coroutine runs the talk scene's
 * preload under a loading indicator, sends the download finish flag, and then moves to the scene
 * the tutorial is in. An error at either step goes to the error handler and stops the coroutine
 * there.
 */
using System.Collections;
using UniRx;
using UnityEngine;

/// <summary>
/// 初回ダウンロードシーン
/// プロローグで使うバンドルをダウンロードしてキャッシュに入れ、チュートリアルの続きへ
/// </summary>
public class InitialDownloadScene : MonoBehaviour, IScene<InitialDownloadSceneContext>
{
	/// <summary>
	/// Nothing is kept from the context.
	/// </summary>
	public void SetContext(InitialDownloadSceneContext context)
	{
	}

	public IEnumerator Init()
	{
		StartCoroutine(DownloadRoutine());
		yield break;
	}

	public IEnumerator Unload()
	{
		yield break;
	}

	public IEnumerator Dispose()
	{
		yield break;
	}

	IEnumerator DownloadRoutine()
	{
		// プロローグの読み込みと同じものを読む、進み具合はローディング表示に出る
		var download = Observable.FromCoroutine(() => new TalkSceneContext().PreLoad()).ToLazyTask();
		using (CommonUI.ShowLoadingIndicator())
		{
			yield return download.Start();
		}
		if (download.Exception != null)
		{
			SceneManager.ErrorHandler(download.Exception);
			yield break;
		}
		var finish = TutorialController.SendFinishFlag(TutorialFlag.Download).ToLazyTask();
		yield return finish.Start();
		if (finish.Exception != null)
		{
			SceneManager.ErrorHandler(finish.Exception);
			yield break;
		}
		// 続きはチュートリアルの進み具合とコンテキストが決める
		TutorialController.SendToInProgressScene();
	}

	GameObject IScene.gameObject
	{
		get { return gameObject; }
	}
}
