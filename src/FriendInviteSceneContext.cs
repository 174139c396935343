/// <summary>
/// FriendInviteSceneのコンテキスト、事前取得するものはない
/// </summary>
public class FriendInviteSceneContext : SceneContext
{
	/// <summary>
	/// Takes no arguments and passes null to the base constructor.
	/// </summary>
	public FriendInviteSceneContext() : base(null)
	{
	}
}
