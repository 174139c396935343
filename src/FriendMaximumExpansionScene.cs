/*
 * Scene that runs a check each time it is enabled. It shows the friend-limit dialog when friend
 * capacity already meets the master-data maximum, the stone shortage dialog when stones are zero
 * or less, and otherwise the friend consumption dialog. Open keeps the callbacks in static fields
 * and defers to ShopMenuBase.Init, which loads the scene additively or reactivates the stored
 * instance. Awake then runs the open callback.
 */
using UnityEngine;

//**************************************************
// フレンド最大数拡張画面
//--------------------------------------------------
public class FriendMaximumExpansionScene : MonoBehaviour
{
	[SerializeField]
	private CharacterBoxShortageDialog ShortagePrefab;

	[SerializeField]
	private FriendMaximumConsumptionDialog ConsumptionPrefab;

	[SerializeField]
	private CharacterBoxAlreadyDialog AlreadyPrefab;

	static System.Action mOnOpen;

	static System.Action mOnClose;

	static FriendMaximumExpansionScene mScene;

	ShopScene mShopScene;

	//------------------------------------------------------------------
	// 開く（static）
	// 引数 onOpen：本シーンが開かれる時に呼び出される引数なしdelegate
	//      onClose：本シーンが閉じられるときに呼び出される引数なしdelegate
	//--------
	public static void Open(System.Action onOpen, System.Action onClose)
	{
		mOnOpen = onOpen;
		mOnClose = onClose;
		ShopMenuBase.Init<FriendMaximumExpansionScene>(mOnOpen, mScene, "FriendMaximumExpansionScene");
	}

	//------------------------------------------------------------------
	// 閉じる
	//--------
	public void OnClose()
	{
		// ダイアログが2個以上残っていたらダイアログのみを閉じる。必ずシーン本体とダイアログを呼んでいるので1で正常にシーンも閉じる
		if(CommonUI.Instance.Overlay.GetComponentsInChildren<UIPanel>().Length <= 1)
		{
			ShopMenuBase.Close<FriendMaximumExpansionScene>(ref mScene, gameObject, mOnClose);
		}
	}

	void Awake()
	{
		// Expects a ShopScene object to be present, because both dialog branches in Init use its
		// transform.
		mShopScene = GameObject.Find("ShopScene").GetComponent<ShopScene>();
		ShopMenuBase.Open(mOnOpen);
	}

	void OnEnable()
	{
		Init();
	}

	void Init()
	{
		// フレンド最大拡張数
		string number = MasterData.Get<Data.Gen.MstSettingParams>("PLAYER_LIMIT_FRIEND").sp_value;
		// 最大拡張数
		int maxExpand = 0;
		// An unparsable limit gives 0, so the limit dialog is shown.
		int.TryParse(number, out maxExpand);
		// 最大拡張していたら限界ダイアログを表示して終わる
		if(PlayerData.Status.FriendCapacity >= maxExpand)
		{
			GameObject dialog = CommonUI.OpenDialog(AlreadyPrefab.gameObject, OnClose);

			var script = dialog.GetComponent<CharacterBoxAlreadyDialog>();

			return;
		}

		// 石がゼロなら不足ダイアログ
		if(PlayerData.Status.Stones <= 0)
		{
			GameObject dialog = CommonUI.OpenDialog(ShortagePrefab.gameObject, OnClose);

			var script = dialog.GetComponent<CharacterBoxShortageDialog>();
			script.Init(mShopScene.transform, transform);
		}
		else
		{
			GameObject dialog = CommonUI.OpenDialog(ConsumptionPrefab.gameObject, OnClose);

			var script = dialog.GetComponent<FriendMaximumConsumptionDialog>();
			script.Init(OnClose, mShopScene.transform, transform);
		}
	}
}
