/*
 * Shows the stone purchase screen. Open stores the open and close callbacks in static fields,
 * registers a back-button handler and hands them to ShopMenuBase. On enable, the screen either
 * shows a payment-suspended message from master data, or runs a coroutine that fetches the
 * server's charge list, requests the matching store products and builds one banner per offer.
 * OnClose does nothing until one of those paths sets mIsOpen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WebAPI;
using WebAPI.Gen;
using UniRx;

public class StonePurchaseScene : MonoBehaviour
{
	[SerializeField]
	private QuestScrollView ScrollView;
	[SerializeField]
	private GameObject BannerPrefab;
	[SerializeField]
	private int ScrollNumber = 7;
	[SerializeField]
	private UILabel messageLabel;

	private static Action mOnOpen;
	private static Action mOnClose;

	private static StonePurchaseScene mScene;

	private bool mIsInit;
	private bool mIsOpen;

	public static void Open(Action onOpen, Action onClose)
	{
		mOnOpen = onOpen;
		mOnClose = onClose;
		IDisposable backButton = CommonUI.BackButton.AddCallback(() => { FindObjectOfType<StonePurchaseScene>().OnClose(); }, true);

		// Chaining Dispose onto the close callback removes the back-button handler when that
		// callback runs.
		mOnClose += backButton.Dispose;

		ShopMenuBase.Init<StonePurchaseScene>(mOnOpen, mScene, "StonePurchaseScene");
	}

	public void OnClose()
	{
		if (!mIsOpen) return;

		SoundManager.Play(SoundID.SE_0003, false, 2);

		ShopMenuBase.Close<StonePurchaseScene>(ref mScene, this.gameObject, mOnClose);
	}

	private void Awake()
	{
		this.mIsOpen = false;

		ShopMenuBase.Open(mOnOpen);
	}

	private void OnEnable ()
	{
		var settingParams = MasterData.Get <Data.Gen.MstSettingParams> ("PAY_BTN");

		// Payment is allowed only when PAY_BTN holds exactly "0"; any other value shows the
		// closing message instead of loading products.
		var isCanPay = settingParams.sp_value == "0"; // 課金一時停止メンテ

		messageLabel.gameObject.SetActive(!isCanPay);

		if (!isCanPay)
		{
			var settingParams2 = MasterData.Get<Data.Gen.MstSettingParams>("PAY_CLOSE_MSG");
			// The token [[N]] in the master-data text marks line breaks.
			var alertMessage = settingParams2.sp_value.Replace("[[N]]", "\n");

			messageLabel.text = alertMessage;
			mIsOpen = true;
			return;
		}
		
		// Banners are built only once per instance, so re-enabling after a successful load skips
		// the request.
		if (this.mIsInit)
		{
			return;
		}

		StartCoroutine(this.GetProductsAndBuildBanners());
	}

	private IEnumerator GetProductsAndBuildBanners()
	{
		// The UI lock covers both network waits and is released when the coroutine finishes,
		// including its early exits.
		using (CommonUI.UILock())
		{
			var req = new GetChargesStoneList();
			req.Call();
			while (!req.isDone) yield return null;

			if (req.error != null)
			{
				// Errors go to the shared error handler, as with every GenAPI call.
				SceneManager.ErrorHandler(req.error);
				yield break;
			}

			string[] iapIDs = req.result.disp_list.Select(x => x.Value.product_id).ToArray();

			LazyTask<List<IAPProduct>> productRequest = IAPManager.RequestProductData(iapIDs).ToLazyTask();

			yield return productRequest.Start();
			Exception storeEror = productRequest.Exception;

			if (AgeConfirmationScene.GetIsReturn())
			{
				ShopMenuBase.Close<StonePurchaseScene>(ref mScene, this.gameObject, mOnClose);
			}

			if (storeEror != null)
			{
				// Store errors go to the shared error handler, and no banners are built.
				SceneManager.ErrorHandler(storeEror);
				yield break;
			}

			Debug.Log("商品数： " + productRequest.Result.Count);

			// The array holds at least ScrollNumber entries, and enough for every offer in the
			// server list, since the banner index writes into it.
			GameObject[] spawnedObjects = new GameObject[Math.Max(ScrollNumber, req.result.disp_list.Count)];

			var scrollView = this.ScrollView;
			var uiGrid = scrollView.GetComponentInChildren<UIGrid>();

			// Offers are sorted by their key parsed as an integer, so keys "2" and "10" give 2
			// then 10. The index is the position in that order, not the key itself.
			foreach (var item in req.result.disp_list.OrderBy(x => int.Parse(x.Key)).Select((data, index) => new { data, index }))
			{
				var banner = Instantiate(this.BannerPrefab) as GameObject;
				banner.transform.parent = uiGrid.transform;

				banner.transform.localPosition = Vector3.zero;
				banner.transform.localRotation = Quaternion.identity;
				banner.transform.localScale = Vector3.one;

				var stonePurchaseBanner = banner.GetComponent<StonePurchaseBanner>();
				stonePurchaseBanner.webAPICharge = item.data;
				// Find gives null when the store returned no product with this ID, so a banner can
				// receive a null product.
				stonePurchaseBanner.product = productRequest.Result.Find(_ => _.ProductID == item.data.Value.product_id);

				spawnedObjects[item.index] = banner;
			}

			uiGrid.enabled = true;

			UIScrollView uiScrollView = scrollView.GetComponentInChildren<UIScrollView>();
			uiGrid.Reposition();
			uiScrollView.ResetPosition();
			this.mIsInit = true;

			if (storeEror == null)
			{
				mIsOpen = true;
			}
		}
	}

	public void Reload()
	{
		Debug.Log("Reload()");

		this.ScrollView.Delete();

		StartCoroutine(this.GetProductsAndBuildBanners());
	}
}
