/*
 * Scene that chooses a character box dialog whenever it is enabled. It shows the limit dialog when
 * capacity already meets the master-data maximum, the shortage dialog when the player has no
 * stones, and otherwise the consumption dialog. Open stores the callbacks and target in static
 * fields and hands off to ShopMenuBase.Init, which loads this scene additively while no instance
 * is stored and otherwise reactivates the stored one. Awake then runs the open callback. Each
 * dialog gets OnClose as its close action.
 */
using UnityEngine;

using Data.Gen;

using WebAPI;

//**************************************************
// キャラボックス拡張画面
//--------------------------------------------------
public class CharacterBoxExpansionScene : MonoBehaviour
{
	[SerializeField]
	private CharacterBoxShortageDialog ShortagePrefab;

	[SerializeField]
	private CharacterBoxConsumptionDialog ConsumptionPrefab;

	[SerializeField]
	private CharacterBoxAlreadyDialog AlreadyPrefab;

	static System.Action mOnOpen;

	static System.Action mOnClose;

	static CharacterBoxExpansionScene mScene;

	static Transform mTargetTransform;

	ShopScene mShopScene;

	//------------------------------------------------------------------
	// 開く（static）
	// 引数 onOpen：本シーンが開かれる時に呼び出される引数なしdelegate
	//      onClose：本シーンが閉じられるときに呼び出される引数なしdelegate
	//      targetTransform：石購入画面を開く時に非表示にする対象
	//--------
	public static void Open(System.Action onOpen, System.Action onClose, Transform targetTransform = null)
	{
		mOnOpen = onOpen;
		mOnClose = onClose;
		mTargetTransform = targetTransform;
		
		// mScene is only filled by the first Close, so until then each Open loads the scene again
		// by name.
		ShopMenuBase.Init<CharacterBoxExpansionScene>(mOnOpen, mScene, "CharacterBoxExpansionScene");
	}

	//------------------------------------------------------------------
	// 閉じる
	//--------
	public void OnClose()
	{
		// ダイアログが2個以上残っていたらダイアログのみを閉じる。必ずシーン本体とダイアログを呼んでいるので1で正常にシーンも閉じる
		if(CommonUI.Instance.Overlay.GetComponentsInChildren<UIPanel>().Length <= 1)
		{
			ShopMenuBase.Close<CharacterBoxExpansionScene>(ref mScene, gameObject, mOnClose);
		}
	}

	void Awake()
	{
		GameObject shopSceneGameObject = GameObject.Find("ShopScene");
		if(shopSceneGameObject != null)
		{
			mShopScene = shopSceneGameObject.GetComponent<ShopScene>();
		}

		ShopMenuBase.Open(mOnOpen);
	}

	void OnEnable()
	{
		Init();
	}

	void Init()
	{
		// キャラボックス最大拡張数
		MstSettingParams param = MasterData.Get<MstSettingParams>("PLAYER_LIMIT_CARD_STORAGE");
		// 最大拡張数
		int maxExpand = 0;
		// An unparsable limit leaves maxExpand at 0, so any capacity counts as full and the limit
		// dialog opens.
		int.TryParse(param.sp_value, out maxExpand);
		// 最大拡張していたら限界ダイアログを表示して終わる
		if(PlayerData.Status.CardCapacity >= maxExpand)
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
			// The shortage dialog is given a target other than this scene: the caller's transform
			// if one was given, otherwise the shop scene's transform, otherwise null.
			if (mTargetTransform == null)
			{
				script.Init(mShopScene != null ? mShopScene.transform : null, transform);
			}
			else
			{
				script.Init(mTargetTransform, transform);
			}
		}
		else
		{
			GameObject dialog = CommonUI.OpenDialog(ConsumptionPrefab.gameObject, OnClose);

			var script = dialog.GetComponent<CharacterBoxConsumptionDialog>();
			if(mShopScene == null)
			{
				script.Init(OnClose, null, transform);
			}
			else
			{
				script.Init(OnClose, mShopScene.transform, transform);
			}
		}
	}
}
