// Stand-in for UniRx's time operators: Timer, Interval, Delay, Timeout, on the engine's simulated time (UniRx stand-in).
using System;

namespace UniRx
{
	public static partial class Observable
	{
		// Emits 0 after dueTime (scaled time), then completes.
		public static IObservable<long> Timer(TimeSpan dueTime)
		{
			return Create<long>(o => Scheduler.MainThread.Schedule(dueTime, () =>
			{
				o.OnNext(0L);
				o.OnCompleted();
			}));
		}

		// Emits 0, 1, 2... every period (scaled time).
		public static IObservable<long> Interval(TimeSpan period)
		{
			return Create<long>(o =>
			{
				var count = 0L;
				var next = new SerialDisposable();
				Action schedule = null;
				schedule = () => next.Disposable = Scheduler.MainThread.Schedule(period, () =>
				{
					o.OnNext(count++);
					schedule();
				});
				schedule();
				return next;
			});
		}

		// Values and the completion arrive dueTime late; errors at once.
		public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime, IScheduler scheduler)
		{
			return Create<T>(o => source.Subscribe(
				x => scheduler.Schedule(dueTime, () => o.OnNext(x)),
				o.OnError,
				() => scheduler.Schedule(dueTime, o.OnCompleted)));
		}

		// Errors with a TimeoutException when dueTime (scaled time) passes without a value since subscribing or since the last value.
		public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Create<T>(o =>
			{
				var timer = new SerialDisposable();
				Action restart = () => timer.Disposable = Scheduler.MainThread.Schedule(dueTime, () => o.OnError(new TimeoutException()));
				restart();
				var subscription = source.Subscribe(x =>
				{
					restart();
					o.OnNext(x);
				}, o.OnError, o.OnCompleted);
				return new CompositeDisposable { timer, subscription };
			});
		}
	}
}
