/*
 * Request that starts a quest battle, and the response that describes it. The constructor turns on
 * session use, sets the path /quest/begin_battle.php, and adds the quest, area, defense status,
 * party, supporter and item choices as form fields in argument order. The response nests one class
 * for each block of battle data: enemies with their attacks and special moves, the stage, the
 * player's AP and grade, the party lineup, item use and the supporter. EnemyInfoExtension builds
 * asset paths from the icon value of EnemyInfo.
 */
using System;
using System.Collections.Generic;


namespace WebAPI.Gen
{
    public class BeginBattle : GenAPI<BeginBattle.BeginBattleResponse>
    {
        /// <summary>
        /// Each of the seven arguments becomes a field under its own name. item_list is handed to
        /// AddFormField as one Dictionary&lt;int,int&gt;, so the way its pairs are laid out in the
        /// form is decided there.
        /// </summary>
        public BeginBattle(int quest_id, int area_manager_id, int area_type, int defense_status, int party_id, int supporter_id, Dictionary<int,int> item_list)
        {
            useSession = true;
            url = "/quest/begin_battle.php";
            AddFormField("quest_id", quest_id);
            AddFormField("area_manager_id", area_manager_id);
            AddFormField("area_type", area_type);
            AddFormField("defense_status", defense_status);
            AddFormField("party_id", party_id);
            AddFormField("supporter_id", supporter_id);
            AddFormField("item_list", item_list);
        }

        /// <summary>
        /// Derives from SessionResponse, as most responses here do; only AddCardData's and
        /// CheckGameVersion's responses derive from CommonResponse directly.
        /// </summary>
        public class BeginBattleResponse : SessionResponse
        {
            public BeginBattleResponse() {}
            /// <summary>
            /// quest_id, area_manager_id and area_type use the same names as the request fields.
            /// </summary>
            public int quest_id { get; set;}
            /// <summary>
            /// pickup_area_manager_idがDBでの名称
            /// </summary>
            public int area_manager_id { get; set;}

            public int area_type { get; set;}
            /// <summary>
            /// enemy_info, use_item_info and each enemy's attack_info use the same HashResponse
            /// wrapper. stage_info, player_info, party_info and supporter_info are single objects.
            /// </summary>
            public HashResponse<EnemyInfo> enemy_info { get; set;}
            public StageInfo stage_info { get; set;}
            public PlayerInfo player_info { get; set;}
            public PartyInfo party_info { get; set;}

            /// <summary>
            /// area_type=2(テリトリー防衛戦)のときは、同時に防衛成功時の最終APを返す
            /// </summary>
            public HashResponse<UseItemInfo> use_item_info { get; set;}

            /// <summary>
            /// サポーター情報
            /// </summary>
            public SupporterInfo supporter_info { get; set;}

            /// <summary>
            /// Holds one enemy's stats, attack patterns, motion and voice keys, and drop values;
            /// EnemyInfoExtension reads only icon from it.
            /// </summary>
            public class EnemyInfo
            {
                public EnemyInfo() {}
                public int enemy_id { get; set;}
                public string name { get; set;}
                public int level { get; set;}
                public int race { get; set;}
                public int attribute { get; set;}
                public int attack { get; set;}
                public int defense { get; set;}
                public int recover { get; set;}
                /// <summary>
                /// vitality here is the enemy's own value; the special move carries a separate
                /// special_attack_vitality.
                /// </summary>
                public int hitpoint { get; set;}
                public int agility { get; set;}
                public int vitality { get; set;}
                /// <summary>
                /// icon is an int that names both a folder and a file: icon 7 gives
                /// Battle/BattleMain/7/enemy_icon_7 from GetIconPath.
                /// </summary>
                public int icon { get; set;}
                /// <summary>
                /// An enemy can hold several AttackInfo entries but only one MoveAttackInfo.
                /// </summary>
                public HashResponse<AttackInfo> attack_info { get; set;}
                public MoveAttackInfo move_attack_info { get; set;}

                /// <summary>
                /// Motion keys are strings, one for each state from sortie to death; motions for
                /// single attacks live in AttackInfo.attack_motion_key instead.
                /// </summary>
                public string sortie_motion_key { get; set;}
                public string wait_motion_key { get; set;}
                public string charge_motion_key { get; set;}
                public string move_motion_key { get; set;}
                public string down_motion_key { get; set;}
                public string death_motion_key { get; set;}

