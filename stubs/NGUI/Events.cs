// Stand-in for NGUI's event side (EventDelegate, UIButtonColor, UIButton, UIEventTrigger, UICamera, UIPopupList, UIInput); taps arrive as OnPress/OnClick messages.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	// An argument of a method bound by name; obj is what the method receives.
	public class Parameter
	{
		public Object obj;
	}

	Callback mCallback;
	MonoBehaviour mTarget;
	MethodInfo mMethod;
	Parameter[] mParameters;

	// A behaviour's method is kept as target and method, as NGUI serializes it, so a copy of the object calls its own.
	public EventDelegate(Callback call)
	{
		mTarget = call.Target as MonoBehaviour;
		if (mTarget != null)
		{
			mMethod = call.Method;
			mParameters = new Parameter[0];
		}
		else mCallback = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethod = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		mParameters = new Parameter[mMethod.GetParameters().Length];
		for (int i = 0; i < mParameters.Length; i++) mParameters[i] = new Parameter();
	}

	public Parameter[] parameters
	{
		get { return mParameters; }
	}

	void Invoke()
	{
		if (mCallback != null)
		{
			mCallback();
		}
		else if (mMethod != null && mTarget != null)
		{
			var args = new object[mParameters.Length];
			for (int i = 0; i < args.Length; i++) args[i] = mParameters[i].obj;
			mMethod.Invoke(mTarget, args);
		}
	}

	public static void Add(List<EventDelegate> list, Callback callback)
	{
		list.Add(new EventDelegate(callback));
	}

	public static void Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	// Runs the delegates in order; a callback may change the list while it runs.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; i++)
		{
			list[i].Invoke();
		}
	}
}

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public State state;
	public float duration = 0.2f;
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f);
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	bool mIsEnabled = true;

	public bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set
		{
			mIsEnabled = value;
			state = value ? State.Normal : State.Disabled;
		}
	}

	void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		EventDelegate.Execute(onClick);
	}
}

public class UICamera : MonoBehaviour
{
	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta,
	}

	// The touch that the press messages belong to.
	public class MouseOrTouch
	{
		public GameObject pressed;
		public float pressTime;
		public ClickNotification clickNotification = ClickNotification.Always;

		public float deltaTime
		{
			get { return RealTime.time - pressTime; }
		}
	}

	// The host's taps all use this touch (settable, as UICamera sets it before sending OnPress).
	public static MouseOrTouch currentTouch = new MouseOrTouch();

	// The last raycast hit and the object under the pointer; there is no raycasting here, so they stay as the host sets them.
	public static RaycastHit lastHit;
	public static GameObject hoveredObject;
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public List<object> itemData = new List<object>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mSelected;

	// The selected item; the first item until one is chosen.
	public string value
	{
		get { return mSelected ?? (items.Count > 0 ? items[0] : null); }
		set
		{
			if (mSelected == value) return;
			mSelected = value;
			EventDelegate.Execute(onChange);
		}
	}

	// The itemData entry of the selected item.
	public object data
	{
		get
		{
			int i = items.IndexOf(value);
			return i >= 0 && i < itemData.Count ? itemData[i] : null;
		}
	}
}

public class UIInput : MonoBehaviour
{
	public string value = "";
}
