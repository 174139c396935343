// Stand-in for UnityEngine's device side: Screen, SystemInfo, Input (no touches), RuntimePlatform, LayerMask and small enums (engine stand-in).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
		public static float dpi { get { return 326f; } }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "0000000000000000000000000000000000000000"; } }
		public static string deviceModel { get { return "StandIn Device"; } }
		public static int systemMemorySize { get { return 1024; } }
		public static string graphicsDeviceName { get { return "StandIn GPU"; } }
		public static string graphicsDeviceVersion { get { return "OpenGL ES 2.0"; } }
		public static int graphicsMemorySize { get { return 256; } }
		public static int supportedRenderTargetCount { get { return 1; } }
	}

	// No touches; the pointer is where the host's drag puts it.
	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
	}

	public struct LayerMask
	{
		static readonly Dictionary<string, int> sLayers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
		};

		// Built-in layers as Unity numbers them; a project layer gets the next free user layer (8 and up) on first use.
		public static int NameToLayer(string layerName)
		{
			int layer;
			if (!sLayers.TryGetValue(layerName, out layer))
			{
				layer = 8 + sLayers.Count - 5;
				if (layer > 31) return -1;
				sLayers[layerName] = layer;
			}
			return layer;
		}
	}
}
