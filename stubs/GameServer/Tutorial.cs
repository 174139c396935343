// The stand-in of the game's API server: the /tutorial/ endpoints (the tutorial's progress).
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		// For tests: the tutorial status of the players created from now on (else a new user starts at the first step).
		public string NewUserTutorialStatus { get; set; }

		// tutorial_status holds one character a step ('0' not yet, '1' finished); tutorial_id n is its n-th character.
		Dictionary<string, object> UpdateTutorialStatus(Request req)
		{
			User user = req.User;
			int id = req.GetInt("tutorial_id");
			char[] status = user.Player.tutorial_status.ToCharArray();
			if (id < 1 || id > status.Length) throw new ApiError(ErrorCodes.BadRequest, "unknown tutorial step " + id);
			status[id - 1] = '1';
			user.Player.tutorial_status = new string(status);
			return new Dictionary<string, object> { { "tutorial_status", user.Player.tutorial_status } };
		}

		// In the tutorial: a step up to the end comment (the 18th) not yet finished.
		static bool InTutorial(User user)
		{
			return user.Player.tutorial_status.Substring(0, 18).Contains('0');
		}
	}
}
