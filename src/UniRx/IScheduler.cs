/*
 * Exposes the current time and schedules actions, optionally after a due time, returning
 * IDisposable handles.
 */
using System;

namespace UniRx
{
    public interface IScheduler
    {
        DateTimeOffset Now { get; }
    
        IDisposable Schedule(Action action);
    
        IDisposable Schedule(TimeSpan dueTime, Action action);
    }
}
