// Stand-in for UniRx's SerialDisposable (UniRx stand-in).
using System;

namespace UniRx
{
	// Holds one disposable; setting a new one disposes the old one, and once disposed, anything set is disposed at once.
	public class SerialDisposable : ICancelable
	{
		IDisposable mCurrent;

		public bool IsDisposed { get; private set; }

		public IDisposable Disposable
		{
			get { return mCurrent; }
			set
			{
				var old = mCurrent;
				if (IsDisposed) old = value;
				else mCurrent = value;
				if (old != null) old.Dispose();
			}
		}

		public void Dispose()
		{
			if (IsDisposed) return;
			IsDisposed = true;
			var old = mCurrent;
			mCurrent = null;
			if (old != null) old.Dispose();
		}
	}
}
