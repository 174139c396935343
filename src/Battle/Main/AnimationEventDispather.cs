/*
 * Relays animation events to a callback, passing the animated object and the event's message
 * string.
 */
using System;
using UnityEngine;

namespace Battle.Main
{
	/// <summary>
	/// アニメーションのイベント（またはメッセージ）を登録先へ渡す、渡すのはイベントを出したオブジェクトとメッセージ
	/// </summary>
	public class AnimationEventDispather : MonoBehaviour
	{
		protected GameObject mTarget;

		protected Action<GameObject, string> mCallback;

		public void SetCallback(GameObject target, Action<GameObject, string> callback)
		{
			mTarget = target;
			mCallback = callback;
		}

		/// <summary>
		/// アニメーションイベントから呼ばれる、登録先が破棄されていれば何もしない
		/// </summary>
		public void OnAnimationEvent(string message)
		{
			// mTarget is only checked, never passed on; a destroyed target compares equal to null
			// in Unity, which silences events once the receiver is gone.
			if (null != mTarget && null != mCallback)
			{
				mCallback(gameObject, message);
			}
		}
	}
}
