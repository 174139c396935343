// The stand-in of the game's API server: the battle endpoints of /quest/ (begin, the suspended battle, end, retire), built from battle.json and the master data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		const int NoTmpBattle = 90428;		// the client's Const.BATTLE_NO_TMPDATA_ERROR: no battle is going on
		const int ApShortage = 90433;		// BattleMainSceneContext reads it as too little AP

		static readonly JsonElement sBattle = LoadBattle();

		static JsonElement LoadBattle()
		{
			using (Stream stream = typeof(Server).Assembly.GetManifestResourceStream("GameServer.battle.json"))
			{
				return JsonDocument.Parse(stream, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).RootElement;
			}
		}

		// Spends the quest's AP and keeps the battle as the user's suspended one until it ends or is retired.
		Dictionary<string, object> BeginBattle(Request req)
		{
			User user = req.User;
			JsonElement quest;
			if (!sBattle.GetProperty("quests").TryGetProperty(req.Get("quest_id"), out quest)) throw new ApiError(ErrorCodes.BadRequest, "unknown quest");
			PartyRow party;
			if (!user.Parties.TryGetValue(req.GetInt("party_id"), out party)) throw new ApiError(ErrorCodes.BadRequest, "unknown party");
			int ap = quest.GetProperty("ap").GetInt32();
			PlayerInfo p = user.Player;
			int now = CurrentAP(p);
			if (now < ap) throw new ApiError(ApShortage, "too little AP");
			// The AP left, full again one recovery interval a point later (as the client's MathAP counts it).
			p.ap = now - ap;
			if (p.ap < p.max_ap) p.recovery_time = DateTime.Now.AddSeconds((p.max_ap - p.ap) * Setting("ACTION_POINT_RECOVERY_INTERVAL_TIME"));

			var enemies = new JsonObject();
			int n = 0;
			foreach (JsonElement id in quest.GetProperty("enemies").EnumerateArray())
			{
				var enemy = JsonNode.Parse(sBattle.GetProperty("enemies").GetProperty(id.ToString()).GetRawText()).AsObject();
				var attacks = new JsonObject();
				int a = 0;
				foreach (JsonNode attack in enemy["attack_info"].AsArray()) attacks[(++a).ToString()] = attack.DeepClone();
				enemy["attack_info"] = attacks;
				enemies[(++n).ToString()] = enemy;
			}
			var answer = new JsonObject
			{
				["quest_id"] = req.GetInt("quest_id"),
				["area_manager_id"] = req.GetInt("area_manager_id"),
				["area_type"] = req.GetInt("area_type"),
				["enemy_info"] = enemies,
				["stage_info"] = JsonNode.Parse(quest.GetProperty("stage").GetRawText()),
				["player_info"] = new JsonObject { ["ap"] = user.Player.ap, ["recovery_time"] = user.Player.recovery_time.ToString(TimeFormat), ["grade_id"] = user.Player.grade, ["grade_point"] = user.Player.grade_point },
				["party_info"] = new JsonObject { ["party_id"] = req.GetInt("party_id"), ["party_name"] = party.party_name, ["leader_id"] = party.leader_id, ["member_id1"] = party.member_id1, ["member_id2"] = party.member_id2, ["member_id3"] = party.member_id3, ["member_id4"] = party.member_id4 },
				["use_item_info"] = new JsonObject(),
				["supporter_info"] = Supporter(user, req.Get("supporter_id")),
			};
			// In the tutorial (its steps up to the end comment) a battle has its story: the scenarios Scenario/{quest}_prologue.xml and _epilogue.xml.
			if (InTutorial(user))
			{
				answer["stage_info"]["prologue_scenario_path"] = req.Get("quest_id") + "_prologue.xml";
				answer["stage_info"]["epilogue_scenario_path"] = req.Get("quest_id") + "_epilogue.xml";
			}
			user.Battle = answer;
			return Fields(answer);
		}

		// The suspended battle, as begin_battle answered it.
		Dictionary<string, object> GetTmpBattle(Request req)
		{
			User user = req.User;
			if (user.Battle == null) throw new ApiError(NoTmpBattle, "no battle");
			user.Battle["player_info"]["ap"] = user.Player.ap;
			return Fields(user.Battle);
		}

		Dictionary<string, object> CheckTmpBattle(Request req)
		{
			User user = req.User;
			return new Dictionary<string, object> { { "exist", user.Battle != null } };
		}

		// The battle is lost: it ends, and the stage's lose_grade_point (not below zero) counts against the player.
		Dictionary<string, object> RetireBattle(Request req)
		{
			User user = req.User;
			if (user.Battle == null) throw new ApiError(NoTmpBattle, "no battle");
			user.Player.grade_point = Math.Max(0, user.Player.grade_point + (int)user.Battle["stage_info"]["lose_grade_point"]);
			user.Battle = null;
			return new Dictionary<string, object>();
		}

		// The battle is won: the quest's experience and card experience, the gold of the enemies beaten
		// (confirm_params[enemy_info] names them), and the quest's drops go to the player.
		Dictionary<string, object> EndBattle(Request req)
		{
			User user = req.User;
			if (user.Battle == null || (int)user.Battle["quest_id"] != req.GetInt("quest_id")) throw new ApiError(NoTmpBattle, "no battle");
			JsonElement quest = sBattle.GetProperty("quests").GetProperty(req.Get("quest_id"));
			var fought = user.Battle["enemy_info"].AsObject().Select(e => (int)e.Value["enemy_id"]).ToList();
			PartyRow party = user.Parties[(int)user.Battle["party_info"]["party_id"]];
			int gold = 0;
			foreach (string id in req.GetMap("confirm_params[enemy_info]").Values)
			{
				int enemyId = int.Parse(id);
				if (!fought.Remove(enemyId)) throw new ApiError(ErrorCodes.BadRequest, "enemy " + id + " was not in the battle");
				gold += sBattle.GetProperty("enemies").GetProperty(id).GetProperty("drop_gold").GetInt32();
			}
			user.Battle = null;
			int questId = req.GetInt("quest_id");
			bool firstClear = !user.Clears.ContainsKey(questId);
			user.Clears[questId] = user.Clears.GetValueOrDefault(questId) + 1;
			// An area's last quest cleared: the next area list tells of the new area, or of the defense won within its hour.
			int area = Quests.First(q => q.id == questId).area;
			if (Quests.Where(q => q.area == area).All(q => user.Clears.ContainsKey(q.id)))
			{
				if (area != DefenseAreaId) user.NewArea |= firstClear;
				else if (DefenseStatus(user) == 1) user.DefenseDirection = 1;
			}

			PlayerInfo p = user.Player;
			int exp = quest.GetProperty("exp").GetInt32();
			int cardExp = quest.GetProperty("card_exp").GetInt32();
			int level = p.level;
			p.exp += exp;
			p.gold += gold;
			p.card_exp += cardExp;
			while (mStore.Master.GetProperty("MstPlayerLevel").GetProperty("rows").TryGetProperty((p.level + 1).ToString(), out JsonElement next) && next.GetProperty("mpl_exp").GetInt32() <= p.exp)
			{
				p.level++;
			}
			object levelUp = null;
			if (level != p.level)
			{
				p.max_ap = p.ap = mStore.MasterInt("MstPlayerLevel", p.level.ToString(), "mpl_ap");
				p.recovery_time = DateTime.Now;
				p.party_cost = mStore.MasterInt("MstPlayerLevel", p.level.ToString(), "mpl_cost");
				levelUp = new { new_level = p.level, new_ap = p.ap, new_max_ap = p.max_ap, new_party_cost = p.party_cost, recovery_time = p.recovery_time };
			}
			JsonElement nextLevel;
			bool hasNext = mStore.Master.GetProperty("MstPlayerLevel").GetProperty("rows").TryGetProperty((p.level + 1).ToString(), out nextLevel);

			// Every member of the party gains the card experience.
			var partyInfo = new Dictionary<string, object>();
			foreach (int cardId in new[] { party.leader_id, party.member_id1, party.member_id2, party.member_id3, party.member_id4 }.Where(id => user.Cards.ContainsKey(id)))
			{
				CardRow card = user.Cards[cardId];
				card.exp += cardExp;
				card.level = CardLevel(card);
				partyInfo[cardId.ToString()] = new { level = card.level, total_exp = card.exp };
			}

			var dropCards = new Dictionary<string, object>();
			int dropCard = quest.GetProperty("drop_card").GetInt32();
			if (dropCard != 0)
			{
				int id = user.AddCard(dropCard, mStore.MasterInt("MstCardStatus", dropCard.ToString(), "mcs_maxlevel"));
				CardRow card = user.Cards[id];
				dropCards["1"] = new { card_id = id, mt_card_id = dropCard, exp = card.exp, level = card.level, max_level = card.max_level, special_skill_level = card.special_skill_level, protect_flag = 0, new_flag = 1 };
			}
			var dropItems = new Dictionary<string, object>();
			int dropItem = quest.GetProperty("drop_item").GetInt32();
			if (dropItem != 0)
			{
				int count = quest.GetProperty("drop_item_count").GetInt32();
				user.Items[dropItem] = (user.Items.TryGetValue(dropItem, out int held) ? held : 0) + count;
				dropItems["1"] = new { drop_item_category = 3, drop_item_id = dropItem, drop_item_count = count };
			}

			return new Dictionary<string, object>
			{
				{ "result_player_info", new { exp, total_exp = p.exp, next_level_exp = hasNext ? nextLevel.GetProperty("mpl_exp").GetInt32() : p.exp, card_exp = cardExp, total_card_exp = p.card_exp, gold, total_gold = p.gold, level_up_info = levelUp, grade_point = 0, total_grade_point = p.grade_point, next_grade_point = 0 } },
				{ "result_party_info", new { party_exp = cardExp, party_info = partyInfo } },
				{ "result_drop_card_list", dropCards },
				{ "result_drop_item_list", dropItems },
				{ "result_point_info", new { grade_point = 0, defense_point = 0, event_point = 0 } },
				{ "result_event_point_info", new { event_type = 0, event_point = 0, total_event_point = 0 } },
				{ "result_value", 0 },
				{ "reward_value_info", new Dictionary<string, object>() },
				{ "result_support_info", new { support_point = 0, total_card_exp = p.card_exp } },
			};
		}

		// The card's level by its experience pattern, not above its max level.
		int CardLevel(CardRow card)
		{
			string pattern = mStore.MasterInt("MstCardInfo", card.mt_card_id.ToString(), "mci_exppattern_id").ToString();
			int level = 1;
			foreach (JsonProperty row in mStore.Master.GetProperty("MstCardExpPattern").GetProperty("rows").GetProperty(pattern).EnumerateObject())
			{
				if (row.Value.GetProperty("mcep_exp").GetInt32() <= card.exp) level = Math.Max(level, row.Value.GetProperty("mcep_level").GetInt32());
			}
			return Math.Min(level, card.max_level);
		}

		// Another player by id, or battle.json's supporter for TUTORIAL_SUPPORTER_PID; none for any other id.
		JsonNode Supporter(User user, string id)
		{
			User other;
			if (mStore.Users.TryGetValue(int.Parse(id).ToString("D11"), out other))
			{
				CardRow card = other.Cards[other.Parties.Values.First(x => x.select_flag == 1).leader_id];
				return new JsonObject { ["player_id"] = int.Parse(other.PlayerId), ["player_name"] = other.Player.name, ["player_level"] = other.Player.level, ["player_grade"] = other.Player.grade, ["last_login_date"] = DateTime.Now.ToString(TimeFormat), ["leader_card_id"] = card.mt_card_id, ["card_level"] = card.level, ["card_max_level"] = card.max_level, ["card_exp"] = card.exp, ["card_special_skill_level"] = card.special_skill_level, ["point"] = 10, ["friend_flag"] = user.Friends.Contains(other.PlayerId) ? 1 : 0 };
			}
			string tutorial = mStore.Master.GetProperty("MstSettingParams").GetProperty("rows").GetProperty("TUTORIAL_SUPPORTER_PID").GetProperty("sp_value").GetString();
			return id == tutorial ? JsonNode.Parse(sBattle.GetProperty("supporter").GetRawText()) : null;
		}

		static Dictionary<string, object> Fields(JsonObject answer)
		{
			return answer.ToDictionary(x => x.Key, x => (object)x.Value?.DeepClone());
		}
	}
}
