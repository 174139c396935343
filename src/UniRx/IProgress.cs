/*
 * Single-method contract for reporting progress values of type T.
 */
using System;
namespace UniRx
{
    public interface IProgress<T>
    {
        void Report(T value);
    }
}
