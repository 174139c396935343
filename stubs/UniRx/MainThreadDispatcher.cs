// Stand-in for UniRx's MainThreadDispatcher, the object that runs UniRx's coroutines (UniRx stand-in).
using System.Collections;
using UnityEngine;

namespace UniRx
{
	// Created on first use as a DontDestroyOnLoad object; made again if it was destroyed (e.g. by Engine.Reset).
	public class MainThreadDispatcher : MonoBehaviour
	{
		static MainThreadDispatcher mInstance;

		public static new Coroutine StartCoroutine(IEnumerator routine)
		{
			if (mInstance == null)
			{
				var go = new GameObject("MainThreadDispatcher");
				DontDestroyOnLoad(go);
				mInstance = go.AddComponent<MainThreadDispatcher>();
			}
			return ((MonoBehaviour)mInstance).StartCoroutine(routine);
		}
	}
}