                public string voice_key { get; set;}
                public int drop_item_rank { get; set;}
                public int drop_gold { get; set;}

                /// <summary>
                /// get_orginal_mt_card_list.status == 9のとき（都道府県制覇しているとき）返る値
                /// </summary>
                public int drop_card_exp{ get; set;}

                /// <summary>
                /// 待機時間
                /// </summary>
                public int sortie_wait_time{ get; set;}
            }

            /// <summary>
            /// Describes one attack pattern: weight and rates as ints, six range values split into
            /// front, side and behind at near and far, and attack_special_flag with
            /// attack_special_info for a special move.
            /// </summary>
            public class AttackInfo
            {
                public AttackInfo() {}
                public int attack_weight { get; set;}
                public int attack_rate { get; set;}
                /// <summary>
                /// 攻撃のヒット数
                /// </summary>
                public int attack_hit { get; set;}
                /// <summary>
                /// attack_attribute is held for each attack, apart from the enemy's own attribute.
                /// </summary>
                public int attack_attribute { get; set;}

                /// <summary>
                /// 前方範囲:ショット（近:中）
                /// </summary>
                public int attack_flont1 { get; set;}

                /// <summary>
                /// 前方範囲:ショット（遠:中）
                /// </summary>
                public int attack_flont2 { get; set;}

                /// <summary>
                /// 横方範囲:ショット（近:中）
                /// </summary>
                public int attack_side1 { get; set;}

                /// <summary>
                /// 横方範囲:ショット（遠:中）
                /// </summary>
                public int attack_side2 { get; set;}

                /// <summary>
                /// 後方範囲:ショット（近:中）
                /// </summary>
                public int attack_behind1 { get; set;}
                /// <summary>
                /// 後方範囲:ショット（遠:中）
                /// </summary>
                public int attack_behind2 { get; set;}
                public int attack_change_rate { get; set;}

                /// <summary>
                /// 特技フラグ
                /// </summary>
                public int attack_special_flag { get; set;}

                /// <summary>
                /// 特技情報
                /// </summary>
                public AttackSpecialInfo attack_special_info { get; set;}

                /// <summary>
                /// 特技.声
                /// </summary>
                public string attack_special_voice_key { get; set;}

                /// <summary>
                /// SDキャラモーションキー
                /// </summary>
                public string attack_motion_key { get; set;}
            }

            /// <summary>
            /// Special move data: a name, a wait time, a vitality figure and three effect slots.
            /// Each special_attack_effectN is read with the special_attack_effect_paramN of the
            /// same N.
            /// </summary>
            public class AttackSpecialInfo
            {
                public AttackSpecialInfo() {}

                /// <summary>
                /// スペシャル攻撃名
                /// </summary>
                public string special_attack_name { get; set;}

                /// <summary>
                /// 発動に必要な待ち時間
                /// </summary>
                public int special_attack_wait_time { get; set;}

                /// <summary>
                /// special_attack_rateとbattle_logで使用
                /// </summary>
                public int special_attack_vitality { get; set;}

                /// <summary>
                /// 効果1
                /// </summary>
                public int special_attack_effect1 { get; set;}

                /// <summary>
                /// 効果1のパラメータ
                /// </summary>
                public int special_attack_effect_param1{ get; set;}

                /// <summary>
                /// 効果2
                /// </summary>
                public int special_attack_effect2 { get; set;}

                /// <summary>
                /// 効果2のパラメータ
                /// </summary>
                public int special_attack_effect_param2{ get; set;}

                /// <summary>
                /// 効果3
                /// </summary>
                public int special_attack_effect3 { get; set;}

                /// <summary>
                /// 効果3のパラメータ
                /// </summary>
                public int special_attack_effect_param3{ get; set;}
            }

            /// <summary>
            /// Three ints for an attack made while moving: a time, a rate and a move distance, with
            /// no units stated.
            /// </summary>
            public class MoveAttackInfo
            {
                public MoveAttackInfo() {}
                public int move_attack_time { get; set;}
                public int move_attack_rate { get; set;}
                public int move_attack_move_distance { get; set;}
            }

            /// <summary>
            /// Groups the stage's direction and spawn codes, the grade and ranking points at stake,
            /// the background image, and the scenario paths for before and after the battle.
            /// </summary>
            public class StageInfo
            {
                public StageInfo() {}
                public string name { get; set;}

