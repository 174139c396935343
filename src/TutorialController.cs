/*
 * Runs a tutorial whose progress is stored in PlayerData.Status.TutorialStatus, a string with one
 * character per flag where '0' means not finished. The progress helpers read that string to find
 * the next step and the scene to resume in. SendFinishFlag replaces the string with the server's
 * copy. The display helpers first get the TutorialScene instance, loading it additively if needed,
 * then open navi or slide dialogs or overlay guide icons from its prefabs. WaitFor and Trigger
 * share one subject, so tutorial code can pause until other code reports a named event.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using SlideViewer;

public static class TutorialController
{
    /// <summary>
    /// Shared by WaitFor and Trigger. A plain Subject keeps no history, so a key triggered before
    /// anyone waits for it is lost.
    /// </summary>
    static readonly Subject<string> WaitingTriggerSubject = new Subject<string>();

    /// <summary>
    /// Emits at once when an instance already exists, otherwise only after GetSceneRoutine has
    /// loaded the scene; either way the value is TutorialScene.Instance read at emit time.
    /// </summary>
    static IObservable<TutorialScene> GetScene()
    {
        if (TutorialScene.Instance != null)
        {
            return Observable.Return(TutorialScene.Instance);
        }
        else
        {
            return GetSceneRoutine().ToObservable().Select(_ => TutorialScene.Instance);
        }
    }

    private static IEnumerator GetSceneRoutine()
    {
        // The UI stays locked for the whole load, including the polling below, until the using
        // block exits.
        using (CommonUI.UILock())
        {
            yield return Application.LoadLevelAdditiveAsync("TutorialScene");
            // The level can finish loading before Instance is set, so this checks again every
            // frame until it is non-null.
            while (TutorialScene.Instance == null)
            {
                yield return null;
            }
        }
    }

    #region チュートリアル進行状態管理

    /// <summary>
    /// Flag n maps to character n-1 of the status string; e.g. with "110", flag 2 reads '1' and is
    /// finished, while flag 3 reads '0' and is not. A missing status, or a string too short to
    /// reach the index, counts as not finished.
    /// </summary>
    public static bool IsFinished(TutorialFlag flag)
    {
        var index = (int)flag - 1;
        if (PlayerData.Status == null || string.IsNullOrEmpty(PlayerData.Status.TutorialStatus) || PlayerData.Status.TutorialStatus.Length <= index)
        {
            return false;
        }
        var f = PlayerData.Status.TutorialStatus[index];
        return f != '0';
    }

    public static IObservable<Unit> SendFinishFlag(TutorialFlag flag)
    {
        // Defer runs the finished check at subscription time, so it sees the current status; a
        // finished flag completes without a request.
        return Observable.Defer(() =>
        {
            if (IsFinished(flag))
            {
                return Observable.Return(Unit.Default);
            }
            // Finally disposes this token on success, error or unsubscription.
            var token = CommonUI.ShowLoadingIndicator(false);
            var task = new WebAPI.Gen.UpdateTutorialStatus((int)flag);
            task.Call();
            return task.ToObservable()
                .Do(response =>
                {
                    // The whole local string is replaced, so later IsFinished and
                    // GetInProgressFlag calls see the server's state.
                    PlayerData.Status.TutorialStatus = response.tutorial_status;
                })
                .Finally(() => { token.Dispose(); })
                .Select(_ => Unit.Default);
        });
    }

    /// <summary>
    /// Returns the first unfinished flag: a first '0' at index i gives flag i+1, e.g. "1101" gives
    /// 3. With no '0', e.g. "111", it gives Length+1 = 4; a missing or empty status gives 1.
    /// </summary>
    public static TutorialFlag GetInProgressFlag()
    {
        var flag = 0;
        if (PlayerData.Status != null && !string.IsNullOrEmpty(PlayerData.Status.TutorialStatus))
        {
            var i = PlayerData.Status.TutorialStatus.IndexOf('0');
            if (i < 0)
            {
                flag = PlayerData.Status.TutorialStatus.Length;
            }
            else
            {
                flag = i;
            }
        }
        var currentFlag = (TutorialFlag)(flag + 1);
        return currentFlag;
    }

    /// <summary>
    /// Opens the scene that hosts the current step; several steps share a scene, e.g. every battle
    /// step opens BattleMainScene.
    /// </summary>
    public static void SendToInProgressScene()
    {
        var currentFlag = GetInProgressFlag();
        Debug.Log("Tutorial SendTpInProgressScene: " + currentFlag);
        switch (currentFlag)
        {
            case TutorialFlag.Download:
                SceneManager.ChangeScene("InitialDownloadScene", new InitialDownloadSceneContext());
                break;
            case TutorialFlag.RegisterName:
                SceneManager.ChangeScene("InitialDownloadScene", new InitialDownloadSceneContext());
                break;
            case TutorialFlag.Prologue:
                // 強制ダウンロード
                SceneManager.ChangeScene("InitialDownloadScene", new InitialDownloadSceneContext());
                break;
            case TutorialFlag.SelectQuest1:
                SceneManager.ChangeScene("QuestScene", new QuestSceneContext(0));
                break;
            case TutorialFlag.PrologueQuest1:
                SceneManager.ChangeScene("BattleMainScene", new BattleMainSceneContext(), true);
                break;
            case TutorialFlag.BattleQuest1:
                SceneManager.ChangeScene("BattleMainScene", new BattleMainSceneContext(), true);
                break;
            case TutorialFlag.EpilogueQuest1:
                SceneManager.ChangeScene("BattleMainScene", new BattleMainSceneContext(), true);
                break;
            case TutorialFlag.NavigateGasha:
                SceneManager.ChangeScene("QuestScene", new QuestSceneContext(0));
                break;
            case TutorialFlag.DrawGasha:
                SceneManager.ChangeScene("GashaScene", new GashaSceneContext());
                break;
            case TutorialFlag.NavigatePartyEdit:
                SceneManager.ChangeScene("GashaScene", new GashaSceneContext());
                break;
            case TutorialFlag.PartyEdit:
                SceneManager.ChangeScene("CharacterMenuScene");
                break;
            case TutorialFlag.SelectQuest2:
                SceneManager.ChangeScene("QuestScene", new QuestSceneContext(0));
                break;
            case TutorialFlag.PrologueQuest2:
                SceneManager.ChangeScene("BattleMainScene", new BattleMainSceneContext(), true);
                break;
            case TutorialFlag.BattleQuest2:
                SceneManager.ChangeScene("BattleMainScene", new BattleMainSceneContext(), true);
                break;
            case TutorialFlag.EpilogueQuest2:
                SceneManager.ChangeScene("BattleMainScene", new BattleMainSceneContext(), true);
                break;
            case TutorialFlag.NavigateMedalGasha:
                SceneManager.ChangeScene("QuestScene", new QuestSceneContext(0));
                break;
            case TutorialFlag.DrawMedalGasha:
                SceneManager.ChangeScene("GashaScene", new GashaSceneContext());
                break;
            case TutorialFlag.EndComment:
                SceneManager.ChangeScene("GashaScene", new GashaSceneContext());
                break;
                
            // Any flag value without a case above is logged as an error and sent to MypageScene.
            default:
                Debug.LogError(string.Format("Invalid TutorialStatus={0}, {1}", PlayerData.Status.TutorialStatus, currentFlag));
                SceneManager.ChangeScene("MypageScene", new MypageSceneContext());
                break;
        }
    }

    #endregion

    public static IObservable<Unit> ShowNaviMessage(string message, bool showShinoa = false, bool showGuren = false, bool isCover = true)
    {
        return ShowNaviMessageCore(message, showShinoa, showGuren, isCover).ToObservable();
    }

    /// <summary>
    /// Finishes only after the dialog's close callback sets closed; a failure to get the scene is
    /// rethrown and reaches subscribers as an error.
    /// </summary>
    static IEnumerator ShowNaviMessageCore(string message, bool showShinoa, bool showGuren, bool isCover)
    {
        var sceneTask = GetScene().ToLazyTask();
        yield return sceneTask.Start();
        if (sceneTask.Exception != null)
        {
            throw sceneTask.Exception;
        }
        var scene = sceneTask.Result;
        var closed = false;
        var naviDialog = CommonUI.OpenDialog(scene.NaviDialogPrefab.gameObject, () => closed = true, isCover).GetComponent<TutorialNaviDialog>();
        naviDialog.Text.text = message;
        naviDialog.Shinoa.gameObject.SetActive(showShinoa);
        naviDialog.Guren.gameObject.SetActive(showGuren);
        // After 0.3 seconds of unscaled time the Lock widget is hidden; the null check covers a
        // dialog already closed and destroyed by then.
        Observable.Return(Unit.Default)
                .Delay(System.TimeSpan.FromSeconds(0.3f), Scheduler.MainThreadIgnoreTimeScale)
                .Subscribe(_ =>
                {
                    if (naviDialog != null)
                    {
                        naviDialog.Lock.gameObject.SetActive(false);
                    }
                })
                ;
        // An empty back-button callback is held while the dialog is open and disposed once it
        // closes.
        var lockBack = CommonUI.BackButton.AddCallback(() => {}, false);
        while (!closed)
        {
            yield return null;
        }
        lockBack.Dispose();
    }

    public static IObservable<Unit> ShowSlideShow(string slideshowID, int page)
    {
        return ShowSlideShowCore(slideshowID, page).ToObservable();
    }

    static IEnumerator ShowSlideShowCore(string slideshowID, int page)
    {
        var sceneTask = GetScene().ToLazyTask();
        yield return sceneTask.Start();
        if (sceneTask.Exception != null)
        {
            throw sceneTask.Exception;
        }
        var scene = sceneTask.Result;
        // Pages are numbered from 1; e.g. slideshowID "A" with page 3 gives "Tutorial/Slide/A_1"
        // to "A_3", and page 0 gives no keys.
        var assetKeys = Enumerable.Range(0, page).Select(x => string.Format("Tutorial/Slide/{0}_{1}", slideshowID, x + 1)).ToArray();
        using (var loader = new AssetLoader())
        {
            loader.Add(assetKeys);
            loader.Load();
            while (!loader.isDone) { yield return null; }
            if (loader.error != null)
            {
                throw loader.error;
            }
            // An asset that is not a Texture becomes a null entry, keeping the array aligned with
            // the keys.
            var textures = assetKeys.Select(x => loader.Get(x) as Texture).ToArray();
            using (CommonUI.BackButton.AddCallback(() => { }))
            {
                var ret = false;
                var slideDialog = CommonUI.OpenDialog(scene.SlideDialogPrefab.gameObject).GetComponent<TutorialSlideDialog>();
                // The wait below ends only when the viewer raises OnFinished.
                slideDialog.SlideViewer.GetComponent<SlideViewer.SlideViewer>().OnFinished.AddListener(() => ret = true);
                slideDialog.SlideViewer.SetTextures(textures);
                while (!ret)
                {
                    yield return null;
                }
                // One more frame passes before the using blocks dispose the back-button callback
                // and the loader.
                yield return Observable.Return(Unit.Default)
                    .DelayFrame(1)
                    .ToYieldInstruction();
            }
        }
    }

    public static System.IDisposable ShowGuideAllow(Vector3 position)
    {
        return ShowGuideIcon(x => x.GuideArrow, position);
    }

    public static System.IDisposable ShowGuideFlickSide(Vector3 position)
    {
        return ShowGuideIcon(x => x.GuideFlickSide, position);
    }

    public static System.IDisposable ShowGuideFlickDown(Vector3 position)
    {
        return ShowGuideIcon(x => x.GuideFlickDown, position);
    }

    public static System.IDisposable ShowGuideTap(Vector3 position)
    {
        return ShowGuideIcon(x => x.GuideTap, position);
    }

    /// <summary>
    /// Returns a token at once while the scene may still be loading. If the caller disposes the
    /// token before the scene arrives, the check below skips the icon. Once the icon exists,
    /// disposing the token destroys it.
    /// </summary>
    static System.IDisposable ShowGuideIcon(System.Func<TutorialScene, GameObject> prefabAccessor, Vector3 position)
    {
        var token = new SerialDisposable();
        GetScene().Subscribe(scene =>
        {
            if (token.IsDisposed)
            {
                return;
            }
            var icon = CommonUI.Instance.Overlay.AddChild(prefabAccessor(scene), false);
            icon.transform.localPosition = position;
            token.Disposable = Disposable.Create(() => Object.Destroy(icon));
        });
        return token;
    }

    /// <summary>
    /// Like ShowGuideIcon, but a TweenPosition moves the icon from from to to over 2 seconds in
    /// Loop style, until the token is disposed.
    /// </summary>
    public static System.IDisposable ShowGuideMove(Vector3 from, Vector3 to)
    {
        var token = new SerialDisposable();
        GetScene().Subscribe(scene =>
        {
            if (token.IsDisposed)
            {
                return;
            }
            var icon = CommonUI.Instance.Overlay.AddChild(scene.GuideMove, false);
            icon.transform.localPosition = from;
            // TweenPosition
            var tp = icon.AddComponent<TweenPosition>();
            tp.from = from;
            tp.to = to;
            tp.style = UITweener.Style.Loop;
            tp.duration = 2f;
            token.Disposable = Disposable.Create(() => Object.Destroy(icon));
        });
        return token;
    }

    /// <summary>
    /// Emits once and completes on the first Trigger call with an equal key after subscription;
    /// e.g. waiting for "tap", Trigger("next") is ignored and Trigger("tap") completes it.
    /// </summary>
    public static IObservable<Unit> WaitFor(string key)
    {
        return WaitingTriggerSubject
                .Where(x => x == key)
                .Take(1)
                .Select(_ => Unit.Default)
                ;
    }

    /// <summary>
    /// Delivers the key to every current WaitFor subscription; those waiting for other keys ignore
    /// it.
    /// </summary>
    public static void Trigger(string key)
    {
        WaitingTriggerSubject.OnNext(key);
    }
}
