// Stand-in for Prime31's GoogleIABManager: the billing events, raised on a later frame as the plug-in answers.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;
	// Never raised here: billing is always supported, queries never fail and purchases never succeed.
#pragma warning disable CS0067
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
#pragma warning restore CS0067

	static GoogleIABManager mInstance;
	readonly Queue<Action> mPending = new Queue<Action>();

	// The answers of GoogleIAB's calls; each is raised from Update, never inside the call.
	internal static void PostBillingSupported() { Post(() => billingSupportedEvent?.Invoke()); }
	internal static void PostQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { Post(() => queryInventorySucceededEvent?.Invoke(purchases, skus)); }
	internal static void PostPurchaseFailed(string message, int response) { Post(() => purchaseFailedEvent?.Invoke(message, response)); }
	internal static void PostConsumePurchaseSucceeded(GooglePurchase purchase) { Post(() => consumePurchaseSucceededEvent?.Invoke(purchase)); }
	internal static void PostConsumePurchaseFailed(string message) { Post(() => consumePurchaseFailedEvent?.Invoke(message)); }

	static void Post(Action raise)
	{
		if (mInstance == null)
		{
			var go = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(go);
			mInstance = go.AddComponent<GoogleIABManager>();
		}
		mInstance.mPending.Enqueue(raise);
	}

	void Update()
	{
		// Only what was queued before this frame; answers posted by handlers wait for the next.
		for (int n = mPending.Count; n > 0; n--)
		{
			mPending.Dequeue()();
		}
	}
}
