/*
 * Receives values through OnNext and termination through OnError or OnCompleted.
 */
using System;

namespace UniRx
{
    public interface IObserver<T>
    {
        void OnCompleted();
        void OnError(Exception error);
        void OnNext(T value);
    }
}
