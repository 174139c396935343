// Stand-in for the Unity player itself: the frame loop, messages, activation, destruction, cloning, scenes (engine stand-in).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		// scene name -> component type on the scene's root object
		public static readonly Dictionary<string, Type> Scenes = new Dictionary<string, Type>();
		// What a scene ("SceneName") or a wired field's object ("Type.field") holds beyond its serialized fields; the host fills it
		public static readonly Dictionary<string, Action<GameObject>> Contents = new Dictionary<string, Action<GameObject>>();
		// asset name prefix -> the components a prefab asset of that name carries (the host's, as the project's prefabs hold them)
		public static readonly Dictionary<string, Type[]> Prefabs = new Dictionary<string, Type[]>();
		// animator state name -> the events its clip sends (the host's, as the project's animation clips hold them)
		public static readonly Dictionary<string, AnimationEvent[]> AnimationEvents = new Dictionary<string, AnimationEvent[]>();
		public static Action<string> Log = Console.WriteLine;

		public static int FrameCount { get; private set; }
		public static int PendingRequests { get { return WWW.sInFlight.Count + sPendingOps.Count; } }
		public static IEnumerable<GameObject> RootObjects { get { return sRoots.FindAll(g => !g.mDestroyed); } }

		internal static readonly List<GameObject> sRoots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		static readonly List<Object> sDestroyQueue = new List<Object>();
		static readonly List<PendingOp> sPendingOps = new List<PendingOp>();
		static readonly Dictionary<string, Type> sSceneTypes = new Dictionary<string, Type>();
		static readonly Dictionary<(Type, string, Type), MethodInfo> sMethods = new Dictionary<(Type, string, Type), MethodInfo>();

		class PendingOp { public AsyncOperation Op; public int Frame; public Action Done; }

		// One frame.
		public static void Step()
		{
			WWW.WaitInFlight();
			FrameCount++;
			Time.Advance();
			foreach (var p in sPendingOps.ToArray())
			{
				if (p.Frame >= FrameCount) continue;
				sPendingOps.Remove(p);
				try { p.Done(); } catch (Exception e) { Debug.LogException(e); }
				p.Op.isDone = true;
			}
			StartPending();
			foreach (var mb in sBehaviours.ToArray()) if (mb.mLive && mb.mStarted) Message(mb, "Update");
			Animator.SendEvents();
			Coroutines.Advance();
			foreach (var mb in sBehaviours.ToArray()) if (mb.mLive && mb.mStarted) Message(mb, "LateUpdate");
			Coroutines.EndOfFrame();
			while (sDestroyQueue.Count > 0)
			{
				var o = sDestroyQueue[0];
				sDestroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
		}

		public static bool RunFrames(int max, Func<bool> until = null)
		{
			for (int i = 0; i < max; i++)
			{
				if (until != null && until()) return true;
				Step();
			}
			return until != null && until();
		}

		public static void Reset()
		{
			foreach (var root in sRoots.ToArray()) DestroyNow(root);
			sRoots.Clear();
			sBehaviours.Clear();
			sDestroyQueue.Clear();
			sPendingOps.Clear();
			Coroutines.sRunning.Clear();
			WWW.AbortAll();
			WWW.Hosts.Clear();
			Scenes.Clear();
			Prefabs.Clear();
			Contents.Clear();
			AnimationEvents.Clear();
			Animator.sPending.Clear();
			FrameCount = 0;
			Time.Reset();
			Random.Reseed();
		}

		static void StartPending()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (var mb in sBehaviours.ToArray())
				{
					if (!mb.mLive || mb.mStarted) continue;
					mb.mStarted = true;
					any = true;
					Message(mb, "Start");
				}
			}
		}

		// ---- messages by reflection

		// The most derived method of that name, any access; with a value, one taking it, else one without parameters.
		static MethodInfo FindMethod(Type type, string name, object value)
		{
			var argType = value == null ? null : value.GetType();
			var key = (type, name, argType);
			MethodInfo found;
			if (sMethods.TryGetValue(key, out found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = type; t != null && found == null; t = t.BaseType)
			{
				MethodInfo none = null, one = null;
				foreach (var m in t.GetMethods(flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					var ps = m.GetParameters();
					if (ps.Length == 0) none = m;
					else if (ps.Length == 1 && (argType == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(argType))) one = one ?? m;
				}
				found = value != null ? (one ?? none) : (none ?? one);
			}
			sMethods[key] = found;
			return found;
		}

		static object CallMethod(object target, MethodInfo m, object value)
		{
			try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		// Calls a method by name; gives its result (null if there is none).
		internal static object Call(object target, string name, object value)
		{
			var m = FindMethod(target.GetType(), name, value);
			return m == null ? null : CallMethod(target, m, value);
		}

		// SendMessage's call: true if the behaviour has the method; an IEnumerator result runs as a coroutine.
		internal static bool Invoke(MonoBehaviour mb, string name, object value)
		{
			var m = FindMethod(mb.GetType(), name, value);
			if (m == null) return false;
			var r = CallMethod(mb, m, value) as IEnumerator;
			if (r != null) mb.StartCoroutine(r);
			return true;
		}

		static void Message(MonoBehaviour mb, string name)
		{
			var m = FindMethod(mb.GetType(), name, null);
			if (m == null || m.GetParameters().Length != 0) return;
			var r = CallMethod(mb, m, null) as IEnumerator;
			if (r != null) mb.StartCoroutine(r);
		}

		// ---- activation

		// Awake on first activity, then OnEnable/OnDisable as enabled && activeInHierarchy changes.
		internal static void Refresh(Component c)
		{
			if (c.mDestroyed || c.mGameObject.mIsAsset) return;
			var go = c.mGameObject;
			var mb = c as MonoBehaviour;
			if (!c.mAwoken && go.activeInHierarchy)
			{
				c.mAwoken = true;
				if (mb != null) Message(mb, "Awake");
				if (c.mDestroyed) return;
			}
			bool live = c.mAwoken && go.activeInHierarchy && c.IsEnabled;
			if (live == c.mLive) return;
			c.mLive = live;
			if (mb == null) return;
			if (live) Message(mb, "OnEnable");
			else
			{
				Message(mb, "OnDisable");
				if (!go.activeInHierarchy) Coroutines.StopAll(mb);
			}
		}

		internal static void RefreshTree(GameObject go)
		{
			if (go.mDestroyed || go.mIsAsset) return;
			foreach (var c in go.mComponents.ToArray()) Refresh(c);
			foreach (var child in go.transform.mChildren.ToArray()) RefreshTree(child.gameObject);
		}

		// ---- components

		internal static Component AddComponent(GameObject go, Type type, int depth)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: '" + type + "' is not a component type");
				return null;
			}
			if (type == typeof(Transform)) return go.transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in rc.mTypes)
					if (req != null && !req.IsAbstract && go.GetComponent(req) == null) AddComponent(go, req, depth);
			var c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = go;
			go.mComponents.Add(c);
			if (c is MonoBehaviour) sBehaviours.Add((MonoBehaviour)c);
			Wire(c, depth);
			Refresh(c);
			return c;
		}

		static bool IsSerialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
		}

		static IEnumerable<FieldInfo> OwnFields(Type type)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(flags)) yield return f;
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		// A [Serializable] class of the game's own (or a stand-in's): Instantiate copies it with its object, as Unity's serialization does.
		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && t.Assembly == typeof(Engine).Assembly && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
		}

		// What the editor would have set: a child object for each null Component/GameObject field, empty arrays and lists,
		// and a new instance of each [Serializable] class of its own, whose fields are wired the same way.
		static void Wire(Component c, int depth)
		{
			Wire(c, c, depth);
		}

		/// <summary>
		/// Unity never fills null fields itself. This stub builds a new GameObject for each null
		/// GameObject or concrete Component field, carrying that component where the field names
		/// one. It does so only while depth is below 3, so references nested more than three levels
		/// down stay null.
		/// </summary>
		static void Wire(object target, Component c, int depth)
		{
			foreach (var f in OwnFields(target.GetType()))
			{
				if (!IsSerialized(f) || f.GetValue(target) != null) continue;
				var ft = f.FieldType;
				if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
				else if (IsList(ft)) f.SetValue(target, Activator.CreateInstance(ft));
				else if (ft.IsClass && !ft.IsAbstract && ft != typeof(string) && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(ft))
				{
					var value = Activator.CreateInstance(ft, true);
					f.SetValue(target, value);
					Wire(value, c, depth);
				}
				else if (depth < 3 && (ft == typeof(GameObject) || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)))
				{
					// A field named ...Prefab refers to a prefab asset, not to a scene object; MessageDialogPrefab carries a MessageDialog,
					// and StonePurchaseScene's BannerPrefab, with no Banner class, a StonePurchaseBanner.
					int prefab = f.Name.IndexOf("Prefab");
					// So does a GameObject field named after the component its prefab carries (FriendReleaseDialog).
					if (prefab < 0 && ft == typeof(GameObject) && ComponentType(f.Name) != null) prefab = f.Name.Length;
					var child = new GameObject(f.Name, prefab >= 0 || c.gameObject.mIsAsset);
					if (prefab < 0 || c.gameObject.mIsAsset) child.transform.SetParent(c.transform, false);
					Fill(child, f.DeclaringType.Name + "." + f.Name);
					if (ft != typeof(GameObject)) f.SetValue(target, AddComponent(child, ft, depth + 1));
					else
					{
						f.SetValue(target, child);
						var carried = prefab > 0 ? ComponentType(f.Name.Substring(0, prefab)) ?? ComponentType(c.GetType().Name.Replace("Scene", "") + f.Name.Substring(0, prefab)) : null;
						if (carried != null) AddComponent(child, carried, depth + 1);
					}
				}
			}
		}

		static void Fill(GameObject go, string key)
		{
			Action<GameObject> fill;
			if (Contents.TryGetValue(key, out fill)) fill(go);
		}

		internal static IEnumerable<Component> InChildren(GameObject go, Type type, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy) yield break;
			foreach (var c in go.mComponents.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
			foreach (var child in go.transform.mChildren.ToArray())
				foreach (var c in InChildren(child.gameObject, type, includeInactive)) yield return c;
		}

		internal static IEnumerable<Component> InParent(GameObject go, Type type, bool includeInactive)
		{
			for (var t = go.transform; t != null; t = t.mParent)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				foreach (var c in t.gameObject.mComponents.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
			}
		}

		// Live scene objects in hierarchy order.
		internal static IEnumerable<GameObject> AllObjects()
		{
			foreach (var root in sRoots.ToArray())
				foreach (var go in Subtree(root)) yield return go;
		}

		static IEnumerable<GameObject> Subtree(GameObject go)
		{
			if (go.mDestroyed) yield break;
			yield return go;
			foreach (var child in go.transform.mChildren.ToArray())
				foreach (var g in Subtree(child.gameObject)) yield return g;
		}

		// Objects of a type on active objects (components enabled or not).
		internal static IEnumerable<Object> FindLive(Type type)
		{
			foreach (var go in AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (var c in go.mComponents.ToArray()) if (type.IsInstanceOfType(c) && !c.mDestroyed) yield return c;
			}
		}

		// ---- destruction

		internal static void RequestDestroy(Object obj)
		{
			if (obj == null || sDestroyQueue.Contains(obj)) return;
			sDestroyQueue.Add(obj);
		}

		static void DestroyNow(Object o)
		{
			if (o.mDestroyed) return;
			if (o is GameObject)
			{
				var go = (GameObject)o;
				var all = new List<GameObject>(Subtree(go));
				foreach (var g in all)
					foreach (var c in g.mComponents.ToArray())
						if (c.mLive) { c.mLive = false; if (c is MonoBehaviour) Message((MonoBehaviour)c, "OnDisable"); }
				foreach (var g in all)
					foreach (var c in g.mComponents.ToArray())
						if (c.mAwoken && c is MonoBehaviour) Message((MonoBehaviour)c, "OnDestroy");
				foreach (var g in all)
				{
					foreach (var c in g.mComponents) Forget(c);
					g.mDestroyed = true;
				}
				var t = go.transform;
				if (t.mParent != null) t.mParent.mChildren.Remove(t);
				sRoots.Remove(go);
			}
			else if (o is Transform)
				Debug.LogError("Destroying the transform component is not permitted.");
			else if (o is Component)
			{
				var c = (Component)o;
				var mb = c as MonoBehaviour;
				if (c.mLive) { c.mLive = false; if (mb != null) Message(mb, "OnDisable"); }
				if (c.mAwoken && mb != null) Message(mb, "OnDestroy");
				Forget(c);
				c.mGameObject.mComponents.Remove(c);
			}
			else o.mDestroyed = true;
		}

		static void Forget(Component c)
		{
			c.mDestroyed = true;
			var mb = c as MonoBehaviour;
			if (mb == null) return;
			sBehaviours.Remove(mb);
			Coroutines.StopAll(mb);
		}

		// ---- Instantiate: clone the tree, remap references into it, then Awake/OnEnable the clones

		internal static Object Instantiate(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (original is GameObject) return CloneTree((GameObject)original, map);
			if (original is Component)
			{
				CloneTree(((Component)original).gameObject, map);
				return (Object)map[original];
			}
			return original.CloneAsset();
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var clone = CloneNode(src, null, map);
			clone.name = src.name + "(Clone)";
			foreach (var pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			sRoots.Add(clone);
			RefreshTree(clone);
			return clone;
		}

		static GameObject CloneNode(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, true);
			go.mIsAsset = true;
			go.mActiveSelf = src.mActiveSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			var t = go.transform;
			map[src.transform] = t;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			t.mParent = parent;
			if (parent != null) parent.mChildren.Add(t);
			foreach (var c in src.mComponents)
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.mGameObject = go;
				go.mComponents.Add(copy);
				if (copy is MonoBehaviour) sBehaviours.Add((MonoBehaviour)copy);
				map[c] = copy;
			}
			foreach (var child in src.transform.mChildren) CloneNode(child.gameObject, t, map);
			go.mIsAsset = false;
			return go;
		}

		// Serialized fields (all fields of the engine's own component types), with references remapped.
		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			if (src is Transform) return;
			if (src is Behaviour) ((Behaviour)dst).mEnabled = ((Behaviour)src).mEnabled;
			foreach (var f in OwnFields(src.GetType()))
			{
				if (f.IsLiteral || f.IsInitOnly) continue;
				if (f.DeclaringType.Namespace != "UnityEngine" && !IsSerialized(f)) continue;
				// Any public, non-static, non-readonly field without [NonSerialized] passes
				// IsSerialized here, whatever its type. So a public Dictionary, which Unity does
				// not serialize, is copied by reference and shared between original and clone. In
				// Unity, the clone keeps the value its own initializer set.
				f.SetValue(dst, Remap(f.GetValue(src), map));
			}
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			object mapped;
			if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
			var array = value as Array;
			if (array != null)
			{
				var copy = (Array)array.Clone();
				if (!array.GetType().GetElementType().IsValueType)
					for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			if (IsList(value.GetType()))
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (var x in (IList)value) copy.Add(Remap(x, map));
				return copy;
			}
			if (IsSerializableClass(value.GetType()))
			{
				// Every field is copied here, private and [NonSerialized] ones included, while
				// Unity's serialization copies only serialized fields. A [Serializable] class from
				// another assembly skips this branch and is returned as is, so the clone shares it
				// with the original, where Unity gives the clone its own copy.
				var copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(value.GetType());
				for (var t = value.GetType(); t != null; t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, Remap(f.GetValue(value), map));
				return copy;
			}
			return value;
		}

		// ---- scenes and async operations

		internal static void Schedule(AsyncOperation op, Action done, int frames = 1)
		{
			// Completion comes after a fixed number of frames, whereas in Unity it depends on the
			// work. With FrameCount 5 and frames 1, Frame is 5, and the next Step (frame 6) runs
			// Done. With frames 2, Frame is 6, so frame 6 skips it and frame 7 runs it.
			sPendingOps.Add(new PendingOp { Op = op, Frame = FrameCount + frames - 1, Done = done });
		}

		// A scene loads over two frames: the scenes it replaces run one more frame, as they do while Unity loads.
		internal static AsyncOperation LoadScene(string name, bool additive)
		{
			var op = new AsyncOperation();
			Schedule(op, () =>
			{
				if (!additive)
					foreach (var root in sRoots.ToArray())
						if (!root.mDontDestroyOnLoad) DestroyNow(root);
				var go = new GameObject(name);
				Fill(go, name);
				var type = SceneType(name);
				if (type != null) go.AddComponent(type);
			}, 2);
			return op;
		}

		static Type SceneType(string name)
		{
			Type type;
			if (Scenes.TryGetValue(name, out type)) return type;
			return ComponentType(name);
		}

		static Type ComponentType(string name)
		{
			Type type;
			if (sSceneTypes.TryGetValue(name, out type)) return type;
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (var t in types)
					if (t != null && t.Name == name && !t.IsAbstract && typeof(MonoBehaviour).IsAssignableFrom(t)) { type = t; break; }
				if (type != null) break;
			}
			sSceneTypes[name] = type;
			return type;
		}
	}
}
