/*
 * Fills a sprite bar with the ratio of a current value to a maximum, redrawing whenever either
 * changes.
 */
using UnityEngine;

namespace Battle.Main
{
	/// <summary>
	/// Current / Max の割合でバーを伸ばすゲージ
	/// </summary>
	public class Gauge : MonoBehaviour
	{
		/// <summary>伸び縮みするバー</summary>
		[SerializeField]
		public UISprite BarSprite;

		protected float mCurrent;
		protected float mMax;

		public float Current
		{
			get { return mCurrent; }
			set { mCurrent = value; UpdateBar(); }
		}

		public float Max
		{
			get { return mMax; }
			set { mMax = value; UpdateBar(); }
		}

		public void SetValue(float current, float max)
		{
			mCurrent = current;
			mMax = max;
			UpdateBar();
		}

		/// <summary>
		/// Max が 0 以下なら空にする
		/// </summary>
		protected void UpdateBar()
		{
			// Example: 30 of 120 gives 0.25; 150 of 120 clamps to 1; a max of 0 gives 0 instead of
			// dividing by zero.
			BarSprite.fillAmount = (0f < mMax) ? Mathf.Clamp01(mCurrent / mMax) : 0f;
		}
	}
}
