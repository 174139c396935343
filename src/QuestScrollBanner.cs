/*
 * Builds a horizontally paged banner strip with one indicator light per page, and tracks the
 * current page in mNowBanner. Create instantiates the banners and lights, then calls SetPage.
 * SetPage clamps the page, toggles the next and previous arrows, centers the strip, switches the
 * lights by message, and reports in-range pages to a receiver object. Awake must have cached the
 * NGUI components before Create runs. DragBanner is hooked to the centering callback, and Delete
 * unhooks it.
 */
using UnityEngine;

/// <summary>
/// クエストのバナー
/// </summary>
[RequireComponent(typeof(UICenterOnChild))]
[RequireComponent(typeof(UIGrid))]
[RequireComponent(typeof(UIScrollView))]
public class QuestScrollBanner : MonoBehaviour
{
	[SerializeField]
	private GameObject lights;

	[SerializeField]
	private UIWidget NextButton;

	[SerializeField]
	private UIWidget PrevButton;

	/// <summary>
	/// Page count set by Create. SetPage clamps mNowBanner to the range 0 to mMax-1.
	/// </summary>
	private int mMax;
	private int mNowBanner;
	private bool mIsDragInit;

	private GameObject[] mBanners = null;
	private GameObject[] mLights = null;
	private UIGrid mGrid = null;
	private UIGrid mLightsGrid = null;
	private UIScrollView mScrollView = null;
	private UIPanel mPanel = null;
	private UICenterOnChild mCenterOnChild = null;
	private UIRoot mRoot = null;

	/// <summary>
	/// Each banner is named with this prefix plus its index, and DragBanner parses that name back
	/// into a page number.
	/// </summary>
	private string mBaseBannerName;
	private string mBaseLightName;
	private string mLightOnFunction;
	private string mLightOffFunction;
	private GameObject mReceiveGameObject;
	private string mReceivePageFunction;

	/// <summary>
	/// バナーを生成
	/// </summary>
	public GameObject[] Create(
		GameObject bannerPrefab, GameObject lightPrefab, int max,
		GameObject receiveGameObject = null, int number = 0, string receivePageFunction = "OnPage",
		int baseLightDepth = 100, int baseBannerDepth = 200, int bannerDepthInterval = 100,
		string baseBannerName = "Banner", string baseLightName = "Light",
		string lightOnFunction = "OnLightOn", string lightOffFunction = "OnLightOff"
	)
	{
		mMax = max;

		// バナーを生成したときにここに代入していく
		mBaseBannerName = baseBannerName;
		mBaseLightName = baseLightName;
		mLightOnFunction = lightOnFunction;
		mLightOffFunction = lightOffFunction;
		mReceiveGameObject = receiveGameObject;
		mReceivePageFunction = receivePageFunction;

		mBanners = new GameObject[max];
		mLights = new GameObject[max];

		for (int i = 0; i < max; i++)
		{
			var banner = NGUITools.AddChild(gameObject, bannerPrefab);
			banner.name = mBaseBannerName + i;

			// バナーのデプスを調整
			var widgets = banner.GetComponentsInChildren<UIWidget>();
			foreach (var widget in widgets)
			{
				// Depth offsets grow per banner so later banners draw above earlier ones. With the
				// defaults, banner 2's widgets gain 200 + 2 × 100 = 400.
				widget.depth += (baseBannerDepth + i * bannerDepthInterval);
			}

			mBanners[i] = banner;

			// バナーの下にあるライトを生成
			var light = NGUITools.AddChild(lights, lightPrefab);
			light.name = mBaseLightName + i;

			// ライトのデプスを調整
			var sprite = light.GetComponent<UIBasicSprite>();
			// Lights get absolute depths rather than offsets: 100, 101, 102 and so on with the
			// default base.
			sprite.depth = baseLightDepth + i;

			mLights[i] = light;

		}

		// ページの設定
		SetPage(number, true);

		//最初に表示されるページに移動
		mPanel.clipOffset = new Vector2(mRoot.manualWidth * number, mPanel.clipOffset.y);
		// The clip offset and the strip position move by the same amount in opposite directions,
		// one root manual width per page. With a width of 720 and number 2, clip x is 1440 and
		// local x is -1440.
		transform.localPosition = new Vector3(-mRoot.manualWidth * number, transform.localPosition.y, transform.localPosition.z);

		// バナーとライトをソート
		mGrid.Reposition();
		mLightsGrid.Reposition();

		// From here on, each centered child calls DragBanner. Delete clears this hook.
		mCenterOnChild.onCenter = DragBanner;

		return mBanners;
	}

