/*
 * Holds the start and end time of one defense battle time slot.
 */
using System;

namespace Data.Player
{
	/// <summary>
	/// 本日の防衛戦の時間帯
	/// </summary>
	[Serializable]
	public class DefenseSchedule
	{
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
	}
}
