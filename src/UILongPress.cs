using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attaching this script to your widget will let you catch press-and-hold events from NGUI.
/// </summary>

public class UILongPress : MonoBehaviour
{
	/// <summary>
	/// Numebr of seconds to wait before the 'OnLongPress' event is triggered.
	/// </summary>

	public float threshold = 0.35f;

    private float pressTime = 0f;

	/// <summary>
	/// Notification triggered when the object has been pressed for the 'threshold' number of seconds.
	/// </summary>

	public List<EventDelegate> onLongPress = new List<EventDelegate>();

	[System.NonSerialized] private UICamera.MouseOrTouch mTouch;

	void OnPress(bool pressed)
	{
		if (pressed)
		{
			// 強制的に指を押したことにして取得する
			mTouch = UICamera.currentTouch;
			// RealTime is used so the hold time is unaffected by Time.timeScale.
			pressTime = RealTime.time;
		}
		else if (UICamera.currentTouch == mTouch)
		{
			mTouch = null;
		}
	}

	void Update ()
	{
		if (mTouch != null)
		{
			// Fires once after the hold exceeds threshold; mTouch is cleared afterwards either
			// way, so holding longer does not repeat it.
			if (RealTime.time - pressTime > threshold)
            {
                // ドラッグ中にしか切り替えられない
                if(mTouch.clickNotification != UICamera.ClickNotification.None)
                {
				    OnLongPress();

                    UIDragScrollView[] dragableViews = GetComponentsInParent<UIDragScrollView>();

                    foreach(var view in dragableViews)
                    {
                        // ドラッグ操作を無効にする
                        view.SendMessage("OnPress", false);
                    }

                    // タップの扱いを修正する
                    mTouch.pressed = null;
                }
			    mTouch = null;
			}
		}
	}

	/// <summary>
	/// Callback triggered on long hovers.
	/// </summary>

	void OnLongPress ()
	{		
		EventDelegate.Execute(onLongPress);
	}
}
