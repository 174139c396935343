/*
 * Drives one scene change as a coroutine, so PreLoad runs while the old scenes are unloaded but
 * not yet disposed. Subscribers of mChangeSceneEventDispatcher receive the new scene's name after
 * every new scene has finished Init and before the fade-in.
 */
using System.Collections;
using UniRx;
using UnityEngine;

///<summary>
///SceneManager
///シーン遷移の処理本体
///</summary>
public static partial class SceneManager
{
    /// <summary>
    /// フェードアウト、現在のシーンの終了、次のシーンの事前取得、現在のシーンの破棄、読み込み、初期化、フェードインの順に遷移する
    /// </summary>
    static IEnumerator ChangeSceneRoutine<TContext>(string nextScene, TContext context, bool showLongLoading) where TContext : ISceneContext
    {
        // The optional long-loading indicator is released in finally, even when a step such as
        // PreLoad throws.
        var loading = showLongLoading ? CommonUI.ShowLoadingIndicator(false) : null;
        try
        {
            yield return FadeScreen(0, 1).ToLazyTask().Start();

            // 今のシーンを抜けてから次のシーンの事前取得(チュートリアルの進み具合は抜けるときに送られる)
            var currentScenes = GetScenes();
            foreach (var scene in currentScenes)
            {
                yield return scene.Unload();
            }
            if (context != null)
            {
                yield return context.PreLoad();
            }
            ChengeSceneCheckPoint();

            foreach (var scene in currentScenes)
            {
                yield return scene.Dispose();
            }
            CommonUI.BackButton.Clear();

            yield return LoadLevel(nextScene);

            // GetScenes now returns the newly loaded scenes, and those without IScene<TContext>
            // get Init with no context.
            foreach (var scene in GetScenes())
            {
                var contextScene = scene as IScene<TContext>;
                if (contextScene != null)
                {
                    contextScene.SetContext(context);
                }
                yield return scene.Init();
            }
            mChangeSceneEventDispatcher.OnNext(nextScene);

            yield return FadeScreen(1, 0).ToLazyTask().Start();
        }
        finally
        {
            if (loading != null)
            {
                loading.Dispose();
            }
        }
    }
}
