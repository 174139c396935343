// Stand-in for NGUI's layout and scrolling (UIGrid, UIScrollView, UIDragScrollView, UICenterOnChild, UICenterOnClick, UIDragDropItem); nothing is moved on screen but a dragged item.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	// Children keep their hierarchy order; no positions are computed.
	public void Reposition() { }
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public Movement movement;

	public void ResetPosition() { }
}

public class UIDragScrollView : MonoBehaviour
{
	// Receiver for the OnPress that UILongPress sends to stop a drag; there is no drag here.
	void OnPress(bool pressed) { }
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;
	public float springStrength = 8f;

	GameObject mCenteredObject;

	public GameObject centeredObject
	{
		get { return mCenteredObject; }
	}

	public void CenterOn(Transform target)
	{
		mCenteredObject = target.gameObject;
		if (onCenter != null) onCenter(mCenteredObject);
	}
}

// A tap on the object centers the UICenterOnChild above it on it.
public class UICenterOnClick : MonoBehaviour
{
	void OnClick()
	{
		var center = NGUITools.FindInParents<UICenterOnChild>(gameObject);
		if (center != null) center.CenterOn(transform);
	}
}

public class UIDragDropItem : MonoBehaviour
{
	protected Transform mTrans;
	protected bool mDragging;

	protected virtual void Start()
	{
		mTrans = transform;
	}

	protected virtual void Update() { }

	// UICamera's drag messages, turned into the drag-and-drop calls.
	protected virtual void OnDragStart()
	{
		OnDragDropStart();
	}

	protected virtual void OnDrag(Vector2 delta)
	{
		if (mDragging) OnDragDropMove(delta);
	}

	protected virtual void OnDragEnd()
	{
		if (mDragging) OnDragDropRelease(UICamera.hoveredObject);
	}

	protected virtual void OnDragDropStart()
	{
		mDragging = true;
	}

	protected virtual void OnDragDropMove(Vector2 delta)
	{
		mTrans.localPosition += new Vector3(delta.x, delta.y, 0f);
	}

	protected virtual void OnDragDropRelease(GameObject surface)
	{
		mDragging = false;
	}

	// No touch is tracked here, so there is no id to forget.
	protected void ResetTouchId() { }
}
