// Stand-in for UniRx's LazyTask and ToLazyTask (UniRx stand-in).
using System;
using System.Collections;

namespace UniRx
{
	public abstract class LazyTask
	{
		public enum TaskStatus
		{
			WaitingToRun,
			Running,
			Completed,
			Faulted
		}

		public TaskStatus Status { get; protected set; }
	}

	// Nothing runs until Start, which subscribes at once and returns an IEnumerator to yield from a coroutine;
	// it ends when the sequence completes or fails. Result is the last value, Exception the error.
	public class LazyTask<T> : LazyTask
	{
		readonly IObservable<T> mSource;

		public LazyTask(IObservable<T> source)
		{
			mSource = source;
		}

		public T Result { get; private set; }

		public Exception Exception { get; private set; }

		public IEnumerator Start()
		{
			Status = TaskStatus.Running;
			mSource.Subscribe(x => Result = x, e =>
			{
				Exception = e;
				Status = TaskStatus.Faulted;
			}, () => Status = TaskStatus.Completed);
			return WaitWhileRunning();
		}

		IEnumerator WaitWhileRunning()
		{
			while (Status == TaskStatus.Running) yield return null;
		}
	}

	public static class LazyTaskExtensions
	{
		public static LazyTask<T> ToLazyTask<T>(this IObservable<T> source)
		{
			return new LazyTask<T>(source);
		}
	}
}
