/*
 * Shows a web page in a dialog over the game and turns messages from that page into scene changes.
 * Open reuses the loaded WebViewScene, or loads it additively, then calls OpenWindow. Its
 * observable chain ends when that scene's onClose fires, which runs the caller's onClose callback.
 * OpenWindow fits a native web view's margins to an NGUI widget. Callback splits page messages
 * into a key and a parameter for ChangeScene, which may itself reopen a page through Open.
 */
using UnityEngine;
using UniRx;

public class WebViewScene : MonoBehaviour
{
	[SerializeField] GameObject window;

	/// <summary>
	/// The current instance; set when Open's scene arrives and cleared in OnDestroy.
	/// </summary>
	static WebViewScene mScene;
	/// <summary>
	/// Emits whenever the shown page is closed; each Open waits for its first emission before
	/// running its onClose callback.
	/// </summary>
	Subject<Unit> onClose = new Subject<Unit>();
	GameObject dialog;

	public static void Open(string url, string title = null, System.Action onOpen = null, System.Action onClose = null)
	{
		url = url + "?" + Random.Range(10000, 99999); // リロード回避
		Debug.Log ("WebViewScene.Open() : " + url);
		// Input stays locked until the scene is ready and the window has opened.
		var lockToken = CommonUI.UILock();
		// A page that is already open is closed, and its waiting Open chain completed, before the
		// new page starts.
		if (mScene != null) {
			mScene.Close ();
			mScene.onClose.OnNext(Unit.Default);
		}

		IObservable<WebViewScene> mSceneAsync;
		if (mScene != null) {
			mSceneAsync = Observable.Return(mScene);
		} else {
			mSceneAsync = SceneManager.LoadLevelAdditive("WebViewScene")
				.ToObservable ()
				.Select (_ => FindObjectOfType<WebViewScene> ());
		}

		// Nothing runs until Subscribe at the end. The chain stays alive until onClose emits, and
		// then Finally runs the caller's onClose.
		mSceneAsync.Do(
			(scene) => {
				mScene = scene;
				scene.gameObject.SetActive(true);
				scene.OpenWindow(url, title);
				lockToken.Dispose();
				if(onOpen != null) {
					onOpen();
				}
			})
			.SelectMany(scene => scene.onClose.First())
			.Finally(() => {
				if(onClose != null) {
					onClose();
				}
			})
			.Subscribe();
	}

	public void Close()
	{
		// Does nothing while no scene has been set.
		if (mScene == null) return;
		SoundManager.Play (SoundID.SE_0003);
		if (dialog != null) {
			Destroy(dialog);
		}
		gameObject.SetActive (false);
	}

	void OnDestroy()
	{
		if (mScene == this) {
			mScene = null;
		}
		if (dialog != null) {
			Destroy(dialog);
		}
	}

