// Stand-in for NGUI's widgets and panels (UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel, UIRoot...); values are stored, nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	// One edge's anchor: the target it follows, a relative point on it and a pixel offset.
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			this.relative = relative;
			this.absolute = (int)System.Math.Floor(absolute + 0.5f);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	// The nearest UIRect above this one.
	public UIRect parent
	{
		get { return transform.parent != null ? NGUITools.FindInParents<UIRect>(transform.parent.gameObject) : null; }
	}

	// The UIRoot this rect is under.
	public UIRoot root
	{
		get { return NGUITools.FindInParents<UIRoot>(gameObject); }
	}

	// Anchors are kept but no layout is computed.
	public void ResetAnchors() { }

	public void UpdateAnchors() { }
}

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth;
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	public Vector2 localSize
	{
		get { return new Vector2(width, height); }
	}

	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	// What the host prints as the screen text.
	public string text = "";
	public int fontSize = 16;
	public Font trueTypeFont;
	public Overflow overflowMethod;
	public NGUIText.Alignment alignment;
	public Color effectColor = Color.black;
}

public class UIBasicSprite : UIWidget
{
	public Texture mainTexture;
	public Material material;
	public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
	public string spriteName;
	public UIAtlas atlas;
}

public class UITexture : UIBasicSprite
{
}

public class UIAtlas : MonoBehaviour
{
}

public static class UIDrawCall
{
	public enum Clipping
	{
		None,
		TextureMask,
		SoftClip,
		ConstrainButDontClip,
	}
}

public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}
}

public class UIPanel : UIRect
{
	public delegate void OnClippingMoved(UIPanel panel);

	public OnClippingMoved onClipMove;
	public int depth;
	public UIDrawCall.Clipping clipping;
	public Vector2 clipSoftness = new Vector2(4f, 4f);
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;

	// Nothing is clipped here, so every widget counts as visible.
	public bool IsVisible(UIWidget w)
	{
		return true;
	}
}

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		Flexible,
		Constrained,
		ConstrainedOnMobiles,
	}

	public Scaling scalingStyle;
	public int manualWidth = 1280;
	public int manualHeight = 720;
	public bool fitWidth;
	public bool fitHeight = true;
}
