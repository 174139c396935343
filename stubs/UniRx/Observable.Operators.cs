// Stand-in for UniRx's query operators on IObservable<T> (UniRx stand-in).
using System;
using System.Collections.Generic;

namespace UniRx
{
	// An exception thrown by a selector, predicate or side action becomes OnError, as in UniRx.
	public static partial class Observable
	{
		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
		{
			return Create<TR>(o => source.Subscribe(x =>
			{
				TR result;
				try { result = selector(x); }
				catch (Exception e) { o.OnError(e); return; }
				o.OnNext(result);
			}, o.OnError, o.OnCompleted));
		}

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Create<T>(o => source.Subscribe(x =>
			{
				bool pass;
				try { pass = predicate(x); }
				catch (Exception e) { o.OnError(e); return; }
				if (pass) o.OnNext(x);
			}, o.OnError, o.OnCompleted));
		}

		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
		{
			return Create<T>(o => source.Subscribe(x =>
			{
				try { onNext(x); }
				catch (Exception e) { o.OnError(e); return; }
				o.OnNext(x);
			}, o.OnError, o.OnCompleted));
		}

		// Every inner sequence runs at once; completes when the source and all inner sequences have completed.
		public static IObservable<T> Merge<T>(this IObservable<IObservable<T>> sources)
		{
			return Create<T>(o =>
			{
				var group = new CompositeDisposable();
				var running = 1;
				Action completeOne = () => { if (--running == 0) o.OnCompleted(); };
				group.Add(sources.Subscribe(inner =>
				{
					running++;
					group.Add(inner.Subscribe(o.OnNext, o.OnError, completeOne));
				}, o.OnError, completeOne));
				return group;
			});
		}

		public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
		{
			return source.Select(selector).Merge();
		}

		public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IEnumerable<TR>> selector)
		{
			return source.SelectMany(x => selector(x).ToObservable());
		}

		// Completes after count values and lets go of the source.
		public static IObservable<T> Take<T>(this IObservable<T> source, int count)
		{
			return Create<T>(o =>
			{
				// A negative count completes at once here, where UniRx throws
				// ArgumentOutOfRangeException.
				if (count <= 0)
				{
					o.OnCompleted();
					return Disposable.Empty;
				}
				var rest = count;
				return source.Subscribe(x =>
				{
					if (rest <= 0) return;
					rest--;
					o.OnNext(x);
					if (rest == 0) o.OnCompleted();
				}, o.OnError, o.OnCompleted);
			});
		}

		public static IObservable<T> Skip<T>(this IObservable<T> source, int count)
		{
			return Create<T>(o =>
			{
				// A negative count lets every value through here, where UniRx throws
				// ArgumentOutOfRangeException.
				var rest = count;
				return source.Subscribe(x =>
				{
					if (rest > 0) rest--;
					else o.OnNext(x);
				}, o.OnError, o.OnCompleted);
			});
		}

		public static IObservable<T> SkipWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Create<T>(o =>
			{
				var skipping = true;
				return source.Subscribe(x =>
				{
					if (skipping)
					{
						try { skipping = predicate(x); }
						catch (Exception e) { o.OnError(e); return; }
					}
					if (!skipping) o.OnNext(x);
				}, o.OnError, o.OnCompleted);
			});
		}

		public static IObservable<T> First<T>(this IObservable<T> source)
		{
			return Create<T>(o => source.Subscribe(x =>
			{
				o.OnNext(x);
				o.OnCompleted();
			}, o.OnError, () => o.OnError(new InvalidOperationException("sequence is empty"))));
		}

		public static IObservable<T> Last<T>(this IObservable<T> source)
		{
			return Create<T>(o =>
			{
				var hasValue = false;
				var last = default(T);
				return source.Subscribe(x =>
				{
					hasValue = true;
					last = x;
				}, o.OnError, () =>
				{
					if (!hasValue)
					{
						o.OnError(new InvalidOperationException("sequence is empty"));
						return;
					}
					o.OnNext(last);
					o.OnCompleted();
				});
			});
		}

		// An error of type TException goes on to the handler's sequence; an exception thrown by the handler becomes OnError.
		public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler) where TException : Exception
		{
			return Create<T>(o =>
			{
				var first = new SerialDisposable();
				var second = new SerialDisposable();
				first.Disposable = source.Subscribe(o.OnNext, e =>
				{
					var error = e as TException;
					if (error == null)
					{
						o.OnError(e);
						return;
					}
					IObservable<T> next;
					try { next = errorHandler(error); }
					catch (Exception thrown) { o.OnError(thrown); return; }
					second.Disposable = next.Subscribe(o);
				}, o.OnCompleted);
				return new CompositeDisposable { first, second };
			});
		}

		// Errors end the sequence as a completion.
		public static IObservable<T> CatchIgnore<T>(this IObservable<T> source)
		{
			return source.Catch<T, Exception>(e => Empty<T>());
		}

		public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction) where TException : Exception
		{
			return source.Catch<T, TException>(e =>
			{
				errorAction(e);
				return Empty<T>();
			});
		}

		// The action runs once, after completion or error has been passed on, or on dispose.
		public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction)
		{
			return Create<T>(o =>
			{
				var done = false;
				Action runOnce = () =>
				{
					if (done) return;
					done = true;
					finallyAction();
				};
				var subscription = source.Subscribe(o.OnNext,
					e => { try { o.OnError(e); } finally { runOnce(); } },
					() => { try { o.OnCompleted(); } finally { runOnce(); } });
				return Disposable.Create(() =>
				{
					try { subscription.Dispose(); }
					finally { runOnce(); }
				});
			});
		}

		// Emits the values gathered so far at each boundary value; flushes and completes when either side completes.
		public static IObservable<IList<T>> Buffer<T, TWindowBoundary>(this IObservable<T> source, IObservable<TWindowBoundary> windowBoundaries)
		{
			return Create<IList<T>>(o =>
			{
				var list = new List<T>();
				Func<IList<T>> take = () =>
				{
					var current = list;
					list = new List<T>();
					return current;
				};
				Action flushAndComplete = () =>
				{
					o.OnNext(take());
					o.OnCompleted();
				};
				return new CompositeDisposable
				{
					source.Subscribe(x => list.Add(x), o.OnError, flushAndComplete),
					windowBoundaries.Subscribe(_ => o.OnNext(take()), o.OnError, flushAndComplete),
				};
			});
		}

		public static IObservable<T> Concat<T>(this IObservable<T> first, IObservable<T> second)
		{
			return Create<T>(o =>
			{
				var rest = new SerialDisposable();
				var head = first.Subscribe(o.OnNext, o.OnError, () => rest.Disposable = second.Subscribe(o));
				return new CompositeDisposable { head, rest };
			});
		}

		public static IObservable<T> StartWith<T>(this IObservable<T> source, T value)
		{
			return Return(value).Concat(source);
		}

		// Hides the identity of the source (a Subject cannot be cast back).
		public static IObservable<T> AsObservable<T>(this IObservable<T> source)
		{
			return Create<T>(o => source.Subscribe(o));
		}
	}
}
