/*
 * Builds an NGUI widget tree from a sequence of calls, placing each new label, button or area
 * after the previous one inside the innermost open container. Two stacks move together: Begin
 * calls push a new area and its direction, and End calls pop both, size the area to its children
 * and anchor their trailing edges to it. Because lastAddedChild and space are shared and reset as
 * areas open and close, Begin and End calls must pair up in order. EndScrollView wraps the closed
 * area in a clipping, draggable panel.
 */
using UnityEngine;
using UniLinq;
using System;
using System.Collections.Generic;

/// <summary>
/// NGUIのコンポーネントを配置するのを支援するクラス
/// </summary>
public class NGUILayout
{
	/// <summary>
	/// Set by MakeRootPanel during construction; Destroy removes its game object, and every widget
	/// made here with it.
	/// </summary>
	public UIRoot root { get; private set; }
	/// <summary>
	/// Bottom entry of containerStack; each End call pops one entry pushed by a Begin call, so this
	/// entry stays at the bottom only while the calls pair up.
	/// </summary>
	UIWidget rootContainer;
	Stack<UIWidget> containerStack;

	/// <summary>
	/// Each entry is the direction of the container at the same depth in containerStack.
	/// </summary>
	Stack<AlignmentMode> alignment;

	/// <summary>
	/// The sibling that the next child anchors to. It is null right after BeginArea, so the first
	/// child anchors to the container edge, and it is the closed area or scroll panel after an End
	/// call.
	/// </summary>
	UIRect lastAddedChild;

	/// <summary>
	/// Pixels of padding from a container's edges, and between consecutive children.
	/// </summary>
	int contentMargin = 8;

	/// <summary>
	/// Extra gap set by Space; the next NewChild uses it and resets it to zero.
	/// </summary>
	float space;

	enum AlignmentMode
	{
		Vertical,
		Horizontal,
	};

	public NGUILayout()
	{
		// Top and bottom anchors both use relative 1 (the panel top), and left and right both use
		// 0 (the panel left), so the container starts with zero size at the top-left corner.
		var rootPanel = MakeRootPanel();

		rootContainer = NGUITools.AddWidget<UIWidget>(rootPanel.gameObject);
		rootContainer.name = "Container";
		rootContainer.pivot = UIWidget.Pivot.TopLeft;

		rootContainer.topAnchor.Set(rootPanel.transform, 1f, 0f); // 画面上
		rootContainer.leftAnchor.Set(rootPanel.transform, 0f, 0f); // 画面左
        rootContainer.bottomAnchor.Set(rootPanel.transform, 1f, 0f); // 画面下
        rootContainer.rightAnchor.Set(rootPanel.transform, 0f, 0f); // 画面右

		// Applying the anchors now gives the container a valid position before any child anchors
		// to it.
		rootContainer.ResetAnchors();
		rootContainer.UpdateAnchors();

		containerStack = new Stack<UIWidget>();
		containerStack.Push(rootContainer);

		alignment = new Stack<AlignmentMode>();
		alignment.Push(AlignmentMode.Vertical);
	}

	UIPanel MakeRootPanel()
	{
		var rootPanel = NGUITools.CreateUI(false, 0);
		root = rootPanel.root;
		root.name = "NGUILayout";

		// Constrained scaling with both fit flags keeps the 720 by 1280 virtual canvas inside the
		// screen in both dimensions.
		root.scalingStyle = UIRoot.Scaling.Constrained;
		root.fitWidth = true;
		root.fitHeight = true;
        root.manualWidth = 720;
        root.manualHeight = 1280;

		var camera = rootPanel.GetComponentInChildren<Camera>();
		camera.backgroundColor = Color.black;

		// すでにAudioListenerがアタッチされていたら削除する
		var audioListener = camera.GetComponent<AudioListener>();
		
		// The camera made by CreateUI may carry an AudioListener; it is destroyed here, so
		// listening is left to other objects such as the one SoundManager.Awake adds.
		if (audioListener != null)
		{
			UnityEngine.Object.Destroy(audioListener);
		}

		return rootPanel;
	}

