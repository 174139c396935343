/*
 * Reports a finished quest battle and receives its results. The constructor turns on session use,
 * sets the path /quest/end_battle.php, and sends quest_id, area_manager_id, area_type and
 * invasion_distanse as top-level fields. It then nests the battle stats, party lineup and enemy
 * data under confirm_params using bracketed names. The response splits the results into nested
 * types: player and party experience, card and item drops, points, rewards with conditions,
 * support results and prefecture completion.
 */
using System;
using System.Collections.Generic;


namespace WebAPI.Gen
{
    public class EndBattle : GenAPI<EndBattle.EndBattleResponse>
    {
        /// <summary>
        /// Takes sixteen arguments; the party values match BeginBattle's PartyInfo field for field.
        /// </summary>
        public EndBattle(int quest_id, int area_manager_id, int area_type, int invasion_distanse, int time, int max_damage, int use_bonds_point, int combo_count, int support_count, int party_id, int leader_id, int member_id1, int member_id2, int member_id3, int member_id4, Dictionary<int,int> enemy_info)
        {
            useSession = true;
            url = "/quest/end_battle.php";
            AddFormField("quest_id", quest_id);
            AddFormField("area_manager_id", area_manager_id);
            AddFormField("area_type", area_type);
            // invasion_distanse is spelled as it stands, because that exact string is the field
            // name sent.
            AddFormField("invasion_distanse", invasion_distanse);
            // Bracketed names like confirm_params[time] follow the PHP form convention for nested
            // arrays, and confirm_params[party_info][leader_id] nests two levels deep.
            AddFormField("confirm_params[time]", time);
            AddFormField("confirm_params[max_damage]", max_damage);
            AddFormField("confirm_params[use_bonds_point]", use_bonds_point);
            AddFormField("confirm_params[combo_count]", combo_count);
            AddFormField("confirm_params[support_count]", support_count);
            AddFormField("confirm_params[party_info][party_id]", party_id);
            AddFormField("confirm_params[party_info][leader_id]", leader_id);
            AddFormField("confirm_params[party_info][member_id1]", member_id1);
            AddFormField("confirm_params[party_info][member_id2]", member_id2);
            AddFormField("confirm_params[party_info][member_id3]", member_id3);
            AddFormField("confirm_params[party_info][member_id4]", member_id4);
            // enemy_info is a Dictionary<int,int> given to AddFormField under this one name, so
            // AddFormField decides how its pairs are expanded.
            AddFormField("confirm_params[enemy_info]", enemy_info);
        }

        public class EndBattleResponse : SessionResponse
        {
            public EndBattleResponse() {}
            public ResultPlayerInfo result_player_info { get; set;}
            public ResultPartyInfo result_party_info { get; set;}

            /// <summary>
            /// 所持上限を超えていたら空で返す
            /// </summary>
            public HashResponse<ResultDropCardList> result_drop_card_list { get; set;}

            /// <summary>
            /// 所持上限を超えていたら空で返す
            /// </summary>
            public HashResponse<ResultDropItemList> result_drop_item_list { get; set;}
            /// <summary>
            /// ResultPointInfo and ResultEventPointInfo both have an event_point field; the second
            /// also adds event_type and total_event_point.
            /// </summary>
            public ResultPointInfo result_point_info { get; set;}
            public ResultEventPointInfo result_event_point_info { get; set;}
            public int result_value { get; set;}
            /// <summary>
            /// Each RewardValueInfo pairs a cond and a get_flag with its own HashResponse of
            /// RewardInfo, so rewards nest two HashResponse levels deep.
            /// </summary>
            public HashResponse<RewardValueInfo> reward_value_info { get; set;}
            public ResultSupportInfo result_support_info { get; set;}
            public ResultCompRewardInfo result_comp_reward_info { get; set;}

            /// <summary>
            /// Pairs gained amounts with running totals, as grade_point does with
            /// total_grade_point: exp with total_exp, card_exp with total_card_exp, gold with
            /// total_gold.
            /// </summary>
            public class ResultPlayerInfo
            {
                public ResultPlayerInfo() {}
                public int exp { get; set;}
                public int total_exp { get; set;}
                public int next_level_exp { get; set;}
                public int card_exp { get; set;}
                public int total_card_exp { get; set;}
                public int gold { get; set;}
                public int total_gold { get; set;}
                /// <summary>
                /// Player level changes and grade changes come in separate objects, level_up_info
                /// and grade_level_up_info.
                /// </summary>
                public LevelUpInfo level_up_info { get; set;}

                /// <summary>
                /// 勢力ポイント 増加量
                /// </summary>
                public int grade_point { get; set;}

                /// <summary>
                /// 獲得後の勢力ポイント
                /// </summary>
                public int total_grade_point { get; set;}

