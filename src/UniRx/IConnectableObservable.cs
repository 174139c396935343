/*
 * An observable that adds Connect, which returns an IDisposable for the connection.
 */
using System;

namespace UniRx
{
    public interface IConnectableObservable<T> : IObservable<T>
    {
        IDisposable Connect();
    }
}
