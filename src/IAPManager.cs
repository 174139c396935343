/*
 * Turns the Android billing plugin's callback events into UniRx observables and drives a purchase
 * from store to game server. Before a purchase starts, the product ID is saved in
 * DataStorage.Prefs; once the purchase is consumed, the resulting IAPTransaction is saved instead,
 * until FixTransaction gets a server verdict. InitAndResumeTransaction binds the billing service
 * and recovers either kind of saved state after an interrupted run, so it is expected to be
 * subscribed before RequestProductData or Purchase. Each method issues its plugin call inside
 * Defer and then subscribes to the matching event, so results are caught only when the plugin
 * raises its event after that subscription.
 */
using MsgPack;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UniLinq;
using UniRx;
using UnityEngine;
using WebAPI.Gen;

/// <summary>
/// IAPの管理クラス
/// </summary>
public static class IAPManager
{
    /// <summary>
    /// Prefs key for the product ID of a purchase in flight; it is written before the store
    /// purchase starts and deleted once a transaction has been stored.
    /// </summary>
    private static readonly string SaveKeyInProcessProductID = "IAP_InProcessProductID";
    /// <summary>
    /// Prefs key for the MsgPack-packed transaction that has been consumed in the store but not yet
    /// accepted or rejected by the game server.
    /// </summary>
    private static readonly string SaveKeyInProcessTransaction = "IAP_InProcessTransaction";

    /// <summary>
    /// Android用
    /// </summary>
    private static class Android
    {
        /// <summary>
        /// GoogleIABの課金が有効な端末かの通知
        /// </summary>
        public static UniRx.IObservable<Unit> OnBillingSupportedAsObservable
        {
            get
            {
                // Handlers are attached per subscriber and removed together through the
                // CompositeDisposable; the sequence never completes on its own, so callers bound
                // it with Take.
                return Observable.Create<Unit>(observer => {
                    var supporteds = Observable
                        .FromEvent(h => GoogleIABManager.billingSupportedEvent += h, h => GoogleIABManager.billingSupportedEvent -= h);
                    var notSupporteds = Observable
                        .FromEvent<string>(h => GoogleIABManager.billingNotSupportedEvent += h, h => GoogleIABManager.billingNotSupportedEvent -= h);

                    var disposable = new CompositeDisposable();
                    disposable.Add(supporteds.Subscribe(observer));
                    // The not-supported message becomes an IAPException error, which ends the
                    // subscription and so also detaches the success handler.
                    disposable.Add(notSupporteds.Subscribe(x => observer.OnError(new IAPException(x)), observer.OnError));
                    return disposable;
                });
            }
        }

        /// <summary>
        /// アイテム情報の取得の通知
        /// </summary>
        public static UniRx.IObservable<List<GooglePurchase>> OnQueryInventoryPurchasesAsObservable
        {
            get
            {
                return Observable.Create<List<GooglePurchase>>(observer => {
                    // The two-argument inventory event is adapted to emit only its purchase list;
                    // the SKU observable below listens to the same event, so one query response
                    // can feed both.
                    var successed = Observable
                        .FromEvent<Action<List<GooglePurchase>, List<GoogleSkuInfo>>, List<GooglePurchase>>(
                            h => (purchases, skus) => h(purchases), h => GoogleIABManager.queryInventorySucceededEvent += h, h => GoogleIABManager.queryInventorySucceededEvent -= h);
                    var failure = Observable
                        .FromEvent<string>(h => GoogleIABManager.queryInventoryFailedEvent += h, h => GoogleIABManager.queryInventoryFailedEvent -= h);

                    var disposable = new CompositeDisposable();
                    disposable.Add(successed.Subscribe(observer));
                    disposable.Add(failure.Subscribe(x => observer.OnError(new IAPException(x)), observer.OnError));
                    return disposable;
                });
            }
        }

