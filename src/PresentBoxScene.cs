/*
 * Runs the present box screen, which shows pending presents and received history in two list views
 * and lets the player receive or delete one present or all of them. Every server action is a
 * coroutine run under a loading indicator and a UI lock. SendPresentManager calls the
 * PresentManager API and stores its response. For receives, ReloadPlayerData then refreshes player
 * info. SendGetUserPresentBox then turns the stored response into the context's present data,
 * reloads icon assets and redraws the lists, badge and buttons. The shared isError flag carries a
 * failure from one step to the next, so the later steps are skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

/// <summary>プレゼントボックス</summary>
public class PresentBoxScene : MonoBehaviour, IScene<PresentBoxSceneeContext>
{
	#region Constant
	/// <summary>
	/// Passed to each list view's Init and to SetViewMode: 0 shows the pending list and the
	/// receive-all button, 1 shows the history list.
	/// </summary>
	public const int VIEWMODE_RECEIVE = 0;
	public const int VIEWMODE_HISTORY = 1;

	/// <summary>
	/// Matched against the category field of present entries to choose names, units and icons in
	/// the Utility helpers. Only character and item entries get per-id icons from master data; the
	/// others use setting-param icons.
	/// </summary>
	public const int CATEGORY_STONE = 1;
	public const int CATEGORY_MEDAL = 2;
	public const int CATEGORY_CHARACTER = 3;
	public const int CATEGORY_ITEM = 4;
	public const int CATEGORY_GOLD = 5;
	public const int CATEGORY_CHARACTER_EXP = 6;
	#endregion

	#region SerializeField
	/// <summary>
	/// Pending-present list placed in the scene; historyView is cloned from it in Init.
	/// </summary>
	[SerializeField] private PresentBoxListView listView;
	[SerializeField] private UISprite receiveTab;
	[SerializeField] private UISprite historyTab;
	[SerializeField] private PresentBoxConfirmDialog confirmDialogPrefab;
	[SerializeField] private PresentBoxReceivedDialog receivedDialogPrefab;
	[SerializeField] private GameObject deleteConfirmDialogPrefab;
	[SerializeField] private GameObject receiveErrorDialogPrefab;
	[SerializeField] private PresentBoxCharacterOverDialog characterOverDialogPrefab;
	[SerializeField] private UIButton receiveAllButton;
	[SerializeField] private UIButton deleteAllButton;
	[SerializeField] private UILabel receiveLabel;
	[SerializeField] private UILabel historyLabel;
	[SerializeField] private GameObject badge;
	[SerializeField] private UILabel badgeLabel;
	#endregion

	#region Contextから参照するもの
	/// <summary>
	/// Set by OpenScene before Init runs, because Init, the badge and the buttons read
	/// getUserPresentBoxResponse from it. Its assets loader is replaced on every reload and
	/// released in Dispose.
	/// </summary>
	private PresentBoxSceneeContext mContext;
	public PresentBoxSceneeContext Context
	{
		get { return mContext; }
	}

	public void SetContext(PresentBoxSceneeContext context)
	{
		mContext = context;
	}

	#endregion

	#region Field
	private PresentBoxListView historyView;
	private PresentBoxConfirmDialog confirmDialog;
	private PresentBoxReceivedDialog receivedDialog;
	private GameObject deleteConfirmDialog;
	private GameObject receiveErrorDialog;
	private PresentBoxCharacterOverDialog characterOverDialog;
	/// <summary>
	/// Captured in Init so SetEnabledButton can put them back after a disable has swapped in
	/// disabledSprite.
	/// </summary>
	private string receiveAllButtonNormalSprite;
	private string receiveAllButtonPressedSprite;
	/// <summary>
	/// Result of the latest PresentManager call. SendGetUserPresentBox rebuilds the context from
	/// it, and OpenReceivedDialog shows its result. A failed call leaves the previous value in
	/// place.
	/// </summary>
	private WebAPI.Gen.PresentManager.PresentManagerResponse response;
	/// <summary>
	/// Shared across the send coroutines and reset at the start of each one. SendPresentManager and
	/// ReloadPlayerData set it on failure, and callers check it after each step.
	/// </summary>
	private bool isError;
	private int viewMode;
	#endregion

	#region Initialize
	public IEnumerator Init()
	{
		// Clones the receive list as a sibling at the same local position, so the two tabs overlay
		// each other and only visibility switches between them.
		historyView = NGUITools.AddChild(listView.transform.parent.gameObject, listView.gameObject).GetComponent<PresentBoxListView>();
		historyView.transform.localPosition = listView.transform.localPosition;
		historyView.Init(this, VIEWMODE_HISTORY);
		listView.Init(this, VIEWMODE_RECEIVE);
		// Must come after the clone, because SetViewMode toggles historyView.
		SetViewMode(VIEWMODE_RECEIVE);
		SetBadgeNum();
		// Read before SetActiveAllButtons. With a present count of 0 that call replaces
		// normalSprite with disabledSprite, so reading afterwards would store the disabled sprite.
		receiveAllButtonNormalSprite = receiveAllButton.normalSprite;
		receiveAllButtonPressedSprite = receiveAllButton.pressedSprite;
		SetActiveAllButtons();
		CommonUI.BackButton.AddCallback(OnTapBack, true);
		yield break;
	}
	#endregion

	#region Dispose
	/// <summary>
	/// Refreshes Card and Item player info behind a loading indicator and rethrows any task
	/// exception, so the coroutine running Unload ends with that error.
	/// </summary>
	public IEnumerator Unload()
	{
		using (CommonUI.ShowLoadingIndicator())
		{
			var task =
				PlayerDataManager.GetInfo(
					PlayerDataManager.InfoKey.Card,
					PlayerDataManager.InfoKey.Item
				).ToLazyTask();
			yield return task.Start();

			if (task.Exception != null)
			{
				throw task.Exception;
			}

		}
		yield break;
	}

	/// <summary>
	/// Destroys the character-over dialog if one was opened and releases the icon assets loaded by
	/// ReloadThumnail.
	/// </summary>
	public IEnumerator Dispose()
	{
		if (characterOverDialog != null)
		{
			Destroy(characterOverDialog.gameObject);
		}

		if (mContext.assets != null)
		{
			mContext.assets.Dispose();
		}
		yield break;
	}
	#endregion
	
	#region Action

	/// <summary>
	/// Passes a new, empty context to OpenScene, which runs its PreLoad before loading the scene
	/// additively.
	/// </summary>
	public static void Open()
	{
		OpenScene<PresentBoxSceneeContext, PresentBoxScene>(
			"PresentBoxScene",
			new PresentBoxSceneeContext()
		);
	}

	public void OnTapBack()
	{
		SoundManager.Play(SoundID.SE_0003, false, 2);
		GoBack();
	}

	public void GoBack()
	{
		SceneManager.ChangeScene<MypageSceneContext>("MypageScene", new MypageSceneContext(), false);
	}

	/// <summary>
	/// Opens the expansion screen with empty completion callbacks and attaches it under this
	/// scene's root transform.
	/// </summary>
	public void OpenExpansionScene()
	{
		CharacterBoxExpansionScene.Open(
			 () => {}
			,() => {}
			,transform.root
		);
	}

	/// <summary>
	/// The dialog is kept in a field so SendPresentManagerDelete can close it after a successful
	/// delete.
	/// </summary>
	public void OpenConfirmDialog(string id)
	{
		SoundManager.Play(SoundID.SE_0004, false, 2);
		confirmDialog = CommonUI.OpenDialog(confirmDialogPrefab.gameObject, null, true).GetComponent<PresentBoxConfirmDialog>();
		confirmDialog.Init(this, id);
	}

	public void OpenReceivedDialog()
	{
		SoundManager.Play(SoundID.SE_0004, false, 2);
		receivedDialog = CommonUI.OpenDialog(receivedDialogPrefab.gameObject, null, true).GetComponent<PresentBoxReceivedDialog>();
		// Reads response.result from the last PresentManager call, so this is only meaningful
		// right after a successful receive-all.
		receivedDialog.Init(this, this.response.result);
	}
	#endregion
	#region Callback
	public void OnClickReceiveAll()
	{
		//所持数0であればボタンが押されないようにする
		if (mContext.getUserPresentBoxResponse.present_list.Count == 0)
		{
			SoundManager.Play(SoundID.SE_0007, false, 2);
			return;
		}

		SoundManager.Play(SoundID.SE_0002, false, 2);
		StartCoroutine(SendPresentManagerReceiveAll());
	}

	public void OnClickDeleteAll()
	{
		// An empty history returns silently, without the sound the receive-all path plays.
		if (mContext.getUserPresentBoxResponse.received_present_list.Count == 0)
		{
			return;
		}

		SoundManager.Play(SoundID.SE_0004, false, 2);
		deleteConfirmDialog = CommonUI.OpenDialog(deleteConfirmDialogPrefab, null, true);
	}

	/// <summary>
	/// Called from the delete-all confirm dialog. That dialog is destroyed only when
	/// SendPresentManagerDeleteAll succeeds, so it stays open on failure.
	/// </summary>
	public void OnClickDeleteConfirm()
	{
		SoundManager.Play(SoundID.SE_0002, false, 2);
		StartCoroutine(SendPresentManagerDeleteAll());
	}

	public void OnClickDeleteCancel()
	{
		SoundManager.Play(SoundID.SE_0003, false, 2);
		Destroy(deleteConfirmDialog);
	}
	
	/// <summary>
	/// Looks the present up in present_list by the id's string form. Character presents get a
	/// dialog built from the entry; every other category gets the generic receive error dialog.
	/// </summary>
	private void OpenLimitOverDialog(int id)
	{
		SoundManager.Play(SoundID.SE_0004, false, 2);
		WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse.PresentList presentInfo = null;
		mContext.getUserPresentBoxResponse.present_list.TryGetValue(id.ToString(), out presentInfo);

		if (presentInfo.category == CATEGORY_CHARACTER)
		{
			characterOverDialog = CommonUI.OpenDialog(characterOverDialogPrefab.gameObject, null, true).GetComponent<PresentBoxCharacterOverDialog>();
			characterOverDialog.Init(this, presentInfo);
		}
		else
		{
			receiveErrorDialog = CommonUI.OpenDialog(receiveErrorDialogPrefab, null, true);
		}
	}

	public void OnClickCloseErrorDialog()
	{
		SoundManager.Play(SoundID.SE_0002, false, 2);
		Destroy(receiveErrorDialog);
	}
	#endregion

	#region UpdateView

	/// <summary>
	/// Both lists are reloaded whatever tab is visible, so switching tabs never shows stale data.
	/// </summary>
	private void UpdateListView()
	{
		historyView.Reload();
		listView.Reload();
	}

	/// <summary>
	/// Releases the previous loader first, then queues character, item and category icons for every
	/// present. The coroutine polls isDone once per frame until loading finishes.
	/// </summary>
	private IEnumerator ReloadThumnail()
	{
		if (mContext.assets != null)
		{
			mContext.assets.Dispose();
		}

		mContext.assets = new AssetLoader();
		mContext.assets.Add(GetIconPaths(mContext.getUserPresentBoxResponse).ToArray());
		mContext.assets.Add(GetItemIconPaths(mContext.getUserPresentBoxResponse).ToArray());
		mContext.assets.Add(GetCategoryIconPaths(mContext.getUserPresentBoxResponse).ToArray());
		mContext.assets.Load();
		while (!mContext.assets.isDone)
		{
			yield return null;
		}
	}
	#region ThumnailUtil
	/// <summary>
	/// Gathers character ids from both pending and received lists. The HashSet removes duplicates,
	/// so a card present in both lists, or three times, produces one icon path.
	/// </summary>
	public static List<string> GetIconPaths(WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse response)
	{
		HashSet<int> ids = new HashSet<int>();
		foreach (WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse.PresentList item in response.present_list.Values)
		{
			if (item.category != CATEGORY_CHARACTER)
			{
				continue;
			}
			ids.Add(item.id);
		}

		foreach (WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse.ReceivedPresentList item in response.received_present_list.Values)
		{
			if (item.category != CATEGORY_CHARACTER)
			{
				continue;
			}
			ids.Add(item.id);
		}

		List<string> paths = new List<string>();
		foreach (int id in ids)
		{
			paths.Add(MasterData.Get<Data.Gen.MstCardInfo>(id.ToString()).GetIconPath());
		}
		return paths;
	}

	/// <summary>
	/// Same collection as GetIconPaths, for item ids, with paths taken from the item master.
	/// </summary>
	public static List<string> GetItemIconPaths(WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse response)
	{
		HashSet<int> ids = new HashSet<int>();
		foreach (WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse.PresentList item in response.present_list.Values)
		{
			if (item.category != CATEGORY_ITEM)
			{
				continue;
			}
			ids.Add(item.id);
		}

		foreach (WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse.ReceivedPresentList item in response.received_present_list.Values)
		{
			if (item.category != CATEGORY_ITEM)
			{
				continue;
			}
			ids.Add(item.id);
		}

		List<string> paths = new List<string>();
		foreach (int id in ids)
		{
			paths.Add(MasterData.Get<Data.Gen.MstItem>(id.ToString()).GetIconPath());
		}
		return paths;
	}

	/// <summary>
	/// Gathers the distinct categories in both lists. Categories without a category icon, such as
	/// character, item or unknown values, return an empty path and are skipped.
	/// </summary>
	public static List<string> GetCategoryIconPaths(WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse response)
	{
		HashSet<int> categorys = new HashSet<int>();
		foreach (WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse.PresentList item in response.present_list.Values)
		{
			categorys.Add(item.category);
		}

		foreach (WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse.ReceivedPresentList item in response.received_present_list.Values)
		{
			categorys.Add(item.category);
		}

		List<string> paths = new List<string>();
		foreach (int category in categorys)
		{
			string path = GetCategoryIconPath(category);

			if (string.IsNullOrEmpty(path))
			{
				continue;
			}

			paths.Add(path);
		}
		return paths;
	}
	#endregion

	/// <summary>
	/// The badge is hidden when the count is 0, but its label is still written.
	/// </summary>
	private void SetBadgeNum()
	{
		int presentCount = mContext.getUserPresentBoxResponse.present_count;
		badge.SetActive(presentCount > 0);
		badgeLabel.text = presentCount.ToString();
	}

	/// <summary>
	/// Only the receive-all button is toggled here; deleteAll keeps its look, and OnClickDeleteAll
	/// checks the history count itself.
	/// </summary>
	private void SetActiveAllButtons()
	{
		int presentCount = mContext.getUserPresentBoxResponse.present_count;
		SetEnabledButton(receiveAllButton, presentCount > 0, receiveAllButtonNormalSprite, receiveAllButtonPressedSprite);
	}

	/// <summary>
	/// Tints the button and every child widget, inactive ones included because of the true
	/// argument. It also swaps in the disabled sprites, or restores the saved ones when b is true.
	/// </summary>
	private void SetEnabledButton(UIButton button, bool b, string normalSprite, string pressedSprite)
	{
		button.GetComponent<UIWidget>().color = b ? Color.white : button.disabledColor;
		button.normalSprite = b ? normalSprite : button.disabledSprite;
		button.pressedSprite = b ? pressedSprite : button.disabledSprite;

		foreach (UIWidget child in button.GetComponentsInChildren<UIWidget>(true))
		{
			child.color = b ? Color.white : button.disabledColor;
		}
	}
	#endregion

	#region API
	#region Receive
	public void Receive(string id)
	{
		StartCoroutine(SendPresentManagerReceive(id));
	}

	/// <summary>
	/// Order is receive, then player refresh, then box rebuild. On every path the lock is released
	/// before returning or opening the confirm dialog, while the loading indicator closes when the
	/// using block ends.
	/// </summary>
	private IEnumerator SendPresentManagerReceive(string id)
	{
		#region StartLoading
		using(CommonUI.ShowLoadingIndicator())
		{
		#endregion

			isError = false;

			var lockToken = CommonUI.UILock();

			#region PresentRecieve
			// int.Parse throws if id is not numeric, and that happens before any request is sent.
			yield return StartCoroutine(SendPresentManager((int)PresentManagerMode.RECEIVE, int.Parse(id)));
			if (isError)
			{
				lockToken.Dispose();
				yield break;
			}
			#endregion

			#region ReloadPlayerData
			yield return StartCoroutine(ReloadPlayerData());
			if (isError)
			{
				lockToken.Dispose();
				yield break;
			}
			#endregion

			#region GetUserPresentBox
			yield return StartCoroutine(SendGetUserPresentBox());
			#endregion

			lockToken.Dispose();

			#region FinishLoading
			if (!isError)
			{
				OpenConfirmDialog(id.ToString());
			}

		}
		#endregion
	}

	/// <summary>
	/// Same sequence as SendPresentManagerReceive, with no id. On success it opens the received
	/// dialog, which reads the stored response.
	/// </summary>
	private IEnumerator SendPresentManagerReceiveAll()
	{
		#region StartLoading
		using(CommonUI.ShowLoadingIndicator())
		{
		#endregion
			isError = false;

			var lockToken = CommonUI.UILock();
			#region PresentRecieveAll
			yield return StartCoroutine(SendPresentManager((int)PresentManagerMode.RECEIVE_ALL));
			if (isError)
			{
				lockToken.Dispose();
				yield break;
			}
			#endregion

			#region ReloadPlayerData
			yield return StartCoroutine(ReloadPlayerData());
			if (isError)
			{
				lockToken.Dispose();
				yield break;
			}
			#endregion

			#region GetUserPresentBox
			yield return StartCoroutine(SendGetUserPresentBox());
			#endregion

			lockToken.Dispose();

			#region FinishLoading
			if (!isError)
			{
				OpenReceivedDialog();
			}
		}
		#endregion
	}
	#endregion

	#region Delete
	public void Delete(string id)
	{
		StartCoroutine(SendPresentManagerDelete(id));
	}
	
	/// <summary>
	/// A delete skips the player refresh because player data is not affected. On success it closes
	/// the confirm dialog opened by OpenConfirmDialog.
	/// </summary>
	private IEnumerator SendPresentManagerDelete(string id)
	{
		#region StartLoading
		using(CommonUI.ShowLoadingIndicator())
		{
		#endregion
			isError = false;

			var lockToken = CommonUI.UILock();
			#region PresentDelete
			yield return StartCoroutine(SendPresentManager((int)PresentManagerMode.DELETE, int.Parse(id)));
			if (isError)
			{
				lockToken.Dispose();
				yield break;
			}
			#endregion

			#region GetUserPresentBox
			yield return StartCoroutine(SendGetUserPresentBox());
			#endregion

			lockToken.Dispose();

			#region FinishLoading
			if (!isError)
			{
				confirmDialog.OnClose();
			}
		}
		#endregion
	}

	/// <summary>
	/// Runs delete-all and rebuilds the box. The confirm dialog is destroyed only on success.
	/// </summary>
	private IEnumerator SendPresentManagerDeleteAll()
	{
		#region StartLoading
		using(CommonUI.ShowLoadingIndicator())
		{
		#endregion
			isError = false;

			var lockToken = CommonUI.UILock();
			#region PresentDelete
			yield return StartCoroutine(SendPresentManager((int)PresentManagerMode.DELETE_ALL));
			if (isError)
			{
				lockToken.Dispose();
				yield break;
			}
			#endregion

			#region GetUserPresentBox
			yield return StartCoroutine(SendGetUserPresentBox());
			#endregion

			lockToken.Dispose();

			#region FinishLoading
			if (!isError)
			{
				Destroy(deleteConfirmDialog);
			}
		}
		#endregion
	}
	#endregion

	/// <summary>
	/// id defaults to 0 for the all-variants. The call is polled once per frame. An API error is
	/// logged, passed to SceneManager.ErrorHandler and flagged, and response stays as it was.
	/// </summary>
	private IEnumerator SendPresentManager(int mode, int id = 0)
	{
		WebAPI.Gen.PresentManager api = new WebAPI.Gen.PresentManager(mode, id);
		api.Call();

		while (!api.isDone)
		{
			yield return null;
		}

		if (api.error != null)
		{
			Debug.Log("[ERROR]" + api.error);
			SceneManager.ErrorHandler(api.error);
			isError = true;
			yield break;
		}

		// Stored before the limit check, so a receive rejected for the limit still updates the box
		// contents.
		response = api.result;

		//受け取りに失敗した場合の処理
		if (mode == (int)PresentManagerMode.RECEIVE && response.result.recieve_limit == (int)AdmissionStatus.Failure)
		{
			OpenLimitOverDialog(id);
			isError = true;
			yield break;
		}
	}

	/// <summary>
	/// Depends on response from a successful SendPresentManager. It waits for the thumbnails to
	/// finish loading before reloading the lists, badge and buttons.
	/// </summary>
	private IEnumerator SendGetUserPresentBox()
	{
		mContext.getUserPresentBoxResponse = ToGetUserPresentBoxResponse(response);

		yield return StartCoroutine(ReloadThumnail());
		UpdateListView();
		SetBadgeNum();
		SetActiveAllButtons();
	}

	/// <summary>
	/// Refreshes only Player info. A failure is logged and flagged but, unlike SendPresentManager,
	/// not passed to SceneManager.ErrorHandler.
	/// </summary>
	private IEnumerator ReloadPlayerData()
	{
		var task = PlayerDataManager.GetInfo(PlayerDataManager.InfoKey.Player).ToAsyncTask();
		while (!task.isDone)
		{
			yield return null;
		}

		if (task.error != null)
		{
			Debug.Log("[ERROR]" + task.error);
			isError = true;
			yield break;
		}
	}

	#endregion

	#region change viewmode
	/// <summary>
	/// Every visibility toggle and tab sprite is driven by the one mode value, and viewMode records
	/// it for the tab click checks.
	/// </summary>
	private void SetViewMode(int mode)
	{
		listView.gameObject.SetActive(mode == VIEWMODE_RECEIVE);
		historyView.gameObject.SetActive(mode == VIEWMODE_HISTORY);
		receiveAllButton.gameObject.SetActive(mode == VIEWMODE_RECEIVE);
		receiveLabel.gameObject.SetActive(mode == VIEWMODE_RECEIVE);
		historyLabel.gameObject.SetActive(mode == VIEWMODE_HISTORY);

		SetSelectedTab(receiveTab, mode == (int)PresentBoxScene.VIEWMODE_RECEIVE);
		SetSelectedTab(historyTab, mode == (int)PresentBoxScene.VIEWMODE_HISTORY);

		viewMode = mode;
	}

	public void OnClickReceiveTab()
	{
		// The tab sound plays even when this tab is already selected; only the mode switch is
		// skipped.
		SoundManager.Play(SoundID.SE_0015, false, 2);

		if (viewMode == VIEWMODE_RECEIVE)
		{
			return;
		}

		SetViewMode(VIEWMODE_RECEIVE);
	}

	public void OnClickHistoryTab()
	{
		SoundManager.Play(SoundID.SE_0015, false, 2);

		if (viewMode == VIEWMODE_HISTORY)
		{
			return;
		}

		SetViewMode(VIEWMODE_HISTORY);
	}

	private static void SetSelectedTab(UISprite sprite, bool b)
	{
		sprite.spriteName = b ? "presentbox_tab_on" : "presentbox_tab";
	}
	#endregion

	#region Mechanism
	/// <summary>
	/// Locks the UI, runs the context's PreLoad if there is a context, loads the scene additively,
	/// finds the TScene instance and hands it the context. It then starts Init without waiting for
	/// it. The lock is released in Finally on success and on error; errors go to
	/// SceneManager.ErrorHandler.
	/// </summary>
	static void OpenScene<TContext, TScene>(string nextScene, TContext context)
		where TContext : ISceneContext
		where TScene : MonoBehaviour, IScene<TContext>
	{
		var lockToken = CommonUI.UILock();

		Observable.Return(Unit.Default)
		.SelectMany(_ =>
			// シーンに渡すデータがあるときは先にシーンを初期化する
			context != null ? context.PreLoad().ToObservable() : Observable.Return(Unit.Default)
		)
		.SelectMany(_ =>
			// シーンのロードを開始
			SceneManager.LoadLevelAdditive(nextScene).ToObservable()
		)
		.Select(_ => FindObjectOfType<TScene>())
		.Do(scene => scene.SetContext(context))
		.Select(scene =>
		{
			// Initの完了をここでは待たずにシーンを公開する
			Observable.Return(Unit.Default)
				.SelectMany(_ => scene.Init(), false)
				.Subscribe();
			return scene;
		})
		.Finally(() => lockToken.Dispose())
		.Subscribe(
			scene =>
			{
				ChangeSceneComplete();
			},
			ex =>
			{
				SceneManager.ErrorHandler(ex);
			}
		);
	}

	/// <summary>
	/// Starts Unload, Dispose and destruction of the scene object as a separate chain that is not
	/// awaited. The outer chain goes on to Resources.UnloadUnusedAssets and then releases the lock.
	/// </summary>
	static void CloseScene<TContext, TScene>()
		where TContext : ISceneContext
		where TScene : MonoBehaviour, IScene<TContext>
	{
		var lockToken = CommonUI.UILock();

		Observable.Return(Unit.Default)
		.Select(_ => FindObjectOfType<TScene>())
		.Select(scene =>
		{
			Observable.Return(Unit.Default)
				.SelectMany(_ => scene.Unload(), false)
				.SelectMany(_ => scene.Dispose(), false)
				.Do(_ => Destroy(scene.gameObject))
				.Subscribe();
			return scene;
		})
		.SelectMany(_ => ObservableYield.FromYieldInstruction(Resources.UnloadUnusedAssets))
		.Finally(() => lockToken.Dispose())
		.Subscribe(
			_ => 
			{
				ChangeSceneComplete();
			},
			ex =>
			{
				SceneManager.ErrorHandler(ex);
			}
		);
	}

	static void ChangeSceneComplete()
	{
		Debug.Log("PresentBoxScene.ChangeSceneComplete");
	}
	#endregion

	#region Utility
	/// <summary>
	/// Character with id 0 gives the generic character name, and a nonzero id looks up the card
	/// name. Item always looks up master data, and unknown categories return an empty string.
	/// </summary>
	public static string GetPresentName(int category, int id = 0)
	{
		if (category == CATEGORY_STONE)
		{
			return "鬼呪石";
		}
		if (category == CATEGORY_MEDAL)
		{
			return "メダル";
		}
		if (category == CATEGORY_CHARACTER)
		{
			return id == 0 ? "キャラクター" : GetCardName(id);
		}
		if (category == CATEGORY_ITEM)
		{
			return GetItemName(id);
		}
		if (category == CATEGORY_GOLD)
		{
			return "ゴールド";
		}
		if (category == CATEGORY_CHARACTER_EXP)
		{
			return "キャラEXP";
		}

		return string.Empty;
	}

	public static string GetCardName(int id)
	{
		Data.Gen.MstCardInfo cardInfo = MasterData.Get<Data.Gen.MstCardInfo>(id.ToString());
		return cardInfo.mci_name;
	}

	public static string GetItemName(int id)
	{
		Data.Gen.MstItem itemInfo = MasterData.Get<Data.Gen.MstItem>(id.ToString());
		return itemInfo.mi_name;
	}

	/// <summary>
	/// Unit suffix shown after an amount for each category. Unknown categories return an empty
	/// string.
	/// </summary>
	public static string GetItemUnit(int category)
	{
		if (category == CATEGORY_STONE)
		{
			return "個";
		}
		if (category == CATEGORY_MEDAL)
		{
			return "枚";
		}
		if (category == CATEGORY_CHARACTER)
		{
			return "体";
		}
		if (category == CATEGORY_ITEM)
		{
			return "個";
		}
		if (category == CATEGORY_GOLD)
		{
			return "G";
		}
		if (category == CATEGORY_CHARACTER_EXP)
		{
			return "pt";
		}

		return string.Empty;
	}
	
	/// <summary>
	/// Only stone, medal, gold and character EXP have category icons. For example, category 5 maps
	/// to key THUMBNAIL_GOLD and returns "Item/" followed by that setting's sp_value.
	/// </summary>
	public static string GetCategoryIconPath(int category)
	{
		string mspKey = string.Empty;
		if (category == CATEGORY_STONE)
		{
			mspKey = "THUMBNAIL_STONE";
		}
		else if (category == CATEGORY_MEDAL)
		{
			mspKey = "THUMBNAIL_MEDAL";
		}
		else if (category == CATEGORY_GOLD)
		{
			mspKey = "THUMBNAIL_GOLD";
		}
		else if (category == CATEGORY_CHARACTER_EXP)
		{
			mspKey = "THUMBNAIL_CHARA_EXP";
		}
		else
		{
			return string.Empty;
		}

		return "Item/" + MasterData.Get<Data.Gen.MstSettingParams>(mspKey).sp_value;
	}

	/// <summary>
	/// Copies the count and both lists with their keys unchanged, so lookups by key keep working. A
	/// null source list leaves the target list at its default.
	/// </summary>
	public static WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse ToGetUserPresentBoxResponse(WebAPI.Gen.PresentManager.PresentManagerResponse from)
	{
		var to = new WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse();
		to.present_count = from.present_count;
		if (from.present_list != null)
		{
			to.present_list = new WebAPI.GenAPI<WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse>.HashResponse<WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse.PresentList>();
			foreach (string key in from.present_list.Keys)
			{
				to.present_list.Add(key, ToGetUserPresentBoxPresentList(from.present_list[key]));
			}
		}

		if (from.received_present_list != null)
		{
			to.received_present_list = new WebAPI.GenAPI<WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse>.HashResponse<WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse.ReceivedPresentList>();
			foreach (string key in from.received_present_list.Keys)
			{
				to.received_present_list.Add(key, ToGetUserPresentBoxReceivedPresentList(from.received_present_list[key]));
			}
		}
		return to;
	}

	public static WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse.PresentList ToGetUserPresentBoxPresentList(WebAPI.Gen.PresentManager.PresentManagerResponse.PresentList from)
	{
		var to = new WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse.PresentList();
		to.title = from.title;
		to.text = from.text;
		to.name = from.name;
		to.count = from.count;
		to.receive_limit = from.receive_limit;
		to.id = from.id;
		to.category = from.category;
		to.level = from.level;
		return to;
	}

	/// <summary>
	/// Same field copy as ToGetUserPresentBoxPresentList, plus receive_date, which only history
	/// entries carry.
	/// </summary>
	public static WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse.ReceivedPresentList ToGetUserPresentBoxReceivedPresentList(WebAPI.Gen.PresentManager.PresentManagerResponse.ReceivedPresentList from)
	{
		var to = new WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse.ReceivedPresentList();
		to.title = from.title;
		to.text = from.text;
		to.name = from.name;
		to.count = from.count;
		to.receive_limit = from.receive_limit;
		to.receive_date = from.receive_date; 
		to.id = from.id;
		to.category = from.category;
		to.level = from.level;
		return to;
	}
	#endregion

	/// <summary>
	/// Explicit IScene member that exposes this MonoBehaviour's own gameObject.
	/// </summary>
	GameObject IScene.gameObject
	{
		get
		{
			return this.gameObject;
		}
	}
}
