/*
 * Confirmation dialog for growing the character box. Init fills the label template with the
 * current and resulting capacity and stone counts, and a confirm click runs CallGen, which calls
 * ExchangeStone on the server while a loading indicator shows. The outcome picks the next dialog:
 * a stone-shortage or already-at-limit dialog for the matching server error codes, the generic
 * error handler for any other error, or on success a result dialog after local stones and capacity
 * are updated. Each follow-up dialog receives the close action given to Init, and this dialog
 * destroys itself once the request ends.
 */
using System.Collections;

using UnityEngine;

using Data.Gen;

using WebAPI;
using WebAPI.Gen;

public class CharacterBoxConsumptionDialog : MonoBehaviour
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
	/// Label text captured in Awake and used as the format template, so Init must run after Awake.
	/// Placeholders {0} to {4} take the current capacity, the capped new capacity, the stones, the
	/// stones minus one and the raw extension setting.
	/// </summary>
	string mInitText;

	System.Action mOnClose;

	Transform mCharacterBoxTarget;

	Transform mShopTarget;

	//------------------------------------------------------------------
	// キャラボックス拡張ダイアログの初期化
	// 引数 onClose：本ダイアログを開いた側から渡されるクローズ時のアクション
	//--------
	public void Init(System.Action onClose, Transform characterBoxTarget, Transform shopTarget)
	{
		mOnClose = onClose;
		mCharacterBoxTarget = characterBoxTarget;
		mShopTarget = shopTarget;

		// キャラボックス最大拡張数
		MstSettingParams maxParam = MasterData.Get<MstSettingParams>("PLAYER_LIMIT_CARD_STORAGE");
		// キャラボックス拡張数
		MstSettingParams extensionParam = MasterData.Get<MstSettingParams>("PLAYER_ADD_CARD_STORAGE");

		// 最大拡張数
		int maxExpand = 0;
		// If the setting does not parse, maxExpand stays 0 and the preview capacity below is
		// clamped to 0. Example: capacity 98 plus 5 gives 103, and with a limit of 100 the label
		// shows 100.
		int.TryParse(maxParam.sp_value, out maxExpand);
		// 拡張後枠数
		int result = (PlayerData.Status.CardCapacity + ShopMenuBase.CHARACTER_BOX_EXPANSION_SPACE);
		if(result > maxExpand)
		{
			// 拡張数が上限値を超えるようなら超えないように補正する
			result = maxExpand;
		}

		Text.text = string.Format(mInitText,
		                          PlayerData.Status.CardCapacity,
		                          result,
		                          PlayerData.Status.Stones,
		                          PlayerData.Status.Stones - 1,
		                          extensionParam.sp_value);           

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

			ExchangeStone gen = new ExchangeStone(2, 1);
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
							// The shortage dialog takes its targets in (shop, character box)
							// order. When this dialog is opened by the expansion scene, that order
							// passes the scene's own transform first and the shop scene's
							// transform second.
							GameObject dialog = CommonUI.OpenDialog(ShortagePrefab.gameObject, mOnClose);

							var script = dialog.GetComponent<CharacterBoxShortageDialog>();
							script.Init(mShopTarget, mCharacterBoxTarget);
						}
						break;
						// 拡張可能限界
					case ShopMenuBase.ERROR_CODE_EXPAND_LIMIT_REACH:
						{
							GameObject dialog = CommonUI.OpenDialog(AlreadyPrefab.gameObject, mOnClose);

							var script = dialog.GetComponent<CharacterBoxAlreadyDialog>();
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
				int oldCardCapacity =  PlayerData.Status.CardCapacity;
				// 容量拡張数がマスタ側で変更されることがあるため再取得しない
				PlayerData.Status.CardCapacity += ShopMenuBase.CHARACTER_BOX_EXPANSION_SPACE;

				MstSettingParams maxParam = MasterData.Get<MstSettingParams>("PLAYER_LIMIT_CARD_STORAGE");
				string number = maxParam.sp_value;
				int resultNumber = 0;
				int.TryParse(number, out resultNumber);
				if(PlayerData.Status.CardCapacity > resultNumber)
				{
					// 値が最大値を越してたら補正する
					PlayerData.Status.CardCapacity = resultNumber;
				}

				GameObject dialog = CommonUI.OpenDialog(ExtensionPrefab.gameObject, mOnClose);

				var script = dialog.GetComponent<CharacterBoxExtensionDialog>();
				script.Init(oldCardCapacity, PlayerData.Status.CardCapacity);
			}

			// Runs on every path. Destroy takes effect at the end of the frame, so the using block
			// still closes the loading indicator.
			Destroy(gameObject);
		}
	}

	void Awake()
	{
		mInitText = Text.text;
	}
}
