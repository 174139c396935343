/*
 * One product banner: Start fills in the name and price, and a tap runs Purchase, which chains the
 * store purchase into IAPManager.FixTransaction and waits for both. Store failures show the
 * store's own message, other failures go to SceneManager.ErrorHandler, and success copies the
 * returned stone count into PlayerData.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using WebAPI.Gen;

/// <summary>
/// 石購入画面の商品バナー
/// タップでストアの購入からサーバーへの購入確定まで行う
/// </summary>
public class StonePurchaseBanner : MonoBehaviour
{
	[SerializeField]
	private UILabel Name;
	[SerializeField]
	private UILabel Price;

	// サーバーの販売情報
	public KeyValuePair<string, GetChargesStoneList.GetChargesStoneListResponse.DispList> webAPICharge;
	// ストアの商品情報、ストアにない商品はnull
	public IAPProduct product;

	void Start()
	{
		Name.text = webAPICharge.Value.name;
		// A product the store doesn't list falls back to the server's numeric price.
		Price.text = (product != null) ? product.Price : webAPICharge.Value.price.ToString();
	}

	void OnClick()
	{
		SoundManager.Play(SoundID.SE_0002, false, 2);
		StartCoroutine(Purchase());
	}

	IEnumerator Purchase()
	{
		// The using block hides the indicator on every exit, including both yield breaks.
		using (CommonUI.ShowLoadingIndicator(false))
		{
			var charge = webAPICharge.Value;
			var task = IAPManager.Purchase(charge.product_id, charge.name, charge.price)
				.SelectMany(transaction => IAPManager.FixTransaction(transaction))
				.ToLazyTask();
			yield return task.Start();

			// ストアの失敗はそのメッセージを出す
			if (task.Exception is IAPException)
			{
				CommonUI.OpenErrorDialog(task.Exception.Message, "OK", null);
				yield break;
			}
			if (task.Exception != null)
			{
				SceneManager.ErrorHandler(task.Exception);
				yield break;
			}

			PlayerData.Status.Stones = task.Result.stones;
		}
	}
}
