using UnityEngine;
/// <summary>
/// The constraint means every context given to SetContext also provides PreLoad.
/// </summary>
public interface IScene<TContext> : IScene where TContext : ISceneContext
{
    /// <summary>
    /// コンテキストの設定
    /// </summary>
    /// <param name="context">選択対象</param>
    void SetContext(TContext context);
}
