// Stand-in for the Cute framework namespace: TutorialPlayer.cs only imports it.
namespace Cute
{
	internal static class CuteNamespace
	{
	}
}
