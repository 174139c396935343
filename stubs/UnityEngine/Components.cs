// Stand-in for UnityEngine's built-in components (Animator, Animation, AudioSource, ParticleSystem, Collider, Camera, Renderer...), storing their values (engine stand-in).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	// Every state counts as played to its end (normalizedTime 1), named after the last Play/SetTrigger.
	public struct AnimatorStateInfo
	{
		internal string mName;

		public float normalizedTime { get { return 1f; } }
		public float length { get { return 0f; } }
		public int nameHash { get { return Animator.StringToHash(mName ?? ""); } }
		public bool IsName(string name) { return mName != null && (name == mName || name.EndsWith("." + mName)); }
		public bool IsTag(string tag) { return tag == mName; }
	}

	public class Animator : Behaviour
	{
		string mState;
		readonly Dictionary<string, object> mParams = new Dictionary<string, object>();

		public AnimatorUpdateMode updateMode { get; set; }
		public float speed { get; set; } = 1f;

		public void Play(string stateName) { Enter(stateName); }
		public void Play(string stateName, int layer) { Enter(stateName); }
		public void Play(string stateName, int layer, float normalizedTime) { Enter(stateName); }
		/// <summary>
		/// A state given by hash is ignored here: the current state and its pending events stay as
		/// they were, whereas Unity plays that state.
		/// </summary>
		public void Play(int stateNameHash, int layer, float normalizedTime) { }
		public void SetTrigger(string name) { Enter(name); }
		/// <summary>
		/// Triggers are not kept here: SetTrigger enters the named state at once, so there is
		/// nothing for ResetTrigger to clear, unlike Unity.
		/// </summary>
		public void ResetTrigger(string name) { }
		public void SetInteger(string name, int value) { mParams[name] = value; }
		public void SetFloat(string name, float value) { mParams[name] = value; }
		public void SetBool(string name, bool value) { mParams[name] = value; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { mName = mState }; }

		// Clips take no time here: the events of the state's clip are sent after the next frame's Update, as messages to this object.
		internal static readonly List<KeyValuePair<Animator, AnimationEvent[]>> sPending = new List<KeyValuePair<Animator, AnimationEvent[]>>();

		void Enter(string state)
		{
			mState = state;
			AnimationEvent[] events;
			if (state != null && Engine.AnimationEvents.TryGetValue(state, out events)) sPending.Add(new KeyValuePair<Animator, AnimationEvent[]>(this, events));
		}

		internal static void SendEvents()
		{
			var pending = sPending.ToArray();
			sPending.Clear();
			foreach (var p in pending)
			{
				if (p.Key == null || !p.Key.enabled) continue;
				foreach (var e in p.Value) p.Key.gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
			}
		}

		// Deterministic string hash (FNV-1a).
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint h = 2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return (int)h;
			}
		}
	}

	public sealed class AnimationEvent
	{
		public string functionName;
		public string stringParameter;
	}

	public class Animation : Behaviour
	{
		/// <summary>
		/// Always reports success here; Unity returns false when there is no animation to play.
		/// </summary>
		public bool Play() { return true; }
		public bool Play(string animation) { return true; }
		public void Stop() { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		public int timeSamples { get; set; }

		/// <summary>
		/// Nothing is played here: isPlaying only records Play, Stop and Pause, never turns false
		/// when a clip would end, and timeSamples never advances.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; timeSamples = 0; }
		public void Pause() { isPlaying = false; }
	}

	public class AudioListener : Behaviour { }

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public bool isStopped { get { return !isPlaying; } }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Simulate(float t, bool withChildren, bool restart) { }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider { }

	public class Rigidbody : Component { }

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor { get; set; }

		// No projection: screen coordinates are returned as they are.
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}

	// What a raycast hit (NGUI's UICamera.lastHit); there is no raycasting, the host's drag sets it.
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
	}
}
