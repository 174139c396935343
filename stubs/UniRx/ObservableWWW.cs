// Stand-in for UniRx's ObservableWWW (UniRx stand-in).
using System.Collections;
using UnityEngine;

namespace UniRx
{
	public static class ObservableWWW
	{
		// Each subscription makes one GET request; a failed request ends in a WWWErrorException.
		public static IObservable<string> Get(string url)
		{
			return Observable.FromCoroutine<string>(observer => Fetch(url, observer));
		}

		static IEnumerator Fetch(string url, IObserver<string> observer)
		{
			using (var www = new WWW(url))
			{
				while (!www.isDone) yield return null;
				if (!string.IsNullOrEmpty(www.error))
				{
					observer.OnError(new WWWErrorException(www));
					yield break;
				}
				observer.OnNext(www.text);
				observer.OnCompleted();
			}
		}
	}
}