	public void OpenWindow(string url, string title)
	{
		// A dialog that a later Open replaced no longer closes the page shown now.
		GameObject opened = null;
		opened = dialog = CommonUI.OpenDialog(window, () => { if (dialog == opened) onClose.OnNext(Unit.Default); }, isBlockInput: true);

		if(!string.IsNullOrEmpty(title)){
			var titleLabel = dialog.transform.FindChild("GameObject/Caption").GetComponent<UILabel>();
			titleLabel.gameObject.SetActive (true);
			titleLabel.text = title;
		}
		// The widget used depends on whether a title was given; its size and position decide the
		// native view's margins.
		var webview = dialog.transform.FindChild(string.IsNullOrEmpty(title) ? "ViewFull" : "View").GetComponent<UIWidget> ();
		webview.gameObject.SetActive (true);
		var root = NGUITools.FindInParents<UIRoot>(dialog);
		Debug.Log("(" + root.manualWidth + ", " + root.manualHeight + ")");

		// Converts the widget's UI-space placement into screen pixels. For example, with
		// manualHeight 1136, widget height 936, local y 0, screen height 2272, widget width 500
		// and screen width 1280: top is 100 and scale is 2, so the top and bottom margins are 200
		// each, and the side margin is (1280 - 1000) / 2 = 140.
		var top = (root.manualHeight - webview.height) / 2.0f;
		var scale = (float)Screen.height / (float)root.manualHeight;
		var windowTop = (int)((top - webview.transform.localPosition.y) * scale);
		var windowBottom = (int)((top + webview.transform.localPosition.y) * scale);
		var windowSide = (int)((Screen.width - webview.width * scale) / 2.0f);
		Debug.Log("top : " + windowTop + ", bottom : " + windowBottom);
		Debug.Log("side : " + windowSide);
		var webViewObject = dialog.AddComponent<WebViewObject>();
		webViewObject.Init(cb: Callback);
		webViewObject.LoadURL(url);
		webViewObject.SetVisibility(true);
		webViewObject.SetMargins(windowSide, windowTop, windowSide, windowBottom);
		
		// On the listed macOS and iOS platforms the page is given a window.Unity.call helper,
		// which sends a message by briefly adding an iframe whose source is a unity: URL.
		switch (Application.platform)
		{
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.IPhonePlayer:
			webViewObject.EvaluateJS(
				"window.addEventListener('load', function() {" +
				"\twindow.Unity = {" +
				"\t\tcall:function(msg) {" +
				"\t\t\tvar iframe = document.createElement('IFRAME');" +
				"\t\t\tiframe.setAttribute('src', 'unity:' + msg);" +
				"\t\t\tdocument.documentElement.appendChild(iframe);" +
				"\t\t\tiframe.parentNode.removeChild(iframe);" +
				"\t\t\tiframe = null;" +
				"\t\t}" +
				"\t}}, false);");
			break;
		}
	}

	void Callback(string msg)
	{
		Debug.Log("WebView callback : " + msg);
		if (string.IsNullOrEmpty(msg)) return;

		// Splits at the first '?' only: 'gasha?12' gives key 'gasha' and param '12', while a
		// message without '?' gives a null param.
		var value = msg.Split("?".ToCharArray(), 2);
		ChangeScene(value[0], value.Length <= 1 ? null : value[1]);
	}

	public static void ChangeScene (string key, string param = null)
	{
		// Each matching key starts its own scene change, and unknown keys do nothing. The
		// information and game_guide keys open another page through Open, which closes the current
		// page first.
		if (key == "world_map") {
			SceneManager.ChangeScene<QuestSceneContext>("QuestScene", new QuestSceneContext (int.Parse (param)), true);
		}
		if (key == "shop") {
			SceneManager.ChangeScene<ShopSceneContext> ("ShopScene", new ShopSceneContext (), false);
		}
		if (key == "gasha") {
			var ctxt = new GashaSceneContext ();
			ctxt.gashaID = param;
			SceneManager.ChangeScene<GashaSceneContext> ("GashaScene", ctxt, false);
		}
		if (key == "invite") {
			SceneManager.ChangeScene<FriendInviteSceneContext> ("FriendInviteScene", new FriendInviteSceneContext (), false);
		}
		if (key == "serial_code") {
			SceneManager.ChangeScene ("BenefitScene");
		}
		if (key == "information_table") {
			SceneManager.ChangeScene<MessageBoxSceneContext> ("MessageBoxScene", new MessageBoxSceneContext(), false);
		}
		if (key == "information") {
			string url = WebAPI.WebAPIConf.StorageServerPath + param;
			Open (url);
		}
		if (key == "present_box") {
			SceneManager.ChangeScene<PresentBoxSceneeContext> ("PresentBoxScene", new PresentBoxSceneeContext (), false);
		}
		if (key == "ranking") {
			var ctxt = new RankingSceneContext ();
			ctxt.id = param;
			SceneManager.ChangeScene<RankingSceneContext> ("RankingScene", ctxt, false);
		}
		if (key == "game_guide") {
			var url = WebAPI.WebAPIConf.StorageServerPath + MasterData.Get<Data.Gen.MstSettingParams> ("HELP_GAMEGUIDE").sp_value;
			Open (url);
		}
		if (key == "rank") {
			SceneManager.ChangeScene ("GradeScene");
		}
		if (key == "friend") {
			SceneManager.ChangeScene<FriendSceneContext> ("FriendScene", new FriendSceneContext(), false);
		}
		
	}
}