	/// <summary>
	/// Only the top and left edges are anchored here; EndArea sets the right and bottom edges
	/// later. In vertical mode the top goes below the previous sibling's bottom (relative 0), and
	/// in horizontal mode the left edge goes after its right edge (relative 1). With margin 8 and
	/// Space(20), the next vertical child sits 28 pixels below the previous one.
	/// </summary>
	T NewChild<T>() where T : UIWidget
	{
		UIWidget container = containerStack.Peek();

		var child = NGUITools.AddWidget<T>(container.gameObject);
		child.pivot = UIWidget.Pivot.TopLeft;
		child.width = 0;
		child.height = 0;

		if (alignment.Peek() == AlignmentMode.Vertical)
		{
			child.leftAnchor.Set(container.transform, 0f, contentMargin);

			if (lastAddedChild == null)
			{
				child.topAnchor.Set(container.transform, 1f, -contentMargin - space);
			}
			else
			{
				child.topAnchor.Set(
					lastAddedChild.transform, 0f, -contentMargin - space);
			}
		}
		else
		{
			child.topAnchor.Set(container.transform, 1f, -contentMargin);

			if (lastAddedChild == null)
			{
				child.leftAnchor.Set(container.transform, 0f, contentMargin + space);
			}
			else
			{
				child.leftAnchor.Set(
					lastAddedChild.transform, 1f, contentMargin + space);
			}
		}

		// A Space call applies to one child only.
		space = 0f;

		child.ResetAnchors();
		child.UpdateAnchors();

		lastAddedChild = child;
		return child;
	}

	UIWidget BeginArea(AlignmentMode mode)
	{
		// The area is first placed as a child of the current container, so it follows the previous
		// sibling there.
		var area = NewChild<UIWidget>();

		containerStack.Push(area);
		lastAddedChild = null;
		alignment.Push(mode);

		return area;
	}

	UIWidget EndArea()
	{
		// The popped container and direction belong to the area that the matching Begin call
		// opened.
		var area = containerStack.Pop();

		// 子供たちのアンカーを再配置する

		var alignmentMode = alignment.Pop();
		
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(area.transform);
		// The size is the children's bounds, truncated to int, plus one margin and 2 pixels; for
		// example, bounds 200.6 wide give 200 + 8 + 2 = 210.
		area.width = (int) bounds.size.x + contentMargin + 2;
		area.height = (int) bounds.size.y + contentMargin + 2;

		// Only direct children are visited; children without a UIRect are skipped.
		foreach (Transform childTransform in area.transform.Cast<Transform>())
		{
			var child = childTransform.GetComponent<UIRect>();

			if (child == null)
			{
				continue;
			}

			if (alignmentMode == AlignmentMode.Vertical)
			{
				child.rightAnchor.Set(area.transform, 1f, -contentMargin);
				
				// Only the last child has its trailing edge anchored to the area, because every
				// earlier child already has a sibling anchored after it.
				if (child == lastAddedChild)
				{
					child.bottomAnchor.Set(area.transform, 0f, contentMargin);
				}
			}
			else
			{
				child.bottomAnchor.Set(area.transform, 0f, contentMargin);

				if (child == lastAddedChild)
				{
					child.rightAnchor.Set(area.transform, 1f, -contentMargin);
				}
			}

			child.ResetAnchors();
			child.UpdateAnchors();
		}
	
		// The closed area is the sibling that the next child in the parent container follows.
		lastAddedChild = area;

		return area;
	}

	public void Destroy()
	{
		UnityEngine.Object.Destroy(root.gameObject);
	}

	/// <summary>
	/// ラベル
	/// </summary>
	/// <returns>追加したゲームオブジェクト</returns>
	public UILabel Label(string text)
	{
		var label = NewChild<UILabel>();
		label.name = "Label";
		label.trueTypeFont = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
		label.fontSize = 24;
		// ResizeFreely lets the zero-size widget grow to fit its text, which EndArea then
		// measures.
		label.overflowMethod = UILabel.Overflow.ResizeFreely;
		label.alignment = NGUIText.Alignment.Left;
		label.text = text;
		return label;
	}

	/// <summary>
	/// ボタン
	/// </summary>
	public void Button(string text, Action callback)
	{
		var buttonGameObject = NewChild<UILabel>();
		buttonGameObject.name = "Button";
		buttonGameObject.trueTypeFont = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
		buttonGameObject.fontSize = 32;
		buttonGameObject.overflowMethod = UILabel.Overflow.ResizeFreely;
		buttonGameObject.alignment = NGUIText.Alignment.Center;
		buttonGameObject.text = text;

		// The collider is added after the text is set, so it is sized from the laid-out label.
		NGUITools.AddWidgetCollider(buttonGameObject.gameObject);
		var button = buttonGameObject.gameObject.AddComponent<UIButton>();

		button.duration = 0f;
		// The callback is captured as given and invoked on each click.
		EventDelegate.Add(button.onClick, () => callback.Invoke());
	}

