/*
 * Scene-independent UI singleton: a loading indicator and an input blocker, each kept on by a
 * counter of open disposable tokens, plus dialogs placed on an overlay layer. Awake must set
 * Instance before any static member is used. Dialogs are watched each frame and report closing
 * once destroyed or hidden. Update shows a percentage while a registered asset loader runs.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// 共通UI
/// ダイアログ、ローディング表示、入力ロックを全シーンに提供する
/// </summary>
public class CommonUI : MonoBehaviour
{
	/// <summary>
	/// ダイアログとフェードを載せるレイヤー
	/// </summary>
	public class OverlayLayer : MonoBehaviour
	{
		/// <summary>
		/// プレハブを子として生成する
		/// </summary>
		public GameObject AddChild(GameObject prefab, bool active)
		{
			// Children are spawned under the overlay so dialogs share its layer.
			var child = NGUITools.AddChild(gameObject, prefab);
			child.SetActive(active);
			return child;
		}

		public IEnumerable<GameObject> Children
		{
			get
			{
				foreach (Transform child in transform)
				{
					yield return child.gameObject;
				}
			}
		}
	}

	public static CommonUI Instance { get; private set; }

	public Header Header;
	public Footer Footer;
	public OverlayLayer Overlay;
	public UIWidget BlackCoverPrefab;
	[SerializeField]
	MessageDialog ErrorDialogPrefab;
	[SerializeField]
	GameObject LoadingIndicator;
	[SerializeField]
	GameObject InputBlocker;
	[SerializeField]
	UILabel LoadingProgress;

	/// <summary>
	/// 戻るボタン、ヘッダーにある
	/// </summary>
	public static BackButton BackButton
	{
		get { return Instance.Header.BackButton; }
	}

	int mLoadingCount;
	int mLockCount;
	AssetLoader mAssetLoader;

	void Awake()
	{
		Instance = this;
		// Survives scene loads so every scene finds the same Instance.
		DontDestroyOnLoad(gameObject);
		LoadingIndicator.SetActive(false);
		InputBlocker.SetActive(false);
		// ヘッダーとフッターは表示するシーンが出す
		Header.gameObject.SetActive(false);
		Footer.gameObject.SetActive(false);
	}

	/// <summary>
	/// Disposeまでローディング表示を出す、hideNavigationならその間ヘッダーとフッターを隠す
	/// </summary>
	public static IDisposable ShowLoadingIndicator(bool hideNavigation = true)
	{
		var ui = Instance;
		ui.mLoadingCount++;
		ui.LoadingIndicator.SetActive(true);
		// Visibility is captured now and restored on dispose; nested calls only come out right
		// when disposed in reverse order of creation.
		bool headerShown = ui.Header.gameObject.activeSelf;
		bool footerShown = ui.Footer.gameObject.activeSelf;
		if (hideNavigation)
		{
			ui.Header.gameObject.SetActive(false);
			ui.Footer.gameObject.SetActive(false);
		}
		return Disposable.Create(() =>
		{
			// The indicator stays on until every token is disposed; example: two tokens open,
			// disposing one leaves the count at 1 and the indicator shown.
			if (--ui.mLoadingCount == 0)
			{
				ui.LoadingIndicator.SetActive(false);
			}
			if (hideNavigation)
			{
				ui.Header.gameObject.SetActive(headerShown);
				ui.Footer.gameObject.SetActive(footerShown);
			}
		});
	}

	/// <summary>
	/// ローディング表示にアセットの読み込みの進み具合を出す
	/// </summary>
	public static void SetAssetLoaderToLoading(AssetLoader loader)
	{
		// Only one loader is tracked; a later call replaces the earlier one.
		Instance.mAssetLoader = loader;
	}

	void Update()
	{
		// ローディング表示中で読み込み中の間だけ出す
		var loading = LoadingIndicator.activeSelf && mAssetLoader != null && !mAssetLoader.isDone;
		LoadingProgress.gameObject.SetActive(loading);
		if (loading)
		{
			// Example: progress 0.456 gives 45.6, truncated to "45%".
			LoadingProgress.text = string.Format("{0}%", (int)(mAssetLoader.progress * 100));
		}
	}

	/// <summary>
	/// Disposeまで入力を受け付けない
	/// </summary>
	public static IDisposable UILock()
	{
		Instance.mLockCount++;
		Instance.InputBlocker.SetActive(true);
		return Disposable.Create(() =>
		{
			// Like the loading counter, the blocker lifts only when the last lock token is
			// disposed.
			if (--Instance.mLockCount == 0)
			{
				Instance.InputBlocker.SetActive(false);
			}
		});
	}

	/// <summary>
	/// ダイアログを開く、破棄か非表示で閉じたらonCloseを呼ぶ
	/// </summary>
	public static GameObject OpenDialog(GameObject prefab, Action onClose = null, bool isBlockInput = false)
	{
		var dialog = Instance.Overlay.AddChild(prefab, true);
		var lockToken = isBlockInput ? UILock() : null;
		// Skips frames while the dialog is alive and active, then First takes the first frame
		// after that, so the close handling runs once; destroying counts because a destroyed
		// object compares equal to null.
		Observable.EveryUpdate()
			.SkipWhile(_ => dialog != null && dialog.activeSelf)
			.First()
			.Subscribe(_ =>
			{
				if (lockToken != null)
				{
					// The input lock is lifted before onClose runs, so onClose can already accept
					// input.
					lockToken.Dispose();
				}
				if (onClose != null)
				{
					onClose();
				}
			});
		return dialog;
	}

	/// <summary>
	/// ボタンひとつのエラーダイアログを開く
	/// </summary>
	public static void OpenErrorDialog(string title, string ok_button, Action onok)
	{
		// Error dialogs always block input until they close.
		var dialog = OpenDialog(Instance.ErrorDialogPrefab.gameObject, null, true).GetComponent<MessageDialog>();
		dialog.SetMessage(title, string.Empty);
		dialog.AddButton(ok_button, onok, "bule");
	}
}
