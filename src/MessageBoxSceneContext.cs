/// <summary>
/// MessageBoxSceneのコンテキスト、事前取得するものはない
/// </summary>
public class MessageBoxSceneContext : SceneContext
{
	/// <summary>
	/// Takes no arguments and passes null to the base constructor.
	/// </summary>
	public MessageBoxSceneContext() : base(null)
	{
	}
}
