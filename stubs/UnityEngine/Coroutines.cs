// Stand-in for UnityEngine's coroutines: YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation (engine stand-in).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// Done on the frame after it was started (Engine.Step completes it).
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Only 0 or 1 here, whereas Unity reports intermediate progress while the operation runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	public sealed class ResourceRequest : AsyncOperation
	{
		internal Object mAsset;
		/// <summary>
		/// Null until the request is done here, whereas Unity stalls and finishes the load when
		/// asset is read early.
		/// </summary>
		public Object asset { get { return isDone ? mAsset : null; } }
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle mBundle;
		public AssetBundle assetBundle { get { return isDone ? mBundle : null; } }
	}

	// A running coroutine: a stack of nested IEnumerators and what the top one waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoutine;
		internal string mMethodName;
		internal bool mIsInvoke;
		internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal object mWait;
		internal float mWaitUntil;
		internal int mLastFrame = -1;
		internal bool mDone;
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> sRunning = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { mOwner = owner, mRoutine = routine, mMethodName = methodName };
			c.mStack.Push(routine);
			sRunning.Add(c);
			Resume(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (var c in sRunning.ToArray())
				if (ReferenceEquals(c.mOwner, owner) && !c.mIsInvoke && match(c)) Finish(c);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			// Invokes are finished here too, as they run as coroutines, whereas Unity's
			// StopAllCoroutines leaves pending Invoke calls for CancelInvoke.
			foreach (var c in sRunning.ToArray()) if (ReferenceEquals(c.mOwner, owner)) Finish(c);
		}

		static void Finish(Coroutine c)
		{
			c.mDone = true;
			c.mStack.Clear();
			sRunning.Remove(c);
		}

		internal static IEnumerator Delayed(MonoBehaviour owner, string methodName, float time)
		{
			yield return new WaitForSeconds(time);
			Engine.Call(owner, methodName, null);
		}

		// Runs the coroutine until it waits for something or ends.
		static void Resume(Coroutine c)
		{
			c.mLastFrame = Engine.FrameCount;
			c.mWait = null;
			while (!c.mDone)
			{
				var top = c.mStack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(c); return; }
				if (c.mDone) return;
				if (!moved)
				{
					c.mStack.Pop();
					if (c.mStack.Count == 0) { Finish(c); ResumeWaiters(c); return; }
					continue;
				}
				var cur = top.Current;
				if (cur is IEnumerator) { c.mStack.Push((IEnumerator)cur); continue; }
				if (cur is Coroutine && ((Coroutine)cur).mDone) continue;
				if (cur is WaitForSeconds) c.mWaitUntil = Time.time + ((WaitForSeconds)cur).mSeconds;
				c.mWait = cur;
				return;
			}
		}

		// Coroutines waiting on a finished one go on in the same frame.
		static void ResumeWaiters(Coroutine done)
		{
			foreach (var w in sRunning.ToArray())
				if (!w.mDone && ReferenceEquals(w.mWait, done) && Alive(w)) Resume(w);
		}

		static bool Ready(Coroutine c)
		{
			var w = c.mWait;
			if (w == null) return true;
			if (w is WaitForSeconds) return Time.time >= c.mWaitUntil;
			if (w is WaitForEndOfFrame) return false;
			if (w is Coroutine) return ((Coroutine)w).mDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WWW) return ((WWW)w).isDone;
			return true;
		}

		// The coroutine phase of a frame; a coroutine resumes at most once per frame here.
		internal static void Advance()
		{
			foreach (var c in sRunning.ToArray())
			{
				if (c.mDone || c.mLastFrame == Engine.FrameCount) continue;
				if (!Alive(c)) { Finish(c); continue; }
				if (Ready(c)) Resume(c);
			}
		}

		internal static void EndOfFrame()
		{
			foreach (var c in sRunning.ToArray())
			{
				if (c.mDone || !(c.mWait is WaitForEndOfFrame)) continue;
				if (!Alive(c)) { Finish(c); continue; }
				Resume(c);
			}
		}

		static bool Alive(Coroutine c) { return !c.mOwner.mDestroyed && c.mOwner.gameObject.activeInHierarchy; }
	}
}