        /// <summary>
        /// プロダクト情報の取得の通知
        /// </summary>
        public static UniRx.IObservable<List<GoogleSkuInfo>> OnQueryInventorySkusAsObservable
        {
            get
            {
                return Observable.Create<List<GoogleSkuInfo>>(observer => {
                    var successed = Observable
                        .FromEvent<Action<List<GooglePurchase>, List<GoogleSkuInfo>>, List<GoogleSkuInfo>>(
                            h => (purchases, skus) => h(skus), h => GoogleIABManager.queryInventorySucceededEvent += h, h => GoogleIABManager.queryInventorySucceededEvent -= h);
                    var failure = Observable
                        .FromEvent<string>(h => GoogleIABManager.queryInventoryFailedEvent += h, h => GoogleIABManager.queryInventoryFailedEvent -= h);

                    var disposable = new CompositeDisposable();
                    disposable.Add(successed.Subscribe(observer));
                    disposable.Add(failure.Subscribe(x => observer.OnError(new IAPException(x)), observer.OnError));
                    return disposable;
                });
            }
        }

        /// <summary>
        /// 課金処理の通知
        /// </summary>
        public static UniRx.IObservable<GooglePurchase> OnPurchaseAsObservable
        {
            get
            {
                return Observable.Create<GooglePurchase>(observer => {
                    var successed = Observable
                        .FromEvent<GooglePurchase>(h => GoogleIABManager.purchaseSucceededEvent += h, h => GoogleIABManager.purchaseSucceededEvent -= h);
                    // The failure event's integer response code is dropped; only its message
                    // reaches the IAPException.
                    var failure = Observable
                        .FromEvent<Action<string, int>, string>(h => (message, response) => h(message), h => GoogleIABManager.purchaseFailedEvent += h, h => GoogleIABManager.purchaseFailedEvent -= h);

                    var disposable = new CompositeDisposable();
                    disposable.Add(successed.Subscribe(observer));
                    disposable.Add(failure.Subscribe(x => observer.OnError(new IAPException(x)), observer.OnError));
                    return disposable;
                });
            }
        }

