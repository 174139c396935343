// Stand-in for UniRx's main-thread schedulers (UniRx stand-in).
using System;
using System.Collections;
using UnityEngine;

namespace UniRx
{
	public static class Scheduler
	{
		// Waits in scaled time (Time.timeScale applies).
		public static readonly IScheduler MainThread = new MainThreadScheduler(false);

		// Waits in unscaled time.
		public static readonly IScheduler MainThreadIgnoreTimeScale = new MainThreadScheduler(true);

		// Runs actions from a coroutine on the MainThreadDispatcher, on the engine's simulated time.
		class MainThreadScheduler : IScheduler
		{
			static readonly DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
			readonly bool mIgnoreTimeScale;

			public MainThreadScheduler(bool ignoreTimeScale)
			{
				mIgnoreTimeScale = ignoreTimeScale;
			}

			public DateTimeOffset Now
			{
				get { return Epoch.AddSeconds(mIgnoreTimeScale ? Time.realtimeSinceStartup : Time.time); }
			}

			public IDisposable Schedule(Action action)
			{
				return Schedule(TimeSpan.Zero, action);
			}

			// Disposing the result before the time has come cancels the action.
			public IDisposable Schedule(TimeSpan dueTime, Action action)
			{
				var cancel = new SerialDisposable();
				MainThreadDispatcher.StartCoroutine(Run((float)dueTime.TotalSeconds, action, cancel));
				return cancel;
			}

			IEnumerator Run(float seconds, Action action, ICancelable cancel)
			{
				if (mIgnoreTimeScale)
				{
					var elapsed = 0f;
					while (elapsed < seconds)
					{
						yield return null;
						elapsed += Time.unscaledDeltaTime;
					}
				}
				else
				{
					yield return new WaitForSeconds(seconds);
				}
				if (!cancel.IsDisposed) action();
			}
		}
	}
}
