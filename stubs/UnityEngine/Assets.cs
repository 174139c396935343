// Stand-in for UnityEngine's assets (Texture, Texture2D, TextAsset, AudioClip, Font, Material), Resources, AssetBundle and Caching: blank placeholders (engine stand-in).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	public sealed class Texture2D : Texture
	{
		int mWidth, mHeight;

		public Texture2D(int width, int height) { mWidth = width; mHeight = height; }
		public override int width { get { return mWidth; } }
		public override int height { get { return mHeight; } }
	}

	public class TextAsset : Object
	{
		internal byte[] mBytes = new byte[0];

		public string text { get { return System.Text.Encoding.UTF8.GetString(mBytes); } }
		public byte[] bytes { get { return mBytes; } }
	}

	public sealed class AudioClip : Object { }
	public sealed class Font : Object { }
	public class Material : Object { }

	internal static class Placeholder
	{
		// A blank asset of the asked type, named like the asset.
		internal static Object Make(Type type, string name)
		{
			if ((type == null || type == typeof(Object) || type == typeof(GameObject)) && name != null)
				foreach (var prefab in Engine.Prefabs)
					if (name.StartsWith(prefab.Key))
					{
						var go = new GameObject(name, true);
						foreach (var c in prefab.Value) go.AddComponent(c);
						return go;
					}
			if (type == null || type == typeof(Object)) type = typeof(TextAsset);
			Object o;
			if (type == typeof(GameObject)) o = new GameObject(name, true);
			else if (type == typeof(Texture) || type == typeof(Texture2D)) o = new Texture2D(2, 2);
			else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) o = new GameObject(name, true).AddComponent(type);
			else if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateInstance(type);
			else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null) o = (Object)Activator.CreateInstance(type);
			else return null;
			o.name = name;
			return o;
		}
	}

	public static class Resources
	{
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var req = new ResourceRequest();
			// An asset under Voice/ is a voice's clip.
			if (path.StartsWith("Voice/") && (type == null || type == typeof(Object))) type = typeof(AudioClip);
			Engine.Schedule(req, () => req.mAsset = Placeholder.Make(type, path.Substring(path.LastIndexOf('/') + 1)));
			return req;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			Engine.Schedule(op, () => { });
			return op;
		}

		public static Object GetBuiltinResource(Type type, string path) { return Placeholder.Make(type, path); }
	}

	// Holds the bytes it was made from: its main asset is a TextAsset of them; other assets are blank placeholders.
	public sealed class AssetBundle : Object
	{
		readonly byte[] mBytes;

		internal AssetBundle(byte[] bytes) { mBytes = bytes ?? new byte[0]; }

		public Object mainAsset { get { return new TextAsset { mBytes = mBytes, name = name }; } }
		public Object Load(string name, Type type) { return Placeholder.Make(type, name); }
		public void Unload(bool unloadAllLoadedObjects) { }

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			var req = new AssetBundleCreateRequest();
			Engine.Schedule(req, () => req.mBundle = new AssetBundle(binary));
			return req;
		}
	}

	// Files downloaded by WWW.LoadFromCacheOrDownload, kept under the cache path; as in Unity, a file is known by its name and version only.
	public static class Caching
	{
		internal static string PathOf(string url, int version)
		{
			string path = new Uri(url).AbsolutePath;
			return Path.Combine(Application.temporaryCachePath, "Caching", Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1)) + "." + version);
		}

		public static bool IsVersionCached(string url, int version) { return File.Exists(PathOf(url, version)); }
	}
}
