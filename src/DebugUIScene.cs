#if UNITY_EDITOR || UNITY_DEBUG || BUILD_TYPE_DEBUG || BUILD_TYPE_DEVELOPMENT

using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// DebugUIScene.
/// </summary>
public class DebugUIScene : MonoBehaviour
{
	/// <summary>label.</summary>
	public UILabel label;

	private List<string> pastLogs;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake() {
		DontDestroyOnLoad(this.gameObject);

		this.pastLogs = new List<string>(10);

		DebugLogCallbackCollector.AddCallback (LogCallback);
	}

	private void LogCallback(string condition, string stackTrace, LogType type) {
		var builder = new StringBuilder(condition);

		switch (type) {
		case LogType.Error:
		case LogType.Assert:
		case LogType.Exception:
			builder.Insert(0, "[ff0000]").Append(stackTrace).Append("[-]");
			break;

		case LogType.Warning:
			builder.Insert(0, "[ffd600]").Append("[-]");
			break;
		}

		if (this.pastLogs.Count >= this.pastLogs.Capacity) {
			this.pastLogs.RemoveAt(0);
		}

		this.pastLogs.Add(builder.ToString());

		this.label.text = string.Join("\n", this.pastLogs.ToArray());
	}

	/// <summary>ToggleView.</summary>
	/// <param name="target">Target.</param>
	public void ToggleView(GameObject target) {
		target.SetActive(!target.activeSelf);
	}
}
#endif
