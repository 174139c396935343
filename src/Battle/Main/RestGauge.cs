using UnityEngine;

namespace Battle.Main
{
	/// <summary>
	/// Moves a marker along a sprite's width in proportion to Current/Max, with the sprite centred
	/// on its origin.
	/// </summary>
	public class RestGauge : MonoBehaviour
	{
		[SerializeField]
		public Transform CurrentPositionTrans;

		protected float mWidth;

		protected float mCurrent;

		protected float mMax;

		protected float mOffset;

		public float Max
		{
			get
			{
				return mMax;
			}
			set
			{
				mMax = value;
			}
		}

		public float Current
		{
			get
			{
				return mCurrent;
			}
			set
			{
				mCurrent = value;
				Transform currentPositionTrans = CurrentPositionTrans;
				if (null != currentPositionTrans)
				{
					Vector3 localPosition = currentPositionTrans.localPosition;
					// With a width of 200, Current 50 and Max 100 gives x = 100 + (-100) = 0.
					// Because mOffset is negative, adding it subtracts half the width. A Max of
					// zero gives a non-finite x.
					localPosition.x = mWidth * (mCurrent / mMax) + mOffset;
					currentPositionTrans.localPosition = localPosition;
				}
			}
		}

		public void Awake()
		{
			UISprite component = base.gameObject.GetComponent<UISprite>();
			Vector2 localSize = component.localSize;
			mWidth = localSize.x;
			// The width is read once here, so later resizes of the sprite are not reflected.
			mOffset = 0f - mWidth / 2f;
		}
	}
}
