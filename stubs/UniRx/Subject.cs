// Stand-in for UniRx's Subject<T> (UniRx stand-in).
using System;
using System.Collections.Generic;

namespace UniRx
{
	// Passes each notification to the current observers; after OnError/OnCompleted a new observer gets that end at once.
	public class Subject<T> : IObservable<T>, IObserver<T>
	{
		readonly List<IObserver<T>> mObservers = new List<IObserver<T>>();
		bool mStopped;
		Exception mError;

		public void OnNext(T value)
		{
			if (mStopped) return;
			foreach (var observer in mObservers.ToArray())
			{
				if (mObservers.Contains(observer)) observer.OnNext(value);
			}
		}

		/// <summary>
		/// A null error is not rejected here, unlike UniRx's Subject, which throws
		/// ArgumentNullException; later subscribers then get OnCompleted instead of an error.
		/// </summary>
		public void OnError(Exception error)
		{
			if (mStopped) return;
			mStopped = true;
			mError = error;
			foreach (var observer in TakeObservers()) observer.OnError(error);
		}

		public void OnCompleted()
		{
			if (mStopped) return;
			mStopped = true;
			foreach (var observer in TakeObservers()) observer.OnCompleted();
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (mStopped)
			{
				if (mError != null) observer.OnError(mError);
				else observer.OnCompleted();
				return Disposable.Empty;
			}
			mObservers.Add(observer);
			return Disposable.Create(() => mObservers.Remove(observer));
		}

		IObserver<T>[] TakeObservers()
		{
			var observers = mObservers.ToArray();
			mObservers.Clear();
			return observers;
		}
	}
}
