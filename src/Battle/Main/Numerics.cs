/*
 * Writes number strings into a label, blanking a plain zero unless IsZeroFix is set.
 */
using UnityEngine;

namespace Battle.Main
{
	/// <summary>
	/// 数字の表示
	/// Prefix は数字スプライト名の頭、IsZeroFix なら 0 も表示する
	/// </summary>
	[RequireComponent(typeof(UILabel))]
	public class Numerics : MonoBehaviour
	{
		public string Prefix;

		public bool IsZeroFix;

		public string Text
		{
			set
			{
				var label = GetComponent<UILabel>();
				// Only the exact string "0" is blanked, so "00" or "-0" still show; setting Text
				// also undoes an earlier Disable.
				label.text = (!IsZeroFix && "0" == value) ? string.Empty : value;
				label.enabled = true;
			}
		}

		/// <summary>
		/// 数字を消す
		/// </summary>
		public void Disable()
		{
			GetComponent<UILabel>().enabled = false;
		}
	}
}
