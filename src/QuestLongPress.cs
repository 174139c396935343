/*
 * Turns NGUI press events into tap, long click and long release messages sent to
 * ReceiveGameObject, or to this object when none is set. On release, OnPress reports a tap or a
 * long release depending on mState. Update promotes a held press to LongPress once it has lasted
 * longer than threshold seconds.
 */
using UnityEngine;

public class QuestLongPress : MonoBehaviour
{
	[SerializeField]
	private GameObject			 ReceiveGameObject;

	[SerializeField]
	private float				 threshold = 0.35f;

	[SerializeField]
	private string				 OnLongClickFunction  = "OnLongClick";

	[SerializeField]
	private string				 OnNormalTapFunction  = "OnNormalTap";

	[SerializeField]
	private string				 OnLongReleaseFunction = "OnLongRelease";

	private UICamera.MouseOrTouch mTouch;

	private State				 mState;

	public enum State
	{
		None = 0,

		Press,

		LongPress
	};

	private void				OnPress(bool isDown)
	{
		if (isDown)
		{
			mTouch						= UICamera.currentTouch;
			// Resetting pressTime makes the touch's deltaTime measure this hold from its start.
			mTouch.pressTime			= RealTime.time;
			mState						= State.Press;
		}
		else
		{
			if (UICamera.currentTouch == mTouch)
			{
				// Remove the long-press notification
				mTouch					= null;
			}
			switch (mState)
			{
				case State.Press:
					SetSendMessage(ReceiveGameObject, OnNormalTapFunction);
					break;

				case State.LongPress:
					SetSendMessage(ReceiveGameObject, OnLongReleaseFunction);
					break;
			}
			mState						= State.None;
		}
	}

	private void				Update()
	{
		if (mState == State.Press && mTouch != null && mTouch.deltaTime > threshold)
		{
			// The long click fires only while the touch still counts as a click. mTouch is cleared
			// either way, so this check runs at most once per press.
			if (mTouch.clickNotification != UICamera.ClickNotification.None)
			{
				SetSendMessage(ReceiveGameObject, OnLongClickFunction);
				mState					= State.LongPress;
			}
			mTouch						= null;
		}
	}

	private void				SetSendMessage(GameObject receiveGameObject, string functionName)
	{
		if (receiveGameObject == null)
		{
			SendMessage(functionName);
		}
		else
		{
			receiveGameObject.SendMessage(functionName);
		}
	}
}
