// Stand-in for UniRx's internal observable/observer plumbing behind Observable.Create and Subscribe (UniRx stand-in).
using System;

namespace UniRx
{
	// An observable made from a subscribe function. The observer handed to the function passes on nothing after the
	// first OnError/OnCompleted or after the subscription is disposed, and termination disposes the subscription
	// (after the downstream observer has heard of it).
	internal class AnonymousObservable<T> : IObservable<T>
	{
		readonly Func<IObserver<T>, IDisposable> mSubscribe;

		public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
		{
			mSubscribe = subscribe;
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			var sink = new Sink(observer);
			sink.Upstream.Disposable = mSubscribe(sink);
			return sink.Upstream;
		}

		class Sink : IObserver<T>
		{
			public readonly SerialDisposable Upstream = new SerialDisposable();
			readonly IObserver<T> mObserver;
			bool mStopped;

			public Sink(IObserver<T> observer)
			{
				mObserver = observer;
			}

			bool Active { get { return !mStopped && !Upstream.IsDisposed; } }

			public void OnNext(T value)
			{
				if (Active) mObserver.OnNext(value);
			}

			public void OnError(Exception error)
			{
				if (!Active) return;
				mStopped = true;
				try { mObserver.OnError(error); }
				finally { Upstream.Dispose(); }
			}

			public void OnCompleted()
			{
				if (!Active) return;
				mStopped = true;
				try { mObserver.OnCompleted(); }
				finally { Upstream.Dispose(); }
			}
		}
	}

	internal class AnonymousObserver<T> : IObserver<T>
	{
		readonly Action<T> mOnNext;
		readonly Action<Exception> mOnError;
		readonly Action mOnCompleted;

		public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			mOnNext = onNext;
			mOnError = onError;
			mOnCompleted = onCompleted;
		}

		public void OnNext(T value) { mOnNext(value); }

		public void OnError(Exception error) { mOnError(error); }

		public void OnCompleted() { mOnCompleted(); }
	}
}
