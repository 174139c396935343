// Stand-in for UniRx's AsyncSubject<T> (UniRx stand-in).
using System;
using System.Collections.Generic;

namespace UniRx
{
	// Keeps the last value and gives it, with the completion, to every observer once completed, also to late ones.
	public class AsyncSubject<T> : IObservable<T>, IObserver<T>, IDisposable
	{
		readonly List<IObserver<T>> mObservers = new List<IObserver<T>>();
		T mValue;
		bool mHasValue;
		Exception mError;

		public bool IsCompleted { get; private set; }

		public void OnNext(T value)
		{
			if (IsCompleted) return;
			mValue = value;
			mHasValue = true;
		}

		public void OnError(Exception error)
		{
			if (IsCompleted) return;
			mError = error;
			Complete();
		}

		public void OnCompleted()
		{
			if (IsCompleted) return;
			Complete();
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (IsCompleted)
			{
				Emit(observer);
				return Disposable.Empty;
			}
			mObservers.Add(observer);
			return Disposable.Create(() => mObservers.Remove(observer));
		}

		// Drops the observers still waiting.
		public void Dispose()
		{
			mObservers.Clear();
		}

		void Complete()
		{
			IsCompleted = true;
			var observers = mObservers.ToArray();
			mObservers.Clear();
			foreach (var observer in observers) Emit(observer);
		}

		void Emit(IObserver<T> observer)
		{
			if (mError != null)
			{
				observer.OnError(mError);
				return;
			}
			if (mHasValue) observer.OnNext(mValue);
			observer.OnCompleted();
		}
	}
}