	/// <summary>
	/// 縦の余白を開ける
	/// </summary>
	public void Space(float pixels)
	{
		// Only the latest value counts, so two calls before one child do not add up.
		space = pixels;
	}

	/// <summary>
	/// コンポーネントを縦に配置する領域を作る
	/// </summary>
	public void BeginVertical()
	{
		var vertical = BeginArea(AlignmentMode.Vertical);
		vertical.name = "Vertical";
	}

	public void EndVertical()
	{
		EndArea();
	}

	public void BeginHorizontal()
	{
		var horizontal = BeginArea(AlignmentMode.Horizontal);
		horizontal.name = "Horizontal";
	}

	public void EndHorizontal()
	{
		EndArea();
	}
	
	public void BeginScrollView()
	{
		// This is an ordinary vertical area; clipping and scrolling are added when EndScrollView
		// closes it.
		var view = BeginArea(AlignmentMode.Vertical);
		view.name = "ScrollView";
	}
	
	public void EndScrollView()
	{
		// Fixed visible height in pixels; content taller than this scrolls.
		const int scrollViewHeight = 100;

		var view = EndArea();

		// クリップ処理をする親パネル
		var panel = NGUITools.AddChild<UIPanel>(view.parent.gameObject);
		panel.clipping = UIDrawCall.Clipping.SoftClip;
		panel.clipSoftness = Vector2.zero;

		panel.topAnchor.Set(view.topAnchor.target, view.topAnchor.relative, view.topAnchor.absolute); // 上は同じ
		panel.leftAnchor.Set(view.leftAnchor.target, view.leftAnchor.relative, view.leftAnchor.absolute); // 左も同じ
		// Bottom and right use the same targets as top and left, with offsets, which gives a box
		// 100 pixels high and as wide as the content; a top offset of -8 gives a bottom offset of
		// -108.
		panel.bottomAnchor.Set(panel.topAnchor.target, panel.topAnchor.relative, panel.topAnchor.absolute - scrollViewHeight);
		panel.rightAnchor.Set(panel.leftAnchor.target, panel.leftAnchor.relative, panel.leftAnchor.absolute + view.width);

		panel.ResetAnchors();
		panel.UpdateAnchors();

		panel.onClipMove += OnClipMove;
		// Later siblings follow the visible box, not the full content height.
		lastAddedChild = panel;

		// With top and bottom detached, the scroll view can move the content vertically, while its
		// left and right stay fixed to the panel.
		view.transform.parent = panel.transform;
		view.topAnchor.target = null;
		view.bottomAnchor.target = null;
		view.leftAnchor.Set(panel.transform, 0, 0);
		view.rightAnchor.Set(panel.transform, 1, 0);

		view.ResetAnchors();
		view.UpdateAnchors();

		var scrollView = panel.gameObject.AddComponent<UIScrollView>();
		scrollView.movement = UIScrollView.Movement.Vertical;

		NGUITools.AddWidgetCollider(view.gameObject);

		// Every descendant with a collider also gets a UIDragScrollView, so drags that start on a
		// button still scroll the view.
		var draggableView = view.gameObject.AddComponent<UIDragScrollView>();

		// ドラッグしていたら子オブジェクトのボタンを押せないように
		foreach (Collider buttonComponents in view.GetComponentsInChildren<Collider>())
		{
			NGUITools.AddMissingComponent<UIDragScrollView>(buttonComponents.gameObject);
		}
	}

	/// <summary>
	/// Runs when the clip region moves. It checks only the direct children of the panel's first
	/// child, the content, and enables each collider only while that widget is visible in the clip
	/// area.
	/// </summary>
	void OnClipMove(UIPanel panel)
	{
		var content = panel.transform.GetChild(0); // ContentView

		foreach (Transform child in content.Cast<Transform>())
		{
			var uiWidget = child.GetComponent<UIWidget>();

			if (uiWidget != null && child.collider != null)
			{
				// NOTE: 遠い距離にあるUIWidgetはコライダーを削除しない
				// なぜか表示内容とクリックできる範囲がずれるため

				child.collider.enabled = panel.IsVisible(uiWidget);
			}
		}
	}
}
