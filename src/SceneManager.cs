/*
 * Runs scene changes one at a time: each request becomes a ChangeSceneProcessor that takes the
 * CommonUI lock, marks itself current and subscribes to its routine. A request made while another
 * runs waits in a single pending slot, which the running processor's Finally block starts after
 * releasing the lock. Errors from a routine go to ErrorHandler, which shows a dialog, opens
 * MaintenanceScene or returns to the title through EmptyScene. FadeScreen animates one shared
 * black cover on the overlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
///<summary>
///SceneManager
///シーン遷移の管理
///</summary>
public static partial class SceneManager
{
    private static Subject<string> mChangeSceneEventDispatcher = new Subject<string>();
    /// <summary>シーン遷移時にイベントを発行する</summary>
    public static UniRx.IObservable<string> ChangeSceneEventDispatcher
    {
        get { return mChangeSceneEventDispatcher; }
    }


    private static ChangeSceneProcessor currentChangingProcessor;
    /// <summary>
    /// Only one request can wait: calling A, then B and C while A runs, drops B and runs C after A
    /// finishes.
    /// </summary>
    private static ChangeSceneProcessor pendingChangingProcessor;

    public static IEnumerator LoadLevel(string levelName)
    {
        var op = Application.LoadLevelAsync(levelName);

        // Polls once per frame, so the routine ends on the first frame the load reports done.
        while (!op.isDone)
        {
            yield return null;
        }
    }

    public static IEnumerator LoadLevelAdditive(string levelName)
    {
        var op = Application.LoadLevelAdditiveAsync(levelName);

        while (!op.isDone)
        {
            yield return null;
        }
    }

    public static void ChangeScene(string nextScene)
    {
        ChangeScene<ISceneContext>(nextScene, null);
    }

    public static void ChangeScene<TContext>(string nextScene, TContext context, bool showLongLoading = false) where TContext : ISceneContext
    {
        // The lambda defers ChangeSceneRoutine until subscription, so a queued request builds its
        // routine only when it actually starts.
        var proc = new ChangeSceneProcessor(() => ChangeSceneRoutine(nextScene, context, showLongLoading));

        if (currentChangingProcessor != null)
        {
            Debug.Log(string.Format("ChangeScene({0}) is pending.", nextScene)); // because system is using a lock.
            pendingChangingProcessor = proc;
        }
        else
        {
            proc.Start();
        }
    }

    private static void ChengeSceneCheckPoint()
    {
        // Cancels the running change only when a request is waiting; disposing its subscription
        // runs the Finally block, which unlocks the UI and starts the waiting processor.
        if (pendingChangingProcessor != null)
        {
            currentChangingProcessor.Cancel();
        }
    }

    static IEnumerable<IScene> GetScenes()
    {
        return GameObject.FindObjectsOfType(typeof(MonoBehaviour)).OfType<IScene>().ToArray();
    }

    static UIWidget TransitionFadeCover;

    /// <summary>
    /// The cover is created at call time, but alpha changes only once the result is subscribed;
    /// with frame = 0 there are no updates and Last signals an error.
    /// </summary>
    static UniRx.IObservable<Unit> FadeScreen(float from, float to, int frame = 6)
    {
        if (TransitionFadeCover == null)
        {
            TransitionFadeCover = CommonUI.Instance.Overlay.AddChild(CommonUI.Instance.BlackCoverPrefab.gameObject, true).GetComponent<UIWidget>();
            var c = Color.black;
            c.a = from;
            TransitionFadeCover.color = c;
        }
        else
        {
            // Later calls ignore from and start at the cover's current alpha, so an interrupted
            // fade continues without a jump.
            from = TransitionFadeCover.color.a;
        }

        return Observable.EveryUpdate()
            .Take(frame)
            .Select(f =>
            {
                // f counts from 0, so with frame = 6, t runs 1/6 … 6/6 and the last step sets
                // alpha exactly to to.
                var t = (f + 1) / (float)frame;
                var c = Color.black;
                c.a = Mathf.Lerp(from, to, t);
                TransitionFadeCover.color = c;
                return Unit.Default;
            }).Last();
    }

    class ChangeSceneProcessor
    {
        Func<IEnumerator> coroutine;
        IDisposable cancelToken;

        public ChangeSceneProcessor(Func<IEnumerator> coroutine)
        {
            this.coroutine = coroutine;
        }

        public void Start()
        {
            // Released only in Finally, which runs on completion, after a caught error, or on
            // cancel.
            var lockToken = CommonUI.UILock();
            currentChangingProcessor = this;

            cancelToken = Observable.FromCoroutine(coroutine)
                .CatchIgnore((Exception ex) =>
                {
                    // CatchIgnore completes the sequence after this call, so Finally still runs,
                    // and ErrorHandler runs while this processor is still current.
                    ErrorHandler(ex);
                })
                .Finally(() =>
                {
                    lockToken.Dispose();

                    // finished changing scene
                    currentChangingProcessor = null;

                    if (pendingChangingProcessor != null)
                    {
                        var processor = pendingChangingProcessor;
                        // Emptying the slot before Start keeps this request from being started a
                        // second time when its own Finally block runs.
                        pendingChangingProcessor = null;
                        processor.Start();
                    }
                })
                .Subscribe();
        }

        public void Cancel()
        {
            if (cancelToken != null)
            {
                cancelToken.Dispose();
                cancelToken = null;
            }
        }
    }

    /// <summary>
    /// Checks run in order: CrossDateLineException, then GameStatus, then ServerVersionUpdate; a
    /// WebAPI error with GameStatus 0 and no update falls through to the generic dialog.
    /// </summary>
    public static void ErrorHandler(Exception error)
    {
        {
            Debug.Log("SceneManager.ErrorHandler: " + error.GetType() + "(" + error.Message + ")" + "\n" + error.ToString() + "\n----\n" + error.StackTrace);

            if (error is CrossDateLineException)
            {
                CommonUI.OpenErrorDialog(
                    title: "日付が変わりました",
                    ok_button: "OK",
                    onok: () => {
                        ResetGame();
                    }
                );

                return;
            }
            else if (error is WebAPI.WebAPIException)
            {
                // Non-zero GameStatus opens MaintenanceScene without a dialog; from a processor's
                // error path that change is still current, so this request waits and starts from
                // its Finally block.
                if ((error as WebAPI.WebAPIException).GameStatus != 0)
                {
                    foreach (var x in CommonUI.Instance.Overlay.Children)
                    {
                        x.SetActive(false);
                    }
                    ChangeScene("MaintenanceScene");
                    return;
                }
                else if ((error as WebAPI.WebAPIException).ServerVersionUpdate)
                {
                    CommonUI.OpenErrorDialog(
                        title: "更新データがあります。\nタイトル画面へ戻ります。",
                        ok_button: "OK",
                        onok: () => {
                            ResetGame();
                        }
                    );

                    return;
                }
            }

            // Unknown Error
            {
                string title = "エラーが発生しました";
                if (error is WebAPI.WebAPIException)
                {
                    // 90004 gets a fixed message; any other ErrorCode appears in the title, e.g.
                    // code=123.
                    switch ((error as WebAPI.WebAPIException).ErrorCode)
                    {
                        case 90004:
                            title = "セッションがタイムアウトしました。";
                            break;
                        default:
                            // エラーダイアログにエラーコードを表示する
                            title = string.Format("エラーが発生しました\ncode={0}", (error as WebAPI.WebAPIException).ErrorCode);
                            break;
                    }
                }
                else if (error is UniRx.WWWErrorException)
                {
                    // エラーダイアログにエラーコードを表示する
                    title = string.Format("エラーが発生しました\ncode={0}", (uint)(error as UniRx.WWWErrorException).StatusCode);
                }

                Debug.LogError("SceneManager.ErrorHandler unexpected Error: " + error.GetType() + "(" + error.Message + ") " + error.ToString());

                CommonUI.OpenErrorDialog(
                    title: title,
                    ok_button: "タイトルに戻る",
                    onok: () => {
                        ResetGame();
                    }
                );

                return;
            }
        }
    }

    /// <summary>ゲームをタイトル画面から再開する</summary>
    static void ResetGame()
    {
        // ここでオーバーレイをすべて消します
        foreach (var x in CommonUI.Instance.Overlay.Children)
        {
            x.SetActive(false);
        }

        // EmptyScene loads directly, outside the ChangeScene queue and without the UI lock;
        // TitleScene is requested once that load completes and the observable emits.
        Observable.ToObservable(LoadLevel("EmptyScene")).Subscribe(_ => ChangeScene("TitleScene"));
    }
}
