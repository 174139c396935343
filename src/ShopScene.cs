/*
 * Shop screen that receives a ShopSceneContext through SetContext and turns the common header and
 * footer on in Init. Each button handler opens its own sub-menu with null open and close
 * callbacks, and Unload and Dispose have nothing to release.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ショップ
/// 石購入、キャラボックス拡張、フレンド最大数拡張、資金決済法の表示をShopMenuBaseで開く
/// </summary>
public class ShopScene : MonoBehaviour, IScene<ShopSceneContext>
{
	ShopSceneContext mContext;

	public void SetContext(ShopSceneContext context)
	{
		mContext = context;
	}

	public IEnumerator Init()
	{
		CommonUI.Instance.Header.gameObject.SetActive(true);
		CommonUI.Instance.Footer.gameObject.SetActive(true);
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

	public void OnClickStonePurchase()
	{
		StonePurchaseScene.Open(null, null);
	}

	public void OnClickCharacterBoxExpansion()
	{
		CharacterBoxExpansionScene.Open(null, null);
	}

	public void OnClickFriendMaximumExpansion()
	{
		FriendMaximumExpansionScene.Open(null, null);
	}

	public void OnClickFundSettlementMethod()
	{
		FundSettlementMethodScene.Open(null, null);
	}
}
