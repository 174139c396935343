/*
 * Turns a drag into a field rotation. OnPress records the world point where the press began. The
 * first drag of 20 or more units along its main axis takes the current point and asks the scene to
 * rotate, using the sign of which side of a fixed center the drag passed. Only one rotation
 * happens per press, and releasing allows the next one.
 */
using System;
using UnityEngine;

namespace Battle.Main
{
	public class RotateCharacter : MonoBehaviour
	{
		protected Vector2 mStartMouseVec;

		protected Vector2 mNowMouseVec;

		protected bool mIsMouseUp;

		protected Camera mCamera;

		protected void Start()
		{
			mCamera = BattleMainScene.Instance.MainCamera;
			mIsMouseUp = true;
		}

		public void OnPress(bool isDown)
		{
			if (isDown)
			{
				mStartMouseVec = mCamera.ScreenToWorldPoint(Input.mousePosition);
			}
			else
			{
				mIsMouseUp = true;
			}
		}

		public void OnDrag(Vector2 vec)
		{
			int minDistance = 20;
			Vector2 centerPoint = default(Vector2);
			centerPoint.x = 0f;
			centerPoint.y = 0.28f;
			// Only the larger axis is kept, so a diagonal drag counts in its main direction.
			if (Mathf.Abs(vec.x) > Mathf.Abs(vec.y))
			{
				vec.y = 0f;
			}
			else
			{
				vec.x = 0f;
			}
			bool isMoved = false;
			if (vec.y >= minDistance || vec.y <= -minDistance || vec.x >= minDistance || vec.x <= -minDistance)
			{
				isMoved = true;
			}
			if (isMoved && mIsMouseUp)
			{
				mIsMouseUp = false;
				mNowMouseVec = mCamera.ScreenToWorldPoint(Input.mousePosition);
				BattleMainScene.Instance.RotateFieldInfo(CheckPointSide(centerPoint, mStartMouseVec, mNowMouseVec) * -1);
			}
		}

		protected int CheckPointSide(Vector2 centerPoint, Vector2 startPoint, Vector2 endPoint)
		{
			// Sign of twice the signed area of the triangle center, start, end: 1 if
			// counterclockwise, -1 if clockwise, 0 if the points lie on one line. The caller
			// negates it.
			return Math.Sign(centerPoint.x * (startPoint.y - endPoint.y) + startPoint.x * (endPoint.y - centerPoint.y) + endPoint.x * (centerPoint.y - startPoint.y));
		}
	}
}
