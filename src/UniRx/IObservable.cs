/*
 * Push-source contract: Subscribe registers an observer and returns an IDisposable subscription.
 */
using System;

namespace UniRx
{
    public interface IObservable<T>
    {
        IDisposable Subscribe(IObserver<T> observer);
    }
}
