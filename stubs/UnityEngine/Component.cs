// Stand-in for UnityEngine's Component, Behaviour and Transform (engine stand-in).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject mGameObject;

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.transform; } }
		public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
		public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }

		// Unity 4 shortcuts
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>() { return mGameObject.GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return mGameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { mGameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { mGameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { mGameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { mGameObject.SendMessage(methodName, value, options); }

		// Whether the component is enabled and on an active object (OnEnable was sent).
		internal bool mLive;
		internal bool mAwoken;
		internal virtual bool IsEnabled { get { return true; } }
	}

	public class Behaviour : Component
	{
		internal bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				Engine.Refresh(this);
			}
		}

		internal override bool IsEnabled { get { return mEnabled; } }
	}

	// Positions compose by translation only (no rotation or scale of parents); the rest are stored values.
	public sealed class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal readonly List<Transform> mChildren = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }

		public Vector3 position
		{
			get { return mParent == null ? localPosition : mParent.position + localPosition; }
			set { localPosition = mParent == null ? value : value - mParent.position; }
		}

		public Transform parent { get { return mParent; } set { SetParent(value, true); } }
		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, mParent)) return;
			for (var t = parent; t != null; t = t.mParent) if (ReferenceEquals(t, this)) return;
			var world = position;
			if (mParent != null) mParent.mChildren.Remove(this);
			else Engine.sRoots.Remove(mGameObject);
			mParent = parent;
			if (parent != null) parent.mChildren.Add(this);
			else if (!mGameObject.mIsAsset && !mGameObject.mDestroyed) Engine.sRoots.Add(mGameObject);
			if (worldPositionStays) position = world;
			Engine.RefreshTree(mGameObject);
		}

		public Transform root { get { var t = this; while (t.mParent != null) t = t.mParent; return t; } }
		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int index) { return mChildren[index]; }

		public void SetAsLastSibling()
		{
			// Root objects are left in place here, whereas Unity moves a root transform to the end
			// of the scene's root order.
			if (mParent == null) return;
			mParent.mChildren.Remove(this);
			mParent.mChildren.Add(this);
		}

		// Direct children by name, "a/b" walks down; inactive children are found too. No child is named null.
		public Transform Find(string name)
		{
			if (name == null) return null;
			var t = this;
			foreach (var part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (var c in t.mChildren) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		/// <summary>
		/// Enumerates a copy of the children taken when the loop starts, so reparenting during a
		/// foreach neither throws nor skips a child, unlike Unity's index-based enumerator.
		/// </summary>
		public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }
	}
}
