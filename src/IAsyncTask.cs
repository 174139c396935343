using System;

/// <summary>
/// 非同期処理の状態
/// </summary>
public interface IAsyncTask
{
    /// <summary>
    /// 処理が完了したか
    /// </summary>
    bool isDone { get; }

    /// <summary>
    /// 発生したエラー
    /// </summary>
    Exception error { get; }
}

/// <summary>
/// 結果を持つ非同期処理
/// </summary>
public interface IAsyncTask<TResult> : IAsyncTask
{
    /// <summary>
    /// 処理の結果
    /// </summary>
    TResult result { get; }
}
