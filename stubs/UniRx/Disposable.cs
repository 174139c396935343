// Stand-in for UniRx's Disposable helpers and AddTo (UniRx stand-in).
using System;
using System.Collections.Generic;

namespace UniRx
{
	public static class Disposable
	{
		public static readonly IDisposable Empty = new AnonymousDisposable(null);

		// The action runs on the first Dispose only.
		public static IDisposable Create(Action dispose)
		{
			return new AnonymousDisposable(dispose);
		}

		class AnonymousDisposable : IDisposable
		{
			Action mDispose;

			public AnonymousDisposable(Action dispose)
			{
				mDispose = dispose;
			}

			public void Dispose()
			{
				var dispose = mDispose;
				mDispose = null;
				if (dispose != null) dispose();
			}
		}
	}

	public static class DisposableExtensions
	{
		public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
		{
			container.Add(disposable);
			return disposable;
		}
	}
}
