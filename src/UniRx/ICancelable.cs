/*
 * A disposable whose IsDisposed property reports whether disposal has already happened.
 */
using System;
namespace UniRx
{
    public interface ICancelable : IDisposable
    {
        bool IsDisposed { get; }
    }
}
