/*
 * Enum of four count-change statuses: Increment, Decrement, Empty and Max.
 */
namespace UniRx
{
    public enum CountChangedStatus
    {
        Increment,
        Decrement,
        Empty,
        Max
    }
}
