/*
 * Converts between IAsyncTask and UniRx observables. ToObservable polls the task each frame and
 * emits its result or error once. ToAsyncTask wraps a subscription in a task object that updates
 * as values arrive.
 */
using System;
using System.Collections;
using UniRx;

/// <summary>
/// IAsyncTaskとIObservableの相互変換
/// </summary>
public static class IAsyncTaskExtensions
{
	/// <summary>
	/// 完了を待って結果かエラーを流す
	/// </summary>
	public static UniRx.IObservable<T> ToObservable<T>(this IAsyncTask<T> task)
	{
		return Observable.FromCoroutine<T>(observer => WaitRoutine(task, observer));
	}

	static IEnumerator WaitRoutine<T>(IAsyncTask<T> task, UniRx.IObserver<T> observer)
	{
		while (!task.isDone)
		{
			yield return null;
		}
		if (task.error != null)
		{
			observer.OnError(task.error);
			yield break;
		}
		observer.OnNext(task.result);
		observer.OnCompleted();
	}

	/// <summary>
	/// 最後の値で完了するタスクにする
	/// </summary>
	public static IAsyncTask<T> ToAsyncTask<T>(this UniRx.IObservable<T> source)
	{
		var task = new ObservableTask<T>();
		// Result keeps the last value, and isDone turns true on error or completion, e.g. 1, 2, 3
		// then completion leaves 3.
		source.Subscribe(x => task.result = x, ex => { task.error = ex; task.isDone = true; }, () => task.isDone = true);
		return task;
	}

	class ObservableTask<T> : IAsyncTask<T>
	{
		public bool isDone { get; set; }
		public Exception error { get; set; }
		public T result { get; set; }
	}
}
