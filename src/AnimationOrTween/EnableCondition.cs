using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// What to do with children objects at the start of the play event?
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// DoNothing is implicitly zero and so is the default.
		/// </summary>
		DoNothing,
		EnableThenPlay,
		IgnoreDisabledState,
	}
}
