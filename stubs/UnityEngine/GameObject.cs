// Stand-in for UnityEngine's GameObject: components, activation, messages, Find (engine stand-in).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal bool mDontDestroyOnLoad;
		internal bool mIsAsset;
		Transform mTransform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		// An asset object (a loaded prefab) lives outside the scene: not found, not updated.
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			mIsAsset = asset;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			if (!asset) Engine.sRoots.Add(this);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted here, while Unity throws for a tag that is not defined in the
		/// project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public bool activeSelf { get { return mActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (mDestroyed) return false;
				for (var t = mTransform; t != null; t = t.mParent)
					if (!t.mGameObject.mActiveSelf || t.mGameObject.mIsAsset) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value) return;
			mActiveSelf = value;
			Engine.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType, 0); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (var c in mComponents) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in mComponents) if (c is T) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			foreach (var c in Engine.InChildren(this, typeof(T), false)) return (T)(object)c;
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			foreach (var c in Engine.InChildren(this, typeof(T), includeInactive)) list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			foreach (var c in Engine.InParent(this, typeof(T), false)) return (T)(object)c;
			return default(T);
		}

		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var list = new List<T>();
			foreach (var c in Engine.InParent(this, typeof(T), includeInactive)) list.Add((T)(object)c);
			return list.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		// Calls the method on every MonoBehaviour of this object, by reflection.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (var c in mComponents.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb == null) continue;
					if (Engine.Invoke(mb, methodName, value)) received = true;
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Active objects only, in hierarchy order; "a/b" is a path from a root.
		public static GameObject Find(string name)
		{
			if (name.IndexOf('/') >= 0)
			{
				var path = name.TrimStart('/');
				int cut = path.IndexOf('/');
				string first = cut < 0 ? path : path.Substring(0, cut);
				foreach (var root in Engine.sRoots.ToArray())
				{
					if (root.name != first || !root.activeInHierarchy) continue;
					var t = cut < 0 ? root.transform : root.transform.Find(path.Substring(cut + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (var go in Engine.AllObjects()) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, whereas Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (var go in Engine.AllObjects()) if (go.tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}
	}
}
