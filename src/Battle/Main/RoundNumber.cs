/*
 * Shows which round this is out of the total, using two Numerics displays.
 */
using UnityEngine;

namespace Battle.Main
{
	/// <summary>
	/// ラウンド開始時の「何体目／全何体」表示
	/// </summary>
	public class RoundNumber : MonoBehaviour
	{
		[SerializeField]
		public Numerics Current;

		[SerializeField]
		public Numerics Max;

		/// <summary>
		/// Takes the total first, then the current round.
		/// </summary>
		public void SetRoundNumber(int max, int current)
		{
			Max.Text = max.ToString();
			Current.Text = current.ToString();
		}
	}
}
