/*
 * Fetches the gasha list from the web API, records which gashas allow a box reset, and loads each
 * gasha's title and background images. PreLoad is a coroutine that waits for each step to finish
 * before starting the next, and throws that step's error if it has one.
 */
using System.Collections;
using System.Collections.Generic;
using UniLinq;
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
		api = new WebAPI.Gen.GetGashaList();
		api.Call();
		// Yielding null resumes on the next frame, so waiting does not block.
		while (!api.isDone)
		{
			yield return null;
		}
		if (api.error != null)
		{
			throw api.error;
		}

		// BOXをリセットできるガシャ
		resetKeys = api.result.gasha_list
			.Where(x => x.Value.box_reset_flg == 1)
			.Select(x => x.Key)
			.ToList();

		// タイトルと背景画像
		assets = new AssetLoader();
		foreach (var gasha in api.result.gasha_list.Values)
		{
			// A title_img of "t1" becomes "Gasha/t1"; background images get the same prefix.
			assets.Add(string.Format("Gasha/{0}", gasha.title_img));
			assets.Add(gasha.background_images.Values.Select(x => string.Format("Gasha/{0}", x)).ToArray());
		}
		assets.Load();
		while (!assets.isDone)
		{
			yield return null;
		}
		if (assets.error != null)
		{
			throw assets.error;
		}
	}
}
