// Stand-in for UniRx's Observable factories: Create, Return, Empty, Never, Defer, Repeat, FromEvent, ToObservable(IEnumerable) (UniRx stand-in).
using System;
using System.Collections.Generic;

namespace UniRx
{
	public static partial class Observable
	{
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
		{
			return new AnonymousObservable<T>(subscribe);
		}

		// Synchronous: the value and the completion arrive inside Subscribe.
		public static IObservable<T> Return<T>(T value)
		{
			return Create<T>(o =>
			{
				o.OnNext(value);
				o.OnCompleted();
				return Disposable.Empty;
			});
		}

		public static IObservable<T> Empty<T>()
		{
			return Create<T>(o =>
			{
				o.OnCompleted();
				return Disposable.Empty;
			});
		}

		public static IObservable<T> Never<T>()
		{
			return Create<T>(o => Disposable.Empty);
		}

		// The factory runs at each subscription; an exception from it becomes OnError.
		public static IObservable<T> Defer<T>(Func<IObservable<T>> observableFactory)
		{
			return Create<T>(o =>
			{
				IObservable<T> source;
				try { source = observableFactory(); }
				catch (Exception e)
				{
					o.OnError(e);
					return Disposable.Empty;
				}
				return source.Subscribe(o);
			});
		}

		public static IObservable<T> Repeat<T>(T value, int repeatCount)
		{
			return Create<T>(o =>
			{
				// A negative repeatCount completes with no values here, where UniRx throws
				// ArgumentOutOfRangeException.
				for (var i = 0; i < repeatCount; i++) o.OnNext(value);
				o.OnCompleted();
				return Disposable.Empty;
			});
		}

		public static IObservable<T> ToObservable<T>(this IEnumerable<T> source)
		{
			return Create<T>(o =>
			{
				// An exception from the enumeration leaves Subscribe here, where UniRx passes it
				// to OnError.
				foreach (var x in source) o.OnNext(x);
				o.OnCompleted();
				return Disposable.Empty;
			});
		}

		// Each subscription adds its own handler and disposing removes it.
		public static IObservable<TEventArgs> FromEvent<TDelegate, TEventArgs>(Func<Action<TEventArgs>, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler)
		{
			return Create<TEventArgs>(o =>
			{
				var handler = conversion(o.OnNext);
				addHandler(handler);
				return Disposable.Create(() => removeHandler(handler));
			});
		}

		public static IObservable<Unit> FromEvent<TDelegate>(Func<Action, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler)
		{
			return FromEvent<TDelegate, Unit>(h => conversion(() => h(Unit.Default)), addHandler, removeHandler);
		}

		public static IObservable<Unit> FromEvent(Action<Action> addHandler, Action<Action> removeHandler)
		{
			return FromEvent<Action>(h => h, addHandler, removeHandler);
		}

		public static IObservable<T> FromEvent<T>(Action<Action<T>> addHandler, Action<Action<T>> removeHandler)
		{
			return FromEvent<Action<T>, T>(h => h, addHandler, removeHandler);
		}
	}
}
