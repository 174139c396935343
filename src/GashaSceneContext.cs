using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ガシャ用のシーン間で持ち回るデータ(のような処理をする)クラス
/// </summary>
public class GashaSceneContext : ISceneContext
{
	/// <summary>
	/// ガシャID
	/// </summary>
	public string gashaID
	{
		get;
		set;
	}

	// リセット可能であることを示すパラメーター名
	public List<string> resetKeys
	{
		get;
		private set;
	}

	// ガシャ一覧取得APIのレスポンス
	public WebAPI.Gen.GetGashaList api
	{
		get;
		private set;
	}

	// 読み込んだ素材群
	public AssetLoader assets
	{
		get;
		private set;
	}
	
	/// <summary>
	/// 次シーンに切り替わる直前に挟む処理
	/// </summary>
	public IEnumerator PreLoad()
	{
		// Yielding null once makes this a valid coroutine that resumes one frame later, so the
		// next scene waits only a single frame before opening.
		yield return null;
	}
}
