// Stand-in for UnityEngine's Application, Time and Debug (engine stand-in).
using System;
using System.IO;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback sLogCallback;
		static string sPersistentDataPath = Path.Combine(Path.GetTempPath(), "unityengine-standin", "persistent");
		static string sTemporaryCachePath = Path.Combine(Path.GetTempPath(), "unityengine-standin", "cache");

		// Chosen by the host or a test.
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		/// <summary>
		/// Unity's persistentDataPath is read-only; here it can be set, starts under the system
		/// temp folder and is created on each read.
		/// </summary>
		public static string persistentDataPath { get { Directory.CreateDirectory(sPersistentDataPath); return sPersistentDataPath; } set { sPersistentDataPath = value; } }
		public static string temporaryCachePath { get { Directory.CreateDirectory(sTemporaryCachePath); return sTemporaryCachePath; } set { sTemporaryCachePath = value; } }
		/// <summary>
		/// Always true here, whereas Unity reports whether the application was altered after it was
		/// built.
		/// </summary>
		public static bool genuine { get { return true; } }

		public static void RegisterLogCallback(LogCallback handler) { sLogCallback = handler; }

		// Scenes load at the start of the next frame (Engine.Scenes).
		public static void LoadLevel(string name) { Engine.LoadScene(name, false); }
		public static void LoadLevelAdditive(string name) { Engine.LoadScene(name, true); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadScene(name, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.LoadScene(name, true); }
	}

	// Simulated time: each frame is 1/30 s.
	public static class Time
	{
		internal const float Frame = 1f / 30f;
		static double sTime, sRealtime;

		public static float time { get { return (float)sTime; } }
		public static float deltaTime { get; private set; } = Frame;
		public static float unscaledDeltaTime { get { return Frame; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get { return (float)sRealtime; } }
		public static int frameCount { get { return Engine.FrameCount; } }

		internal static void Advance()
		{
			deltaTime = Frame * timeScale;
			sTime += deltaTime;
			sRealtime += Frame;
		}

		internal static void Reset()
		{
			sTime = 0;
			sRealtime = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			deltaTime = Frame;
		}
	}

	// Goes to Engine.Log and to the callback of Application.RegisterLogCallback.
	public static class Debug
	{
		// A development build: the host plays a release build unless --debug-build or a test says otherwise.
		public static bool isDebugBuild { get; set; }

		public static void Log(object message) { Emit(message, LogType.Log, ""); }
		public static void LogWarning(object message) { Emit(message, LogType.Warning, "Warning: "); }
		public static void LogError(object message) { Emit(message, LogType.Error, "Error: "); }
		public static void LogException(Exception exception) { Emit(exception, LogType.Exception, "Exception: "); }

		static void Emit(object message, LogType type, string prefix)
		{
			string text = message == null ? "Null" : message.ToString();
			if (Engine.Log != null) Engine.Log(prefix + text);
			var cb = Application.sLogCallback;
			// The callback always gets an empty stack trace here, whereas Unity passes the stack
			// of the logging call.
			if (cb != null) cb(text, "", type);
		}
	}
}
