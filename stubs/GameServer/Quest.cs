// The stand-in of the game's API server: the /quest/ endpoints.
using System;
using System.Collections.Generic;
using System.Linq;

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

		// The areas: area manager id, category (1 story, 2 event), map area id and chapter (story only), name, recommended rank.
		static readonly (int id, int category, int areaId, string name, int rank)[] Areas =
		{
			(101, 1, 1, "Area 1", 1), (102, 1, 2, "Area 2", 3), (103, 1, 3, "Area 3", 5), (201, 2, 0, "Event 1", 5),
		};
		// The quests of each area (and of the defense area): quest id, difficulty (1 normal, 2 hard, 3 demon), AP; a quest won is cleared.
		static readonly (int area, int id, int difficulty, int ap)[] Quests =
		{
			(101, 1011, 1, 5), (101, 1012, 1, 10), (101, 1013, 2, 20), (102, 1021, 1, 5), (103, 1031, 1, 5), (201, 2011, 1, 10),
			(DefenseAreaId, 9011, 1, 5),
		};
		// The defense area that a vampire call brings on area 1: an hour of defense, then recovery till a day has passed.
		const int DefenseAreaId = 901;
		const int ReleaseCost = 500;
		const int PremiumTimeIsOver = 91101;

		// 0 none, 1 defense, 2 recovery (the client's QuestStageButton.State).
		static int DefenseStatus(User user)
		{
			if (user.DefenseStart == default(DateTime) || DateTime.Now >= user.DefenseStart.AddDays(1)) return 0;
			return DateTime.Now < user.DefenseStart.AddHours(1) ? 1 : 2;
		}

		// The story areas are open for good, the event area from yesterday for a week.
		Dictionary<string, object> GetUserAreaList(Request req)
		{
			User user = req.User;
			var categories = new Dictionary<string, object>();
			foreach (var area in Areas)
			{
				object map = area.areaId == 0 ? null : new { area_id = area.areaId, chapter = area.areaId, prefecture_name = "Prefecture " + area.areaId };
				if (!categories.ContainsKey(area.category.ToString())) categories[area.category.ToString()] = new Dictionary<string, object>();
				((Dictionary<string, object>)categories[area.category.ToString()])[area.id.ToString()] = new
				{
					area_name = area.name, recommend_rank = area.rank, open_datetime = DateTime.Today.AddDays(-1), close_datetime = DateTime.Today.AddDays(7),
					background_img = "bg_" + area.id + ".png", map_area_info = map, new_flg = 0,
					quest_count = Quests.Count(q => q.area == area.id), clear_quest_count = Quests.Count(q => q.area == area.id && user.Clears.ContainsKey(q.id)),
					area_type = 1, clear_flg = Quests.Where(q => q.area == area.id).All(q => user.Clears.ContainsKey(q.id)) ? 1 : 0,
				};
			}
			int status = DefenseStatus(user);
			if (status != 0)
			{
				var start = user.DefenseStart;
				categories["defense_area"] = new Dictionary<string, object>
				{
					{ DefenseAreaId.ToString(), new
					{
						enemy_type = 1, difficulity = 1, name = "Defense 1", recommend_rank = 3, background_img = "bg_" + DefenseAreaId + ".png",
						map_area_info = new { area_id = 1, prefecture_name = "Prefecture 1" }, new_flg = 1, status = status,
						defense_start_date = start, defense_end_date = start.AddHours(1), recover_start_date = start.AddHours(1), recover_end_date = start.AddDays(1),
						quest_count = Quests.Count(q => q.area == DefenseAreaId), cleared_quest_count = 0, release_cost = ReleaseCost,
					} },
				};
			}
			var answer = new Dictionary<string, object>
			{
				{ "user_area_list", new Dictionary<string, object> { { "1", categories } } },
				{ "new_area_flg", user.NewArea ? 1 : 0 },
				{ "vampire_call_flg", status == 0 ? 1 : 0 },
			};
			// The notices of the last battle or release, told once.
			if (user.DefenseDirection != 0) answer["defense_status"] = new { direction_status = user.DefenseDirection, direction_area_id = DefenseAreaId };
			user.NewArea = false;
			user.DefenseDirection = 0;
			return answer;
		}

		// area_status is the state the client sees the area in; the answer's is the server's.
		Dictionary<string, object> GetUserQuestList(Request req)
		{
			User user = req.User;
			int id = req.GetInt("area_manager_id");
			req.GetInt("area_status");
			int status = 0;
			if (id == DefenseAreaId)
			{
				status = DefenseStatus(user);
				if (status == 0) throw new ApiError(PremiumTimeIsOver, "the defense is over");
			}
			else if (!Areas.Any(a => a.id == id))
			{
				throw new ApiError(ErrorCodes.BadRequest, "unknown area");
			}
			int rank = id == DefenseAreaId ? 3 : Areas.First(a => a.id == id).rank;
			// In the tutorial (its steps up to the end comment) a quest is listed once the one before it in its area is cleared:
			// the tutorial has the player take the first banner.
			bool tutorial = InTutorial(user);
			var quests = Quests.Where(q => q.area == id && (!tutorial || !Quests.Any(p => p.area == id && p.id < q.id && !user.Clears.ContainsKey(p.id)))).Select(q => new
			{
				quest_id = q.id, difficulity = q.difficulty, quest_name = "Quest " + q.id, attribute = 0, cond_id = 0, cond_param = 0,
				consume_stamina = q.ap, arrival_enemy_count = 3, best_value = 0, clear_count = user.Clears.GetValueOrDefault(q.id), new_flg = user.Clears.ContainsKey(q.id) ? 0 : 1,
			}).ToList();
			return new Dictionary<string, object>
			{
				{ "area_status", status },
				{ "user_quest_list", new
				{
					quest_list = quests,
					area_rate = new Dictionary<string, int> { { "1", 0 }, { "2", 0 }, { "3", 0 } },
					recommend_rank = new Dictionary<string, int> { { "1", rank }, { "2", rank + 5 }, { "3", rank + 10 } },
				} },
			};
		}

		// The user's friends, and up to ten other players, each with the leader of its selected party.
		Dictionary<string, object> GetSupporterList(Request req)
		{
			User user = req.User;
			var others = mStore.Users.Keys.Where(id => id != user.PlayerId && !user.Friends.Contains(id)).Take(10);
			if (InTutorial(user))
			{
				// In the tutorial (its steps up to the end comment) the one supporter is the tutorial's, under TUTORIAL_SUPPORTER_PID.
				string id = Setting("TUTORIAL_SUPPORTER_PID").ToString();
				return new Dictionary<string, object>
				{
					{ "supporter_list", new { friend_supporter_list = Rows(new string[0]), other_supporter_list = new Dictionary<string, object> { { id, Supporter(user, id) } } } },
				};
			}
			return new Dictionary<string, object>
			{
				{ "supporter_list", new { friend_supporter_list = Rows(user.Friends), other_supporter_list = Rows(others) } },
			};
		}

		// For tests: AP spent (as a battle's start spends it), recovered over time as the client's MathAP counts.
		public void SpendAP(string playerId, int ap)
		{
			PlayerInfo p = mStore.Users[playerId].Player;
			p.ap = 0;
			p.recovery_time = DateTime.Now.AddSeconds(ap * Setting("ACTION_POINT_RECOVERY_INTERVAL_TIME"));
		}

		// The AP now: full once recovery_time has passed, else max_ap less one per interval still to wait; more than full stays.
		int CurrentAP(PlayerInfo p)
		{
			if (p.ap > p.max_ap) return p.ap;
			double remain = (p.recovery_time - DateTime.Now).TotalSeconds;
			if (remain < 1) return p.max_ap;
			return p.max_ap - (int)Math.Ceiling(Math.Floor(remain) / Setting("ACTION_POINT_RECOVERY_INTERVAL_TIME"));
		}
	}
}
