using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// What to do with the script's game object when the animation completes forward or reversed.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// The signs match Direction: -1 pairs with Reverse and 1 with Forward.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
