/*
 * Scene context contract; PreLoad returns an IEnumerator that callers iterate step by step.
 */
using System.Collections;
using System.Collections.Generic;
public interface ISceneContext
{
    /// <summary>
    /// シーンに必要な情報の事前取得処理
    /// </summary>
    IEnumerator PreLoad();
}
