// Stand-in for UnityEngine's MonoBehaviour and ScriptableObject (engine stand-in).
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool mStarted;

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var routine = Engine.Call(this, methodName, value) as IEnumerator;
			if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Coroutines.Start(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => ReferenceEquals(c.mRoutine, routine)); }
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => ReferenceEquals(c, routine)); }
		public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.mMethodName == methodName); }
		public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

		// Calls the method after `time` seconds of simulated time.
		public void Invoke(string methodName, float time) { Coroutines.Start(this, Coroutines.Delayed(this, methodName, time), null).mIsInvoke = true; }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Engine.Call(so, "Awake", null);
			Engine.Call(so, "OnEnable", null);
			return so;
		}
	}
}
