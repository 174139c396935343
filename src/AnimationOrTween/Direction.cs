using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Tween animation direction.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Reverse and Forward have opposite signs, and Toggle is zero, the default value.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
