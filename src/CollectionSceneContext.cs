/*
 * Preloads the collection scene: it fetches the collection list from the server, then loads icons
 * only for cards listed in that response. Either step's error is thrown out of PreLoad, and the
 * loader is kept for the scene to dispose.
 */
using System.Collections;
using UniLinq;
using UnityEngine;

/// <summary>
/// 図鑑のコンテキスト
/// </summary>
public class CollectionSceneContext : ISceneContext
{
	public WebAPI.Gen.GetCardCollectionList.GetCardCollectionListResponse getCardCollectionListResponse { get; private set; }

	public AssetLoader assets { get; private set; }

	public IEnumerator PreLoad()
	{
		var api = new WebAPI.Gen.GetCardCollectionList();
		api.Call();
		while (!api.isDone)
		{
			yield return null;
		}
		if (api.error != null)
		{
			// The icon step below filters on this response, so it must not run after a failed
			// call.
			throw api.error;
		}
		getCardCollectionListResponse = api.result;

		// アイコンは図鑑に載ったカードの分だけ
		assets = new AssetLoader();
		// A collection row is skipped when the response lacks its Id or its card info row is
		// missing, so only icons for recorded cards are loaded.
		assets.Add((from x in MasterData.All<Data.Gen.MstCardCollection>()
			where getCardCollectionListResponse.collection_list.ContainsKey(x.Id)
			let info = MasterData.Get<Data.Gen.MstCardInfo>(x.mcc_cid.ToString())
			where info != null
			select info.GetIconPath()).ToArray());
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