        /// <summary>
        /// 消費処理の通知
        /// </summary>
        public static UniRx.IObservable<GooglePurchase> OnConsumeAsObservable
        {
            get
            {
                return Observable.Create<GooglePurchase>(observer => {
                    var successed = Observable
                        .FromEvent<GooglePurchase>(h => GoogleIABManager.consumePurchaseSucceededEvent += h, h => GoogleIABManager.consumePurchaseSucceededEvent -= h);
                    var failure = Observable
                        .FromEvent<string>(h => GoogleIABManager.consumePurchaseFailedEvent += h, h => GoogleIABManager.consumePurchaseFailedEvent -= h);

                    var disposable = new CompositeDisposable();
                    disposable.Add(successed.Subscribe(observer));
                    disposable.Add(failure.Subscribe(x => observer.OnError(new IAPException(x)), observer.OnError));
                    return disposable;
                });
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public static IDisposable Init(string publicKey)
        {
            Debug.Log("IAPManager.Android.Init");

            // Binds the billing service; the returned disposable unbinds it, and the caller owns
            // that disposable.
            GoogleIAB.init(publicKey);
            return Disposable.Create(GoogleIAB.unbindService);
        }

        /// <summary>
        /// プロダクト情報に変換
        /// </summary>
        public static IAPProduct ConvertProduct(GoogleSkuInfo sku)
        {
            return new IAPProduct { ProductID = sku.productId, Name = sku.title, Price = sku.price };
        }

        /// <summary>
        /// トランザクション情報に変換
        /// </summary>
        public static IAPTransaction ConvertTransaction(GooglePurchase purchase)
        {
            // Android purchases carry no transaction ID, so it is left empty; the raw purchase
            // JSON and its signature are what the server checks.
            return new IAPTransaction { ProductID = purchase.productId, Receipt = purchase.originalJson, Signature = purchase.signature, TransactionID = string.Empty };
        }
    }

    /// <summary>
    /// 実行中プロダクトIDの保存
    /// </summary>
    static void SaveInProcessProductID(string productID)
    {
        // Passing null or empty deletes the key, which is how callers mark that no product
        // purchase is in flight.
        if (string.IsNullOrEmpty(productID))
        {
            DataStorage.Prefs.Delete(SaveKeyInProcessProductID);
            return;
        }

        var data = System.Text.Encoding.UTF8.GetBytes(productID);
        DataStorage.Prefs.Write(SaveKeyInProcessProductID, data);
    }

    /// <summary>
    /// 実行中プロダクトIDの読み込み
    /// </summary>
    static string LoadInProcessProductID()
    {
        var productID = default(string);
        // Any read or decode failure is swallowed and yields null, which callers treat the same as
        // nothing saved.
        try
        {
            var data = DataStorage.Prefs.Load(SaveKeyInProcessProductID);
            if (data != null) productID = System.Text.Encoding.UTF8.GetString(data);
        }
        catch (Exception) { }

        return productID;
    }

    /// <summary>
    /// 実行中トランザクションの保存
    /// </summary>
    static void SaveInProcessTransaction(IAPTransaction transaction)
    {
        if (transaction == null)
        {
            DataStorage.Prefs.Delete(SaveKeyInProcessTransaction);
            return;
        }

        // Packed with MsgPack; LoadInProcessTransaction unpacks the same IAPTransaction type from
        // these bytes.
        var packer = new ObjectPacker();
        var data = packer.Pack(transaction);
        DataStorage.Prefs.Write(SaveKeyInProcessTransaction, data);
    }

    /// <summary>
    /// 実行中トランザクションの読み込み
    /// </summary>
    static IAPTransaction LoadInProcessTransaction()
    {
        var transaction = default(IAPTransaction);
        try
        {
            var data = DataStorage.Prefs.Load(SaveKeyInProcessTransaction);
            if (data != null)
            {
                var packer = new ObjectPacker();
                transaction = packer.Unpack<IAPTransaction>(data);
            }
        }
        catch (Exception) { }

        return transaction;
    }

    /// <summary>
    /// 初期化と購入処理の再開
    /// </summary>
    public static UniRx.IObservable<IAPTransaction> InitAndResumeTransaction()
    {
        Debug.Log("IAPManager.InitAndResumeTransaction");

        // Deferred so that init, the quit hook and the prefs read run at subscription time, once
        // per subscriber.
        var resume = Observable.Defer(() =>
        {
            var disposable = Android.Init(AppInfo.info.AndroidStorePublicKey);
            // Unbinds the billing service when the application quits.
            UnityEventProvider.GetInstance().onAppliationQuit += disposable.Dispose;

            var productID = LoadInProcessProductID();
            // With no purchase in flight, the sequence waits for billing to be reported supported,
            // then completes without emitting anything.
            if (string.IsNullOrEmpty(productID))
                return Android.OnBillingSupportedAsObservable.Take(1).SelectMany(_ => Observable.Empty<IAPTransaction>());

            // The inventory query is sent only after billing is supported; its result is caught by
            // the observable returned below, which is subscribed as soon as Defer returns.
            Android.OnBillingSupportedAsObservable.Take(1).Subscribe(_ => GoogleIAB.queryInventory(new string[] { productID }));
            return Android.OnQueryInventoryPurchasesAsObservable.Take(1)
                .Select(xs =>
                {
                    // Every owned purchase in the result is consumed and their count is passed on,
                    // so exactly that many consume successes are awaited; for example, 1 purchase
                    // gives Take(1), and 0 purchases gives Take(0), which completes at once, emits
                    // nothing and leaves the saved product ID in place.
                    GoogleIAB.consumeProducts(xs.Select(x => x.productId).ToArray());
                    return xs.Count;
                })
                .SelectMany(x => Android.OnConsumeAsObservable.Take(x))
                .Select(x => Android.ConvertTransaction(x))
                .Do(x =>
                {
                    // The transaction is stored before the product ID is cleared, so an
                    // interruption between the two still leaves a recoverable record.
                    SaveInProcessTransaction(x);
                    SaveInProcessProductID(null);
                });
        });

        // Read at call time, outside Defer; a transaction saved by an earlier run is emitted first
        // so it can be sent to FixTransaction before anything from the resume.
        var transaction = LoadInProcessTransaction();
        if (transaction != null) resume = resume.StartWith(transaction);

        return resume;
    }

    /// <summary>
    /// プロダクト情報の要求
    /// </summary>
    public static UniRx.IObservable<List<IAPProduct>> RequestProductData(string[] productIDs)
    {
        Debug.Log("IAPManager.RequestProductData(" + string.Join(",", productIDs) + ")");

        return Observable.Defer(() =>
        {
            // The query is issued at subscription; the next successful inventory event supplies
            // the SKUs, converted one-to-one into IAPProduct.
            GoogleIAB.queryInventory(productIDs);

            return Android.OnQueryInventorySkusAsObservable.Take(1)
                .Select(xs => xs
                    .Select(x => Android.ConvertProduct(x))
                    .ToList());
        });
    }

    /// <summary>
    /// 購入処理
    /// </summary>
    public static UniRx.IObservable<IAPTransaction> Purchase(string productID, string title, int price)
    {
        Debug.Log(string.Format("IAPManager.Purchase(productID={0}, title={1}, price={2})", productID, title, price));

        var purchase = Observable.Defer(() =>
        {
            // Opens the store purchase; on success the same product is consumed, and the first
            // consume success is converted into the emitted transaction.
            GoogleIAB.purchaseProduct(productID);

            return Android.OnPurchaseAsObservable.Take(1)
                .Do(_ => GoogleIAB.consumeProduct(productID))
                .SelectMany(_ => Android.OnConsumeAsObservable).Take(1)
                .Select(x => Android.ConvertTransaction(x));
        });

        // The product ID is saved at subscription, before the store purchase opens, so that
        // InitAndResumeTransaction can find and consume the purchase if the app stops midway.
        return Observable.Defer(() =>
            {
                SaveInProcessProductID(productID);
                return purchase;
            }).Do(transaction =>
            {
                // Title and price come from the caller, not the store; the stamped transaction
                // stays saved until FixTransaction clears it.
                SaveInProcessProductID(null);
                transaction.Title = title;
                transaction.Price = price;
                SaveInProcessTransaction(transaction);
            });
    }

    /// <summary>
    /// 購入処理の修復
    /// </summary>
    public static UniRx.IObservable<BuyChargesStone.BuyChargesStoneResponse> FixTransaction(IAPTransaction transaction)
    {
        Debug.Log("IAPManager.FixTransaction");

        // The server request is built from the transaction's fields on each subscription.
        return Observable.Defer(() =>
        {
            // ゲーム本体サーバーからストーン課金確認
            var task = new BuyChargesStone(transaction.ProductID, transaction.Receipt, transaction.Signature, transaction.TransactionID);
            task.Call();
            return task.ToObservable();
        }).Catch<BuyChargesStone.BuyChargesStoneResponse, WebAPI.WebAPIException>(error =>
        {
            // For the listed codes, the saved transaction is deleted and the error is rethrown as
            // IAPException; any other WebAPIException passes through unchanged and the saved
            // transaction is kept, so a later InitAndResumeTransaction emits it again.
            switch (error.ErrorCode)
            {
                case 91702: // 不明なエラー （リトライ回数超過）
                case 91703: // 生成日付が8桁ではない
                case 91704: // 指定した商品IDが存在しない
                case 91705: // レシート or サインが空
                case 91706: // 未申請のトランザクションIDを指定した
                case 91707: // lev.3 の宝石を持っていない状態でストーン購入をしようとした
                case 91708: // すでに完了しているトランザクションが指定された
                case 91709: // レシートに含まれる商品IDとAPiに指定された商品IDが異なる(必ず発生しないが、不正防止の為・・・）
                case 91710: // レシートはあるがサインがない状態でストーン購入をしようとした
                case 91711: // 署名が不正
                    SaveInProcessTransaction(null);// XXX: APIで弾く = ストアゲームのトランザクション情報が間違っているのでレシートとキャッシュを削除
                    Debug.LogError("APIManager.ReceiptError: " + error.ErrorCode);
                    throw new IAPException(error.Message);
            }
            throw error;
        }).Do(_ =>
        {
            // On server success, the saved transaction is cleared before tags are set and the
            // payment is reported.
            SaveInProcessTransaction(null);
            NotificationManager.SetPayedTag();// 決済完了してるのでタグをセット
            NotificationManager.SetPayedDateTag(WebAPI.Time.Now);// 決済完了通知タグのセット

            // Parttytrack トラッキング
            if (!string.IsNullOrEmpty(transaction.Title))
            {
                Debug.Log(string.Format("Partytrack.sendPayment({0}, {1}, {2}, {3})", transaction.Title, 1, "JPY", transaction.Price));
                Partytrack.Partytrack.sendPayment(transaction.Title, 1, "JPY", transaction.Price);
            }
            else
            {
                // Transactions recovered by InitAndResumeTransaction have no title, so the
                // product's name and price are fetched from the store before the payment is
                // reported.
                var query = default(UniRx.IObservable<IAPProduct>);

                GoogleIAB.queryInventory(new string[] { transaction.ProductID });
                query = Android.OnQueryInventorySkusAsObservable.Where(xs => xs.Any(x => x.productId == transaction.ProductID))
                        .Take(1).Select(xs =>
                        {
                            // The Where filter above guarantees that this Find matches, because
                            // only lists containing the product pass through.
                            return xs.Find(x => x.productId == transaction.ProductID);
                        }).Select(x => Android.ConvertProduct(x));

                if (query != null)
                {
                    query.Subscribe(x =>
                    {
                        var title = x.Name;
                        var price = 0;
                        // Every non-digit is stripped before parsing; for example, "¥1,200"
                        // becomes "1200", which gives 1200, and a string with no digits fails to
                        // parse and leaves the price at 0.
                        int.TryParse(Regex.Replace(x.Price, @"[^\d]", string.Empty), out price);
                        Debug.Log(string.Format("Partytrack.sendPayment({0}, {1}, {2}, {3})", title, 1, "JPY", price));
                        Partytrack.Partytrack.sendPayment(title, 1, "JPY", price);
                    });
                }
            }
            // ここまで
        });
    }

    /// <summary>
    /// A hidden MonoBehaviour kept across scene loads, used only to forward OnApplicationQuit to
    /// the static code.
    /// </summary>
    private class UnityEventProvider : MonoBehaviour
    {
        /// <summary>
        /// イベント: アプリケーション終了時
        /// </summary>
        public event Action onAppliationQuit;

        static UnityEventProvider mInstance;

        public static UnityEventProvider GetInstance()
        {
            // Created lazily; Awake runs inside AddComponent while mInstance is still null, so the
            // first instance passes its duplicate check.
            if (mInstance == null)
                mInstance = new GameObject().AddComponent<UnityEventProvider>();

            return mInstance;
        }

        void Awake()
        {
            // Any other instance is destroyed, so at most one forwards the quit event.
            if (mInstance != null && mInstance != this)
            {
                Destroy(gameObject);
                return;
            }

            name = "IAPManager.UnityEventProvider";
            DontDestroyOnLoad(gameObject);
        }

        void OnApplicationQuit()
        {
            // The null check covers the case where nothing has subscribed yet.
            if (onAppliationQuit != null) onAppliationQuit();
        }
    }
}