	/// <summary>
	/// バナーを削除
	/// </summary>
	public void Delete()
	{
		mScrollView.ResetPosition();

		// バナーを削除
		for (int i = transform.childCount, j = 0; j < i; j++)
		{
			// The child count is read once, and child 0 is detached before it is destroyed, so the
			// next pass finds the following child at index 0. One light is removed for each
			// banner.
			var child = transform.GetChild(0);
			child.parent = null;
			Destroy(child.gameObject);
		
			var light = lights.transform.GetChild(0);
			light.parent = null;
			Destroy(light.gameObject);
		}

		// 各プロパティ初期化
		mBanners = null;
		mLights = null;
		mCenterOnChild.onCenter = null;
	}

	/// <summary>
	/// 次のページにずらす
	/// </summary>
	public void OnClickNext ()
	{
		// ページ送りのときの音
		SoundManager.Play(SoundID.SE_0002, false, 2);
		// There is no bounds check here because SetPage clamps. SetPage is called with isInit
		// false, so it also plays its own page sound after this one.
		mNowBanner++;
		SetPage(mNowBanner, false);
	}

	/// <summary>
	/// 一つ前のページに移動する
	/// </summary>
	public void OnClickPrev ()
	{
		// ページ送りのときの音
		SoundManager.Play(SoundID.SE_0002, false, 2);
		// A decrement below 0 is clamped back to 0 by SetPage.
		mNowBanner--;
		SetPage (mNowBanner, false);
	}

	/// <summary>
	/// バナーをドラックしたら
	/// </summary>
	public void DragBanner (GameObject go) {

		// アプリ起動時にバナーがドラックされるので初回起動はした時は飛ばす
		if (!mIsDragInit)
		{
			mIsDragInit = true;
			return;
		}
	
		// Recovers the page from the banner name, so Banner3 gives 3.
		int number = int.Parse(go.name.Replace(mBaseBannerName, string.Empty));

		// ドラックした時に前回出したページと同じだったら処理を動かさない
		if (number == mNowBanner)
			return;

		// isInit defaults to false, so dragging to a new page plays the page sound.
		SetPage(number);
	}

	/// <summary>
	/// ページを引数の場所へ移動させる
	/// </summary>
	public void SetPage(int number, bool isInit=false)
	{
		//ページ送りのときの音
		if (!isInit)
		{
			SoundManager.Play(SoundID.SE_0005, false, 2);
		}

		// 引数の値で配列オーバーしていないかチェック
		if (number < 0)
			mNowBanner = 0;

		// 引数の値で配列オーバーしていないかチェック
		else if (number >= mMax)
			mNowBanner = mMax-1;

		// オーバーしていなかったら値をなおすアニメーションに飛ばす
		else
		{
			// ページを指定
			mNowBanner = number;

			// ページの値を探すためのメッセージ送り
			SendMessagePage();
		}

		// 次へ、前へボタンの調整
		if (mNowBanner == 0)
		{
			// An out-of-range number has already been clamped here without calling
			// SendMessagePage, so the receiver hears only in-range pages. With mMax 5, SetPage(7)
			// moves to page 4 without notifying it. The arrows are hidden by alpha only: page 0
			// shows just Next, and the last page shows just Prev.
			NextButton.alpha = 1f;
			PrevButton.alpha = 0f;
		}
		else if (mNowBanner == mMax-1)
		{
			NextButton.alpha = 0f;
			PrevButton.alpha = 1f;
		}
		else
		{
			NextButton.alpha = 1f;
			PrevButton.alpha = 1f;
		}

		// 指定したページに移動させる
		mCenterOnChild.CenterOn(mBanners[mNowBanner].transform);

		// ライトをつけるイベントを送る
		for (int i = 0; i < mMax; i++)
		{
			// Every light gets a message on each call: on for the current page, off for the rest.
			// Lights without the handler are skipped silently.
			if (i == mNowBanner)
			{
				mLights[i].SendMessage(mLightOnFunction, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				mLights[i].SendMessage(mLightOffFunction, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake () {
		mGrid = GetComponent<UIGrid>();
		mLightsGrid = lights.GetComponent<UIGrid>();
		mScrollView = GetComponent<UIScrollView>();
		mCenterOnChild = GetComponent<UICenterOnChild>();
		mPanel = GetComponent<UIPanel>();
		// The root is found by searching upward, and its manual width sets the starting offset in
		// Create.
		mRoot = GetComponentInParent<UIRoot>();
	}

	/// <summary>
	/// ページの番号を返す
	/// </summary>
	void SendMessagePage()
	{
		// Pages are reported 1-based, so banner 0 sends 1. The default send options require the
		// receiver to handle the method.
		if (mReceiveGameObject != null)
			mReceiveGameObject.SendMessage(mReceivePageFunction, mNowBanner + 1);
	}
}
