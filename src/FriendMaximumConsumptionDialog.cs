/*
 * Confirmation dialog for raising the friend limit, following the same flow as the character box
 * one. Init fills the label with the current limit, the capped new limit and the stone counts, and
 * confirming runs CallGen, which calls ExchangeStone behind a loading indicator. A stone-shortage
 * or friend-limit error code opens the shared character box shortage or limit dialog, and other
 * errors go to the generic handler. On success, local stones and friend capacity are updated
 * before the shared result dialog opens with the old and new values. The dialog destroys itself
 * after the request and passes its close action to each follow-up dialog.
 */
using System.Collections;

using UnityEngine;

using Data.Gen;

using WebAPI;
using WebAPI.Gen;

public class FriendMaximumConsumptionDialog : MonoBehaviour
{
	[SerializeField]
	private UILabel Text;

	[SerializeField]
	private CharacterBoxShortageDialog ShortagePrefab;

	[SerializeField]
	private CharacterBoxAlreadyDialog AlreadyPrefab;

	[SerializeField]
	private CharacterBoxExtensionDialog ExtensionPrefab;

	[SerializeField]
	private GameObject Window;

	/// <summary>
	/// Label template captured in Awake. Placeholders {0} to {3} take the current friend limit, the
	/// capped new limit, the stones and the stones minus one.
	/// </summary>
	string mInitText;

	System.Action mOnClose;

	Transform mCharacterBoxTarget;

	Transform mShopTarget;

	//------------------------------------------------------------------
	// フレンド最大数拡張ダイアログの初期化
	// 引数 onClose：本ダイアログを開いた側から渡されるクローズ時のアクション
	//--------
	public void Init(System.Action onClose, Transform characterBoxTarget, Transform shopTarget)
	{
		mOnClose = onClose;
		mCharacterBoxTarget = characterBoxTarget;
		mShopTarget = shopTarget;

		// フレンド最大拡張数
		MstSettingParams maxParam = MasterData.Get<MstSettingParams>("PLAYER_LIMIT_FRIEND");

		// 最大拡張数
		int maxExpand = 0;
		// A failed parse leaves maxExpand at 0, which clamps the preview to 0. Example: a limit of
		// 45 plus 5 is 50, and with a maximum of 48 the label shows 48.
		int.TryParse(maxParam.sp_value, out maxExpand);
		// 拡張後枠数
		int result = (PlayerData.Status.FriendCapacity + ShopMenuBase.FRIEND_MAXIMUM_EXPANSION_SPACE);
		if(result > maxExpand)
		{
			// 拡張数が上限値を超えるようなら超えないように補正する
			result = maxExpand;
		}

		Text.text = string.Format(mInitText,
		                          PlayerData.Status.FriendCapacity,
		                          result,
		                          PlayerData.Status.Stones,
		                          PlayerData.Status.Stones - 1);

		Window.SetActive(true);
	}

	//------------------------------------------------------------------
	// キャンセルが押された時
	//--------
	public void OnClickCancel()
	{
		SoundManager.Play(SoundID.SE_0003, false, 2);

		Destroy(gameObject);
	}

	//------------------------------------------------------------------
	// 拡張が決定された時
	//--------
	public void OnClickExtension()
	{
		SoundManager.Play(SoundID.SE_0002, false, 2);
		StartCoroutine(CallGen());
	}

	IEnumerator CallGen()
	{
		using (CommonUI.ShowLoadingIndicator(false))
		{
			Window.SetActive(false);

			ExchangeStone gen = new ExchangeStone(3, 1);
			gen.Call();
			while (!gen.isDone) yield return null;

			if (gen.error != null)
			{
				var error = gen.error;
				if (error is WebAPIException)
				{
					int errorCode = (error as WebAPIException).ErrorCode;
					switch(errorCode)
					{
					case ShopMenuBase.ERROR_CODE_STONE_SHORTAGE:
						{
							CharacterBoxShortageDialog sDialog = CommonUI.OpenDialog(ShortagePrefab.gameObject, mOnClose).GetComponent<CharacterBoxShortageDialog>();
							sDialog.Init(mShopTarget, mCharacterBoxTarget);
						}
						break;
						// 拡張可能限界
					case ShopMenuBase.ERROR_CODE_FRIEND_MAX_REACH:
						{
							CommonUI.OpenDialog(AlreadyPrefab.gameObject, mOnClose).GetComponent<CharacterBoxAlreadyDialog>();
						}
						break;
					default:
						SceneManager.ErrorHandler(gen.error);
						break;
					}
				}
				else
				{
					SceneManager.ErrorHandler(gen.error);
				}
			}
			else
			{
				var result = gen.result;

				PlayerData.Status.Stones = result.total_stones;

				// 容量更新前に最大数を確保しておく
				int oldFriendCapacity =  PlayerData.Status.FriendCapacity;
				// 拡張数が変化することがあるので再取得しない
				PlayerData.Status.FriendCapacity += ShopMenuBase.FRIEND_MAXIMUM_EXPANSION_SPACE;

				MstSettingParams maxParam = MasterData.Get<MstSettingParams>("PLAYER_LIMIT_FRIEND");
				string number = maxParam.sp_value;
				int resultNumber = 0;
				int.TryParse(number, out resultNumber);
				// Same clamp as in Init, applied to the stored value. For example, 47 grows to 52
				// and is cut to 50 if that is the maximum, so the result dialog then shows 47 and
				// 50.
				if(PlayerData.Status.FriendCapacity > resultNumber)
				{
					// 値が最大値を越してたら補正する
					PlayerData.Status.FriendCapacity = resultNumber;
				}

				CharacterBoxExtensionDialog extension = CommonUI.OpenDialog(ExtensionPrefab.gameObject, mOnClose).GetComponent<CharacterBoxExtensionDialog>();
				extension.Init(oldFriendCapacity, PlayerData.Status.FriendCapacity);
			}

			// Reached on success and on every error path.
			Destroy(gameObject);
		}
	}

	void Awake()
	{
		mInitText = Text.text;
	}
}
