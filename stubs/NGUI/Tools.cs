// Stand-in for NGUI's helpers (NGUITools, NGUIMath, RealTime), written on the engine stand-in's public API.
using UnityEngine;

public static class NGUITools
{
	// A new empty object under parent, on the parent's layer.
	public static GameObject AddChild(GameObject parent)
	{
		var go = new GameObject();
		Attach(parent, go);
		return go;
	}

	// A copy of prefab under parent, on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = Object.Instantiate(prefab) as GameObject;
		Attach(parent, go);
		return go;
	}

	public static T AddChild<T>(GameObject parent) where T : Component
	{
		var go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null) return;
		var t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		var c = go.GetComponent<T>();
		return c != null ? c : go.AddComponent<T>();
	}

	// A child widget drawn above the others under go.
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = CalculateNextDepth(go);
		var widget = AddChild<T>(go);
		widget.depth = depth;
		return widget;
	}

	public static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		foreach (var w in go.GetComponentsInChildren<UIWidget>())
		{
			if (w.depth > depth) depth = w.depth;
		}
		return depth + 1;
	}

	// The box collider that makes a widget tappable in NGUI.
	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		return AddMissingComponent<BoxCollider>(go);
	}

	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		SetChildLayer(go.transform, layer);
	}

	// Sets the layer of every object under t (not t itself).
	public static void SetChildLayer(Transform t, int layer)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			var child = t.GetChild(i);
			child.gameObject.layer = layer;
			SetChildLayer(child, layer);
		}
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (var t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			var c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}

	// A new UI root (UIRoot and UIPanel) with a camera child; returns the root's panel.
	public static UIPanel CreateUI(bool advanced3D, int layer)
	{
		var go = new GameObject("UI Root");
		go.layer = layer;
		go.AddComponent<UIRoot>();
		var panel = go.AddComponent<UIPanel>();

		var cam = AddChild(go);
		cam.name = "Camera";
		cam.AddComponent<Camera>();
		cam.AddComponent<UICamera>();
		return panel;
	}
}

public static class NGUIMath
{
	// The box around the widgets under t, in t's space (from their positions, sizes and pivots).
	public static Bounds CalculateRelativeWidgetBounds(Transform t)
	{
		bool any = false;
		float minX = 0f, minY = 0f, maxX = 0f, maxY = 0f;

		foreach (var w in t.GetComponentsInChildren<UIWidget>())
		{
			if (w.transform == t) continue;

			// Position relative to t, summing local positions up the chain.
			Vector3 pos = Vector3.zero;
			for (var p = w.transform; p != null && p != t; p = p.parent) pos += p.localPosition;

			int pv = (int)w.pivot;
			float x0 = pos.x - (pv % 3) * 0.5f * w.width;
			float y0 = pos.y - (2 - pv / 3) * 0.5f * w.height;
			float x1 = x0 + w.width, y1 = y0 + w.height;

			if (!any || x0 < minX) minX = x0;
			if (!any || y0 < minY) minY = y0;
			if (!any || x1 > maxX) maxX = x1;
			if (!any || y1 > maxY) maxY = y1;
			any = true;
		}

		return new Bounds(new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, 0f), new Vector3(maxX - minX, maxY - minY, 0f));
	}
}

public static class RealTime
{
	// Time that ignores timeScale.
	public static float time
	{
		get { return Time.realtimeSinceStartup; }
	}
}
