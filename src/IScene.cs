using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Each step returns an IEnumerator, so it can run as a coroutine across several frames.
/// </summary>
public interface IScene
{
    /// <summary>
    /// どのシーンにも属さないオブジェクトに勝手に付与される
    /// Instantiateしてシーンに向けて初期化が必要な場合初期化を促すために使用される
    /// </summary>
    GameObject gameObject { get; }

    /// <summary>
    /// シーンの初期化処理
    /// </summary>
    IEnumerator Init();

    /// <summary>
    /// シーンのアンロード処理
    /// </summary>
    IEnumerator Unload();

    /// <summary>
    /// シーンのリソースなどを削除する
    /// </summary>
    IEnumerator Dispose();
}
