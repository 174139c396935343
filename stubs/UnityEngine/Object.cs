// Stand-in for UnityEngine's Object: the destroyed==null rule, Destroy, Instantiate, FindObjectOfType (engine stand-in).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Destroyed objects count as null through ==, !=, the bool conversion and Equals(null).
	/// Destroy goes through Engine.RequestDestroy, and the Find methods return what Engine.FindLive
	/// yields.
	/// </summary>
	public class Object
	{
		internal bool mDestroyed;
		string mName = "";

		public virtual string name { get { return mName; } set { mName = value; } }
		public HideFlags hideFlags { get; set; }

		// A destroyed object compares equal to null, as in Unity.
		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			if (other == null) return IsNull(this);
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) { Engine.RequestDestroy(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (ReferenceEquals(go, null) && target is Component) go = ((Component)target).gameObject;
			if (!IsNull(go)) go.transform.root.gameObject.mDontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Engine.Instantiate(original); }

		internal Object CloneAsset() { var c = (Object)MemberwiseClone(); c.mDestroyed = false; c.mName = mName + "(Clone)"; return c; }

		public static T FindObjectOfType<T>()
		{
			foreach (var o in Engine.FindLive(typeof(T))) return (T)(object)o;
			return default(T);
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (var o in Engine.FindLive(type)) return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>()
		{
			var list = new List<T>();
			foreach (var o in Engine.FindLive(typeof(T))) list.Add((T)(object)o);
			return list.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type) { return new List<Object>(Engine.FindLive(type)).ToArray(); }
	}
}
