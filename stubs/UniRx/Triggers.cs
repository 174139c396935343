// Stand-in for the namespace UniRx.Triggers, imported by src but none of its types used (UniRx stand-in).
namespace UniRx.Triggers
{
}
