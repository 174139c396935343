// Stand-in for UniRx's Subscribe overloads (UniRx stand-in).
using System;
using System.Runtime.ExceptionServices;

namespace UniRx
{
	// Without an onError handler an error is rethrown where it is raised, as UniRx does.
	public static class ObservableExtensions
	{
		static readonly Action<Exception> Throw = e => ExceptionDispatchInfo.Throw(e);
		static readonly Action Nop = () => { };

		public static IDisposable Subscribe<T>(this IObservable<T> source)
		{
			return source.Subscribe(new AnonymousObserver<T>(_ => { }, Throw, Nop));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
		{
			return source.Subscribe(new AnonymousObserver<T>(onNext, Throw, Nop));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
		{
			return source.Subscribe(new AnonymousObserver<T>(onNext, onError, Nop));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
		{
			return source.Subscribe(new AnonymousObserver<T>(onNext, Throw, onCompleted));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			return source.Subscribe(new AnonymousObserver<T>(onNext, onError, onCompleted));
		}
	}
}
