/*
 * Carries the gasha id, API object and draw list set by the caller; PreLoad fetches nothing and
 * finishes at once.
 */
using System.Collections;
using System.Collections.Generic;
using WebAPI.Gen;

/// <summary>
/// ガシャで引いたカードの一覧へ渡すデータ、引いた結果はGashaMovieSceneContextで取得済み
/// </summary>
public class GashaGetCardListSceneContext : ISceneContext
{
	public string gashaID { get; set; }

	public ExecGasha api { get; set; }

	public List<ExecGasha.ExecGashaResponse.GetList> getList { get; set; }

	public IEnumerator PreLoad()
	{
		yield break;
	}
}