                /// <summary>
                /// 進行方向（1：上、2：右、3：下、4：左）
                /// </summary>
                public int way { get; set;}
                /// <summary>
                /// スポーン位置
                /// </summary>
                public int start_point { get; set;}
                /// <summary>
                /// ラスボス戦かどうか
                /// </summary>
                public int boss_flag { get; set;}
                /// <summary>
                /// クエスト発生時の勢力ポイント（勝利時+lose_grade_point、敗北時-lose_grade_point）
                /// </summary>
                public int lose_grade_point { get; set;}

                /// <summary>
                /// 背景画像
                /// </summary>
                public string battle_background_img {get; set;}
                
                /// <summary>
                /// クエスト発生時のランキングポイント（勝利時+lose_ranking_point、敗北時-lose_ranking_point）
                /// </summary>
                public int lose_ranking_point{ get; set;}

                /// <summary>
                /// 戦闘前会話シナリオファイルのパス。「scenario_assetbundle_name/ファイル名.txt」形式
                /// </summary>
                public string prologue_scenario_path { get; set;}

                /// <summary>
                /// 戦闘後会話シナリオファイルのパス。「scenario_assetbundle_name/ファイル名.txt」形式
                /// </summary>
                public string epilogue_scenario_path { get; set;}
            }

            /// <summary>
            /// Holds AP with recovery_time parsed as a DateTime, plus the grade id and grade points
            /// as ints.
            /// </summary>
            public class PlayerInfo
            {
                public PlayerInfo() {}
                public int ap { get; set;}
                public System.DateTime recovery_time { get; set;}

                /// <summary>
                /// 勢力ID
                /// </summary>
                public int grade_id { get; set;}

                /// <summary>
                /// 勢力ポイント
                /// </summary>
                public int grade_point { get; set;}
            }

            /// <summary>
            /// A leader plus four member slots; EndBattle sends the same party_id, leader_id and
            /// member_id1 to member_id4 under confirm_params[party_info].
            /// </summary>
            public class PartyInfo
            {
                public PartyInfo() {}
                public int party_id { get; set;}
                public string party_name { get; set;}
                public int leader_id { get; set;}
                public int member_id1 { get; set;}
                public int member_id2 { get; set;}
                public int member_id3 { get; set;}
                public int member_id4 { get; set;}
            }

            /// <summary>
            /// For example, holding 5 of an item and using 2 would give use_item_count 2 and
            /// total_item_count 3.
            /// </summary>
            public class UseItemInfo
            {
                public UseItemInfo() {}

                /// <summary>
                /// 使用したアイテムの数
                /// </summary>
                public int use_item_count { get; set;}

                /// <summary>
                /// 使用後のアイテムの所持数
                /// </summary>
                public int total_item_count { get; set;}
            }

            /// <summary>
            /// Supporter player and leader card data; last_login_date is a plain string, while the
            /// other times in this file are DateTime.
            /// </summary>
            public class SupporterInfo
            {
                public SupporterInfo() {}

                /// <summary>
                /// プレイヤーID(乱数)
                /// </summary>
                public int player_id { get; set;}

                /// <summary>
                /// プレイヤー名
                /// </summary>
                public string player_name { get; set;}

                /// <summary>
                /// プレイヤーレベル
                /// </summary>
                public int player_level { get; set;}

                /// <summary>
                /// プレイヤー勢力
                /// </summary>
                public int player_grade { get; set;}

                /// <summary>
                /// プレイヤーログイン時間
                /// </summary>
                public string last_login_date { get; set;}

                /// <summary>
                /// サポーターのリーダーカード
                /// </summary>
                public int leader_card_id { get; set;}

                /// <summary>
                /// カードレベル
                /// </summary>
                public int card_level { get; set;}

                /// <summary>
                /// カードの最大レベル
                /// </summary>
                public int card_max_level { get; set;}

                /// <summary>
                /// カード経験値
                /// </summary>
                public int card_exp { get; set;}

                /// <summary>
                /// 特技レベル
                /// </summary>
                public int card_special_skill_level { get; set;}

                /// <summary>
                /// ポイント
                /// </summary>
                public int point { get; set;}

                /// <summary>
                /// フレンド申請状況
                /// </summary>
                public int friend_flag { get; set;}

            }
        }
    }

}
