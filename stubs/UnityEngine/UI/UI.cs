// Stand-in for the UnityEngine.UI namespace: src only imports it (three FriendApproval files), so it holds a single empty marker.
namespace UnityEngine.UI
{
	internal static class NamespaceMarker { }
}
