using System;
using System.Collections;
using Partytrack;
using SmartBeat;
using UniRx;
using UnityEngine;
using WebAPI.Gen;

/// <summary>
/// ブートシーン
/// ゲームの起動処理を行います
/// </summary>
public class BootScene : MonoBehaviour
{
	// アプリケーション情報(Inspector上で設定)
	public AppInfo appInfo = null;

	// ゲームの起動処理
	void Awake()
	{
		// The server paths must be set before Boot, because the version check calls the API.
		AppInfo.info = appInfo;
		WebAPI.WebAPIConf.ServerPath = appInfo.APIServer;
		WebAPI.WebAPIConf.StorageServerPath = appInfo.S3Server;
#if UNITY_EDITOR || UNITY_DEBUG || BUILD_TYPE_DEBUG || BUILD_TYPE_DEVELOPMENT
		// 開発ビルドはデバッグ起動メニューで接続先などを選んでから起動する
		if (Debug.isDebugBuild)
		{
			DebugBootMenuScene.Open(Boot);
			return;
		}
#endif
		Boot();
	}

	/// <summary>
	/// ゲームの起動処理を開始
	/// </summary>
	void Boot()
	{
		// アプリケーション情報をデバッグ出力
		Debug.Log(string.Format("Version={0}", appInfo.version));

		// ゲームの起動処理を開始
		MainThreadDispatcher.StartCoroutine(BootRoutine());
	}

	/// <summary>
	/// ゲームの起動処理
	/// </summary>
	IEnumerator BootRoutine()
	{
		// notesシーンを表示
		yield return Application.LoadLevelAdditiveAsync("StartupNotesScene");
		// This lookup must follow the notes scene load; the handle is used at the end to report
		// that boot has finished.
		var noteScene = GameObject.FindObjectOfType<StartupNoteScene>();

		// SmartBeat初期化シーンを追加
		yield return Application.LoadLevelAdditiveAsync("SmartBeat");

		// 通知管理シーンを追加
		yield return Application.LoadLevelAdditiveAsync("NotificationManager");

		// 共通UIシーンを追加
		yield return Application.LoadLevelAdditiveAsync("CommonUI");

		// サウンドマネージャーの起動を待つ
		yield return SoundManager.Ready().ToLazyTask().Start();

		bool redirectReviewServer = false;
		using (CommonUI.ShowLoadingIndicator(false))
		{
			bool checkDone = false;
			// The version check is retried every second until it succeeds, so boot never continues
			// without a server answer.
			while (true != checkDone)
			{
				// アプリケーションのプラットフォーム
				int platform_type = (Application.platform == RuntimePlatform.Android) ? 0
					: (Application.platform == RuntimePlatform.IPhonePlayer) ? 1
					: 2;
				// アプリケーションのバージョンに対応するクライアントサーバーの取得API
				var api = new CheckGameVersion(appInfo.version, platform_type);
				api.Call();
				// 完了までスルー
				while (!api.isDone)
					yield return null;
				// 成功したかに応じて処理を分ける
				if (null == api.error)
				{
					Debug.Log(string.Format("CheckGameVersion result url={0}, path={1}", api.result.url, api.result.path));
					// アドレスが取得できた(黙認版アプリ)
					if (false == string.IsNullOrEmpty(api.result.url) && api.result.url.StartsWith("ht"))
					{
						redirectReviewServer = true;
						WebAPI.WebAPIConf.ServerPath = api.result.url.TrimEnd('/');
						WebAPI.WebAPIConf.StorageServerPath = api.result.path.TrimEnd('/');
					}
					checkDone = true;
				}
				else
				{
					yield return new WaitForSeconds(1);
				}
			}
		}

		// Crash reports are tagged with the server environment and details of the device.
		if (redirectReviewServer)
			SmartBeat.SmartBeat.addExtraData("Enviroment", "REVIEW");
		else
			SmartBeat.SmartBeat.addExtraData("Enviroment", "RELEASE");

		SmartBeat.SmartBeat.addExtraData("Application.genuine", Application.genuine.ToString());
		SmartBeat.SmartBeat.addExtraData("SystemInfo.deviceModel", SystemInfo.deviceModel);
		SmartBeat.SmartBeat.addExtraData("SystemInfo.systemMemorySize", SystemInfo.systemMemorySize.ToString());
		SmartBeat.SmartBeat.addExtraData("SystemInfo.graphicsDeviceName", SystemInfo.graphicsDeviceName);
		SmartBeat.SmartBeat.addExtraData("SystemInfo.graphicsDeviceVersion", SystemInfo.graphicsDeviceVersion);
		SmartBeat.SmartBeat.addExtraData("SystemInfo.graphicsMemorySize", SystemInfo.graphicsMemorySize.ToString());
		SmartBeat.SmartBeat.addExtraData("SystemInfo.supportedRenderTargetCount", SystemInfo.supportedRenderTargetCount.ToString());
		// Partytrack starts only on the release server.
		if (!redirectReviewServer)
		{
			Debug.Log("[android]Partytrack.start");
			Partytrack.Partytrack.start(0, "PARTYTRACK_APP_KEY");
		}

		// シーンの初期化が終わった
		noteScene.BootInited = true;
	}
}
