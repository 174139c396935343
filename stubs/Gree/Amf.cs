// Stand-in for GREE's AMF serializer namespaces: TutorialPlayer.cs only imports them.
namespace Gree.Unity.Amf
{
	internal static class AmfNamespace
	{
	}
}

namespace GreeSerialize.Unity
{
	internal static class GreeSerializeNamespace
	{
	}
}
