// The stand-in of the game's API server: the /quest/ endpoints.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		// Two defense hours every day: 12:00-13:00 and 19:00-20:00.
		Dictionary<string, object> GetTodaysDefenseSchedule(Request req)
		{
			User user = req.User;
			DateTime today = DateTime.Today;
			var schedule = new List<object>
			{
				new { defense_start_date = today.AddHours(12), defense_end_date = today.AddHours(13) },
				new { defense_start_date = today.AddHours(19), defense_end_date = today.AddHours(20) },
			};
			return new Dictionary<string, object> { { "defense_schedule", schedule } };
		}
	}
}
