// Stand-in for UniRx's coroutine bridge: FromCoroutine, ToObservable(IEnumerator), EveryUpdate, DelayFrame, ToYieldInstruction, StartAsCoroutine (UniRx stand-in).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UniRx
{
	// Coroutines run on the MainThreadDispatcher and start at once (their first step runs inside Subscribe, as
	// StartCoroutine does). Disposing the subscription stops them at their next step.
	public static partial class Observable
	{
		// Emits one Unit when the coroutine ends (or one per yield with publishEveryYield), then completes.
		public static IObservable<Unit> ToObservable(this IEnumerator coroutine, bool publishEveryYield = false)
		{
			return Create<Unit>(o =>
			{
				var cancel = new SerialDisposable();
				MainThreadDispatcher.StartCoroutine(Drive(coroutine, cancel, o.OnError,
					publishEveryYield ? () => o.OnNext(Unit.Default) : (Action)null,
					() =>
					{
						if (!publishEveryYield) o.OnNext(Unit.Default);
						o.OnCompleted();
					}));
				return cancel;
			});
		}

		public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
		{
			return Defer(() => coroutine().ToObservable());
		}

		// The coroutine itself reports to the observer.
		public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
		{
			return Create<T>(o =>
			{
				var cancel = new SerialDisposable();
				MainThreadDispatcher.StartCoroutine(Drive(coroutine(o), cancel, o.OnError, null, null));
				return cancel;
			});
		}

		public static IObservable<Unit> SelectMany<T>(this IObservable<T> source, Func<T, IEnumerator> coroutine, bool publishEveryYield)
		{
			return source.SelectMany(x => coroutine(x).ToObservable(publishEveryYield));
		}

		// Emits 0, 1, 2... once per frame, from the frame after subscribing.
		public static IObservable<long> EveryUpdate()
		{
			return FromCoroutine<long>(EveryUpdateCore);
		}

		static IEnumerator EveryUpdateCore(IObserver<long> observer)
		{
			var count = 0L;
			while (true)
			{
				yield return null;
				observer.OnNext(count++);
			}
		}

		// Values and the completion arrive frameCount frames late; errors at once.
		public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount)
		{
			return Create<T>(o => source.Subscribe(
				x => MainThreadDispatcher.StartCoroutine(AfterFrames(frameCount, () => o.OnNext(x))),
				o.OnError,
				() => MainThreadDispatcher.StartCoroutine(AfterFrames(frameCount, o.OnCompleted))));
		}

		static IEnumerator AfterFrames(int frameCount, Action action)
		{
			for (var i = 0; i < frameCount; i++) yield return null;
			action();
		}

		// Subscribes now; yielding the result waits until the sequence ends and rethrows its error.
		public static IEnumerator ToYieldInstruction<T>(this IObservable<T> source)
		{
			var task = source.ToLazyTask();
			task.Start();
			return WaitAndRethrow(task);
		}

		static IEnumerator WaitAndRethrow<T>(LazyTask<T> task)
		{
			while (task.Status == LazyTask.TaskStatus.Running) yield return null;
			if (task.Exception != null) ExceptionDispatchInfo.Throw(task.Exception);
		}

		public static Coroutine StartAsCoroutine<T>(this IObservable<T> source)
		{
			return MainThreadDispatcher.StartCoroutine(source.ToYieldInstruction());
		}

		// Steps the routine and the IEnumerators it yields itself, so that an exception thrown anywhere in them
		// reaches onError; every other yield (null, WaitForSeconds, WWW, Coroutine...) goes to the engine.
		// An exception raised after the subscription ended (an observer throwing from OnError) is rethrown.
		static IEnumerator Drive(IEnumerator routine, ICancelable cancel, Action<Exception> onError, Action onYield, Action onEnd)
		{
			var stack = new Stack<IEnumerator>();
			stack.Push(routine);
			while (stack.Count > 0)
			{
				if (cancel.IsDisposed) yield break;
				var top = stack.Peek();
				var moved = false;
				Exception error = null;
				try { moved = top.MoveNext(); }
				catch (Exception e) { error = e; }
				if (error != null)
				{
					if (cancel.IsDisposed) ExceptionDispatchInfo.Throw(error);
					onError(error);
					yield break;
				}
				if (cancel.IsDisposed) yield break;
				if (!moved)
				{
					stack.Pop();
					continue;
				}
				var nested = top.Current as IEnumerator;
				if (nested != null)
				{
					stack.Push(nested);
					continue;
				}
				if (onYield != null && stack.Count == 1) onYield();
				yield return top.Current;
			}
			if (onEnd != null) onEnd();
		}
	}
}
