/*
 * Fetches the present box, then preloads every icon its list will show. The three icon path lists
 * are built from getUserPresentBoxResponse, so the API call must finish first, and PreLoad ends
 * only when the assets are loaded too.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// プレゼントボックスのコンテキスト
/// </summary>
public class PresentBoxSceneeContext : ISceneContext
{
	public AssetLoader assets;
	public WebAPI.Gen.GetUserPresentBox.GetUserPresentBoxResponse getUserPresentBoxResponse;

	public IEnumerator PreLoad()
	{
		var api = new WebAPI.Gen.GetUserPresentBox();
		api.Call();
		while (!api.isDone)
		{
			yield return null;
		}
		if (api.error != null)
		{
			// An API failure is thrown out of PreLoad, so no assets are loaded.
			throw api.error;
		}
		getUserPresentBoxResponse = api.result;

		// 一覧のアイコンはシーンのReloadThumnailと同じものを先に読み込む
		assets = new AssetLoader();
		assets.Add(PresentBoxScene.GetIconPaths(getUserPresentBoxResponse).ToArray());
		assets.Add(PresentBoxScene.GetItemIconPaths(getUserPresentBoxResponse).ToArray());
		assets.Add(PresentBoxScene.GetCategoryIconPaths(getUserPresentBoxResponse).ToArray());
		assets.Load();
		while (!assets.isDone)
		{
			yield return null;
		}
	}
}
