#if UNITY_EDITOR || UNITY_DEBUG || BUILD_TYPE_DEBUG || BUILD_TYPE_DEVELOPMENT

using UnityEngine;

/// <summary>
/// Debug log callback collector.
/// </summary>
public static class DebugLogCallbackCollector
{
	private static bool inited;
	private static System.Action<string, string, LogType> logCallback;

	/// <summary>Init this instance.</summary>
	private static void Init() {
		if (inited) {
			return;
		}
		inited = true;
		Application.RegisterLogCallback (LogCallback);
	}

	private static void LogCallback(string condition, string stackTrace, LogType type) {
		if( logCallback != null) {
			logCallback (condition, stackTrace, type);
		}
	}

	/// <summary>コールバックの追加.</summary>
	/// <param name="callback">Callback.</param>
	public static void AddCallback(System.Action<string, string, LogType> callback) {
		Init ();
		logCallback += callback;
	}
}

#endif
