/*
 * Names the three observer notification kinds: next value, error and completion.
 */
namespace UniRx
{
    public enum NotificationKind
    {
        OnNext,
        OnError,
        OnCompleted
    }
}
