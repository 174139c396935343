/*
 * Holds an optional preload coroutine for a scene change and hands it out, substituting an empty
 * coroutine when none was given.
 */
using System.Collections;
using UnityEngine;
using UniRx;
///<summary>
///SceneContext
///シーン遷移のコンテキスト
///</summary>
public class SceneContext : ISceneContext
{
    private IEnumerator mPreload;

    public SceneContext(IEnumerator preload)
    {
        this.mPreload = preload;
    }

    public IEnumerator PreLoad()
    {
        // The same enumerator object is returned on every call, so once iterated it will not start
        // over.
        return mPreload ?? NoneRoutine() as IEnumerator;
    }

    IEnumerator NoneRoutine()
    {
        yield break;
    }
}