                /// <summary>
                /// 次のレベルまでに必要な勢力ポイント
                /// </summary>
                public int next_grade_point { get; set;}

                public GradeLevelUpInfo grade_level_up_info { get; set;}
            }

            public class LevelUpInfo
            {
                public LevelUpInfo() {}
                public int new_level { get; set;}
                public int new_ap { get; set;}
                public int new_max_ap { get; set;}
                public int new_party_cost { get; set;}
                /// <summary>
                /// recovery_time is a DateTime, like PlayerInfo.recovery_time in BeginBattle.
                /// </summary>
                public System.DateTime recovery_time { get; set;}
            }

            public class GradeLevelUpInfo
            {
                public GradeLevelUpInfo() {}

                /// <summary>
                /// 次の勢力ID（勢力0のプレイヤーは、次勢力が決定するまで0になる）
                /// </summary>
                public int new_grade_id { get; set;}
            }

            /// <summary>
            /// party_exp is a single int, while party_info holds one PartyInfo entry each with a
            /// level and total_exp.
            /// </summary>
            public class ResultPartyInfo
            {
                public ResultPartyInfo() {}
                public int party_exp { get; set;}

                /// <summary>
                /// 今回のバトルで獲得したパーティの経験値
                /// </summary>
                public HashResponse<PartyInfo> party_info { get; set;}
            }

            /// <summary>
            /// Holds only level and total_exp, and is a different type from BeginBattle's PartyInfo
            /// with its member ids.
            /// </summary>
            public class PartyInfo
            {
                public PartyInfo() {}
                public int level { get; set;}
                public int total_exp { get; set;}
            }

            /// <summary>
            /// Has the same fields as CardLimitBreak's ResultCardData, plus new_flag.
            /// </summary>
            public class ResultDropCardList
            {
                public ResultDropCardList() {}
                public int card_id { get; set;}
                public int mt_card_id { get; set;}
                public int exp { get; set;}
                public int level { get; set;}
                public int max_level { get; set;}
                public int special_skill_level { get; set;}

                /// <summary>
                /// お気に入り登録フラグ
                /// </summary>
                public int protect_flag { get; set;}

                /// <summary>
                /// 新規フラグ
                /// </summary>
                public int new_flag { get; set;}
            }

            /// <summary>
            /// drop_item_category uses the same codes 2 and 3 as RewardInfo.category.
            /// </summary>
            public class ResultDropItemList
            {
                public ResultDropItemList() {}

                /// <summary>
                /// ドロップアイテムの種別
                /// 2:使い切りアイテム
                /// 3:特殊アイテム
                /// </summary>
                public int drop_item_category { get; set;}

                /// <summary>
                ///  ドロップアイテムのID
                /// </summary>
                public int drop_item_id { get; set;}

                /// <summary>
                /// ドロップアイテム数
                /// </summary>
                public int drop_item_count { get; set;}
            }

            public class ResultPointInfo
            {
                public ResultPointInfo() {}
                public int grade_point { get; set;}
                public int defense_point { get; set;}
                public int event_point { get; set;}
            }

            public class ResultEventPointInfo
            {
                public ResultEventPointInfo() {}

                /// <summary>
                ///  限定クエストイベント種別
                /// </summary>
                public int event_type { get; set;}
                public int event_point { get; set;}
                public int total_event_point { get; set;}
            }

            public class RewardValueInfo
            {
                public RewardValueInfo() {}
                public int cond { get; set;}
                public int get_flag { get; set;}
                public HashResponse<RewardInfo> reward_info { get; set;}
            }

            /// <summary>
            /// One reward item, given by category, id and num.
            /// </summary>
            public class RewardInfo
            {
                public RewardInfo() {}

                /// <summary>
                ///  ドロップアイテムの種別　2:使い切りアイテム  3:特殊アイテム
                /// </summary>
                public int category { get; set;}
                public int id { get; set;}
                public int num { get; set;}
            }

            /// <summary>
            /// Support results: support_point and a total_card_exp figure that has the same name as
            /// the one in ResultPlayerInfo.
            /// </summary>
            public class ResultSupportInfo
            {
                public ResultSupportInfo() {}
                public int support_point { get; set;}
                public int total_card_exp { get; set;}
            }

            /// <summary>
            /// Prefecture completion data: the prefecture name as a Japanese string, a description,
            /// and a difficulity value kept under that spelling.
            /// </summary>
            public class ResultCompRewardInfo
            {
                public ResultCompRewardInfo() {}

                /// <summary>
                /// 制覇した都道府県（日本語：和歌山、など）
                /// </summary>
                public string area_prefecture { get; set;}
                public string description { get; set;}

                public int difficulity { get; set;}
            }
        }
    }
}
