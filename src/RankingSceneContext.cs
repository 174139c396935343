/// <summary>
/// RankingSceneのコンテキスト、idはWebViewのリンクの引数
/// </summary>
public class RankingSceneContext : SceneContext
{
	public string id;

	/// <summary>
	/// The base receives null, and id is left for the caller to set.
	/// </summary>
	public RankingSceneContext() : base(null)
	{
	}
}
