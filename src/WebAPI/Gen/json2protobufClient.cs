/*
 * Describes the game server's request endpoints and their replies, one class per endpoint, each
 * deriving from GenAPI with its own nested response type as the type argument. The constructor
 * holds the only logic. It sets useSession and url, and for endpoints that take input it calls
 * AddFormField once per argument, so every field is in place as soon as the instance exists. Each
 * reply type derives from SessionResponse and adds only data members. Its nested classes give the
 * shape of the reply's nested objects, with public parameterless constructors and settable
 * properties that a reflection-based reader can fill. Collections are either List, which keeps
 * order and is indexed from zero, or HashResponse.
 */
using System;
using System.Collections.Generic;
namespace WebAPI.Gen {
/// <summary>
/// Fetches the player's own status; the request sends no form fields and relies on the session
/// alone.
/// </summary>
public class GetPlayerData : GenAPI<GetPlayerData.GetPlayerDataResponse> {
    public GetPlayerData() {
        // Every endpoint here sets this true except Login, which sets it false and sends
        // player_id, platform_id and auth_hash as form fields instead.
        useSession = true;
        // The path is relative and starts with a slash; no host is set on the request here.
        url = "/player/get_player_data.php";
    }
    public class GetPlayerDataResponse : SessionResponse {
        public GetPlayerDataResponse(){}
        /// <summary>
        /// Reference-typed members such as this one stay null unless the reply fills them, so check
        /// for null before reading into them; the same holds for every nested object and collection
        /// in this file.
        /// </summary>
        public PlayerInfo player_info { get; set; }
        public class PlayerInfo {
            public PlayerInfo(){}
            public string name { get; set; }
            public Int32 level { get; set; }
            public Int32 exp { get; set; }
            public Int32 card_exp { get; set; }
            public Int32 grade { get; set; }
            public Int32 grade_point { get; set; }
            public Int32 stones { get; set; }
            public Int32 gold { get; set; }
            public Int32 medal { get; set; }
            /// <summary>
            /// Nothing here keeps ap at or below max_ap, or either of them above zero; any clamping
            /// is left to the code that reads them.
            /// </summary>
            public Int32 ap { get; set; }
            public Int32 max_ap { get; set; }
            /// <summary>
            /// A DateTime member left unset keeps default(DateTime), so a missing time reads as the
            /// earliest possible value rather than null; compare against default(DateTime) to
            /// detect it.
            /// </summary>
            public DateTime recovery_time { get; set; }
            public Int32 party_cost { get; set; }
            public Int32 card_capacity { get; set; }
            public Int32 friend_capacity { get; set; }
            /// <summary>
            /// Flags throughout these replies are Int32, not bool, so test them against a value
            /// rather than using them directly as a condition.
            /// </summary>
            public Int32 birthday_regist_flag { get; set; }
            /// <summary>
            /// This is kept as a free string rather than an enum, so any value the server sends is
            /// accepted without checking.
            /// </summary>
            public string tutorial_status { get; set; }
        }
    }
}
/// <summary>
/// Fetches two counters only, with no arguments and no nested objects.
/// </summary>
public class GetPlayerRecent : GenAPI<GetPlayerRecent.GetPlayerRecentResponse> {
    public GetPlayerRecent() {
        useSession = true;
        url = "/player/get_player_recent.php";
    }
    public class GetPlayerRecentResponse : SessionResponse {
        public GetPlayerRecentResponse(){}
        public Int32 friend_approving_count { get; set; }
        public Int32 present_count { get; set; }
    }
}
/// <summary>
/// Fetches the profile with its stone counts split into two fields. No total is sent, so a caller
/// that wants one must add free_stones and charges_stones; for example, 30 and 70 give 100.
/// </summary>
public class GetProfile : GenAPI<GetProfile.GetProfileResponse> {
    public GetProfile() {
        useSession = true;
        url = "/player/get_profile.php";
    }
    public class GetProfileResponse : SessionResponse {
        public GetProfileResponse(){}
        /// <summary>
        /// birthday is a string, unlike the DateTime fields elsewhere, so it must be parsed before
        /// any date arithmetic.
        /// </summary>
        public string birthday { get; set; }
        public Int32 free_stones { get; set; }
        public Int32 charges_stones { get; set; }
    }
}
public class GetRankingInfo : GenAPI<GetRankingInfo.GetRankingInfoResponse> {
    /// <summary>
    /// Sends the four arguments as form fields in this order: uuid, start_rank, end_rank,
    /// last_uuid. Nothing checks that start_rank is at most end_rank or that the strings are
    /// non-null; the values go out as given.
    /// </summary>
    public GetRankingInfo(String uuid,Int32 start_rank,Int32 end_rank,String last_uuid) {
        useSession = true;
        url = "/ranking/get_ranking_info.php";
        AddFormField("uuid",uuid);
        AddFormField("start_rank",start_rank);
        AddFormField("end_rank",end_rank);
        // NowRankingList.last_uuid in GetRankingList has the same String type, so a value taken
        // from that reply can be passed here without conversion.
        AddFormField("last_uuid",last_uuid);
    }
    public class GetRankingInfoResponse : SessionResponse {
        public GetRankingInfoResponse(){}
        /// <summary>
        /// Unlike most collections in this file, this is a List, so entries keep the order the
        /// reply gives and are indexed from zero. Each entry also carries its own rank and index,
        /// and these need not match its position in the list.
        /// </summary>
        public List<RankingInfo> ranking_info { get; set; }
        /// <summary>
        /// These four are plain Int32 values with no link in code to ranking_info. A zero may be a
        /// real zero or a field the reply left out.
        /// </summary>
        public Int32 user_rank { get; set; }
        public Int32 last_user_rank { get; set; }
        public Int32 user_index { get; set; }
        public Int32 last_user_index { get; set; }
        public Int32 join_count { get; set; }
        public RankingBasicData ranking_basic_data { get; set; }
        public class RankingInfo {
            public RankingInfo(){}
            public Int32 player_id { get; set; }
            public String player_name { get; set; }
            public Int32 player_level { get; set; }
            public Int32 player_grade { get; set; }
            /// <summary>
            /// last_login_date is a String here, not a DateTime like start_date below, so it needs
            /// parsing before it can be compared or sorted by time.
            /// </summary>
            public String last_login_date { get; set; }
            public Int32 leader_card_id { get; set; }
            public Int32 card_level { get; set; }
            public Int32 card_max_level { get; set; }
            public Int32 card_exp { get; set; }
            public Int32 card_special_skill_level { get; set; }
            public Int32 rank { get; set; }
            public Int32 index { get; set; }
            public Int32 point { get; set; }
        }
        public class RankingBasicData {
            public RankingBasicData(){}
            public Int32 ranking_id { get; set; }
            public string name { get; set; }
            public Int32 category { get; set; }
            public DateTime start_date { get; set; }
            public DateTime end_date { get; set; }
        }
    }
}
/// <summary>
/// Fetches two keyed groups of rankings. Their entry types share every field except last_uuid,
/// which only NowRankingList has. With no common base type, the two must be handled separately.
/// </summary>
public class GetRankingList : GenAPI<GetRankingList.GetRankingListResponse> {
    public GetRankingList() {
        useSession = true;
        url = "/ranking/get_ranking_list.php";
    }
    public class GetRankingListResponse : SessionResponse {
        public GetRankingListResponse(){}
        public HashResponse<NowRankingList> now_ranking_list { get; set; }
        public HashResponse<LastRankingList> last_ranking_list { get; set; }
        public class NowRankingList {
            public NowRankingList(){}
            public Int32 ranking_id { get; set; }
            public Int32 category { get; set; }
            public Int32 ranking_type { get; set; }
            public string name { get; set; }
            public DateTime start_date { get; set; }
            public DateTime end_date { get; set; }
            public string banner_img { get; set; }
            public String last_uuid { get; set; }
            /// <summary>
            /// Nothing in this type ties the collection's enumeration to this field, so sort by
            /// order when display order matters.
            /// </summary>
            public Int32 order { get; set; }
        }
        public class LastRankingList {
            public LastRankingList(){}
            public Int32 ranking_id { get; set; }
            public Int32 category { get; set; }
            public Int32 ranking_type { get; set; }
            public string name { get; set; }
            public DateTime start_date { get; set; }
            public DateTime end_date { get; set; }
            public string banner_img { get; set; }
            public Int32 order { get; set; }
        }
    }
}
/// <summary>
/// Fetches the shop's product entries as a keyed group; the request takes no arguments.
/// </summary>
public class GetShopList : GenAPI<GetShopList.GetShopListResponse> {
    public GetShopList() {
        useSession = true;
        url = "/shop/get_shop_list.php";
    }
    public class GetShopListResponse : SessionResponse {
        public GetShopListResponse(){}
        public HashResponse<mNowBanner> disp_list { get; set; }
        public class mNowBanner {
            public mNowBanner(){}
            public Int32 product_id { get; set; }
            public Int32 payment_type { get; set; }
            public Int32 item_id { get; set; }
            /// <summary>
            /// price is a bare Int32 with no currency attached; payment_type is the only other
            /// pricing field on the entry.
            /// </summary>
            public Int32 price { get; set; }
            public string product_name { get; set; }
            public string product_text { get; set; }
            public string product_image { get; set; }
            public Int32 item_num { get; set; }
        }
    }
}
/// <summary>
/// Fetches card entries, each with a window given by startdate and enddate. Nothing here checks
/// whether a window has begun or ended, so compare against the current time when filtering.
/// </summary>
public class GetSpecialCardList : GenAPI<GetSpecialCardList.GetSpecialCardListResponse> {
    public GetSpecialCardList() {
        useSession = true;
        url = "/card/get_special_card_list.php";
    }
    public class GetSpecialCardListResponse : SessionResponse {
        public GetSpecialCardListResponse(){}
        public HashResponse<CardList> card_list { get; set; }
        public class CardList {
            public CardList(){}
            public Int32 mt_card_id { get; set; }
            public Int32 item_id { get; set; }
            public Int32 force_type { get; set; }
            public Int32 force_param { get; set; }
            public DateTime startdate { get; set; }
            public DateTime enddate { get; set; }
        }
    }
}
/// <summary>
/// Fetches supporters split into friend and other groups inside one SupporterList object. Reaching
/// an entry goes through supporter_list and then one of its two groups, and any of these may be
/// null.
/// </summary>
public class GetSupporterList : GenAPI<GetSupporterList.GetSupporterListResponse> {
    public GetSupporterList() {
        useSession = true;
        url = "/quest/get_supporter_list.php";
    }
    public class GetSupporterListResponse : SessionResponse {
        public GetSupporterListResponse(){}
        public SupporterList supporter_list { get; set; }
        public class SupporterList {
            public SupporterList(){}
            public HashResponse<FriendSupporterList> friend_supporter_list { get; set; }
            public HashResponse<OtherSupporterList> other_supporter_list { get; set; }
        }
        /// <summary>
        /// FriendSupporterList and OtherSupporterList have identical fields but no shared base
        /// type, so code that treats both alike must map each one. Neither carries a player_id,
        /// unlike SupporterInfo in GetTmpBattle, so this reply gives no id.
        /// </summary>
        public class FriendSupporterList {
            public FriendSupporterList(){}
            public string player_name { get; set; }
            public Int32 player_level { get; set; }
            public Int32 player_grade { get; set; }
            public String last_login_date { get; set; }
            public Int32 leader_card_id { get; set; }
            public Int32 card_level { get; set; }
            public Int32 card_max_level { get; set; }
            public Int32 card_exp { get; set; }
            public Int32 card_special_skill_level { get; set; }
            public Int32 point { get; set; }
        }
        public class OtherSupporterList {
            public OtherSupporterList(){}
            public string player_name { get; set; }
            public Int32 player_level { get; set; }
            public Int32 player_grade { get; set; }
            public String last_login_date { get; set; }
            public Int32 leader_card_id { get; set; }
            public Int32 card_level { get; set; }
            public Int32 card_max_level { get; set; }
            public Int32 card_exp { get; set; }
            public Int32 card_special_skill_level { get; set; }
            public Int32 point { get; set; }
        }
    }
}
/// <summary>
/// Fetches a keyed group of plain Int32 values rather than objects.
/// </summary>
public class GetTitleCharacter : GenAPI<GetTitleCharacter.GetTitleCharacterResponse> {
    public GetTitleCharacter() {
        useSession = true;
        url = "/player/get_title_character.php";
    }
    public class GetTitleCharacterResponse : SessionResponse {
        public GetTitleCharacterResponse(){}
        public HashResponse<Int32> view_characters { get; set; }
    }
}
/// <summary>
/// Fetches one battle's data: quest and area ids, the enemies and their attacks, the stage, a slice
/// of player status, the party, item use and the supporter. Every nested type is declared under
/// this response, so PlayerInfo here is a different class from the one of the same name in
/// GetPlayerData.
/// </summary>
public class GetTmpBattle : GenAPI<GetTmpBattle.GetTmpBattleResponse> {
    public GetTmpBattle() {
        useSession = true;
        url = "/quest/get_tmp_battle.php";
    }
    public class GetTmpBattleResponse : SessionResponse {
        public GetTmpBattleResponse(){}
        public Int32 quest_id { get; set; }
        public Int32 area_manager_id { get; set; }
        public Int32 area_type { get; set; }
        public HashResponse<EnemyInfo> enemy_info { get; set; }
        public StageInfo stage_info { get; set; }
        public PlayerInfo player_info { get; set; }
        public PartyInfo party_info { get; set; }
        public HashResponse<UseItemInfo> use_item_info { get; set; }
        public SupporterInfo supporter_info { get; set; }
        public class EnemyInfo {
            public EnemyInfo(){}
            public Int32 enemy_id { get; set; }
            public string name { get; set; }
            public Int32 level { get; set; }
            public Int32 race { get; set; }
            public Int32 attribute { get; set; }
            public Int32 attack { get; set; }
            public Int32 defense { get; set; }
            public Int32 recover { get; set; }
            public Int32 hitpoint { get; set; }
            public Int32 agility { get; set; }
            public Int32 vitality { get; set; }
            public Int32 icon { get; set; }
            /// <summary>
            /// Each enemy has a keyed group of attacks but only one move-attack object, and that
            /// object stays null when the reply lacks it.
            /// </summary>
            public HashResponse<AttackInfo> attack_info { get; set; }
            public MoveAttackInfo move_attack_info { get; set; }
            public string sortie_motion_key { get; set; }
            public string wait_motion_key { get; set; }
            public string charge_motion_key { get; set; }
            public string move_motion_key { get; set; }
            public string down_motion_key { get; set; }
            public string death_motion_key { get; set; }
            public string voice_key { get; set; }
            public Int32 drop_item_rank { get; set; }
            public Int32 drop_gold { get; set; }
            public Int32 drop_card_exp { get; set; }
            public Int32 sortie_wait_time { get; set; }
        }
        public class AttackInfo {
            public AttackInfo(){}
            public Int32 attack_weight { get; set; }
            public Int32 attack_rate { get; set; }
            public Int32 attack_hit { get; set; }
            public Int32 attack_attribute { get; set; }
            public Int32 attack_flont1 { get; set; }
            public Int32 attack_flont2 { get; set; }
            public Int32 attack_side1 { get; set; }
            public Int32 attack_side2 { get; set; }
            public Int32 attack_behind1 { get; set; }
            public Int32 attack_behind2 { get; set; }
            public Int32 attack_change_rate { get; set; }
            public Int32 attack_special_flag { get; set; }
            /// <summary>
            /// No code ties attack_special_info to attack_special_flag, so check the object for
            /// null before reading it, whatever the flag holds.
            /// </summary>
            public AttackSpecialInfo attack_special_info { get; set; }
            public string attack_special_voice_key { get; set; }
            public string attack_motion_key { get; set; }
        }
        public class AttackSpecialInfo {
            public AttackSpecialInfo(){}
            public string special_attack_name { get; set; }
            public Int32 special_attack_wait_time { get; set; }
            public Int32 special_attack_vitality { get; set; }
            /// <summary>
            /// The three effect and parameter pairs are separate numbered properties, not a list.
            /// Code that walks them must name each pair: effect1 with effect_param1, and so on up
            /// to 3.
            /// </summary>
            public Int32 special_attack_effect1 { get; set; }
            public Int32 special_attack_effect_param1 { get; set; }
            public Int32 special_attack_effect2 { get; set; }
            public Int32 special_attack_effect_param2 { get; set; }
            public Int32 special_attack_effect3 { get; set; }
            public Int32 special_attack_effect_param3 { get; set; }
        }
        public class MoveAttackInfo {
            public MoveAttackInfo(){}
            public Int32 move_attack_time { get; set; }
            public Int32 move_attack_rate { get; set; }
            public Int32 move_attack_move_distance { get; set; }
        }
        public class StageInfo {
            public StageInfo(){}
            public string name { get; set; }
            public Int32 way { get; set; }
            public Int32 start_point { get; set; }
            public Int32 boss_flag { get; set; }
            public Int32 lose_grade_point { get; set; }
            public string battle_background_img { get; set; }
            public Int32 lose_ranking_point { get; set; }
            public string prologue_scenario_path { get; set; }
            public string epilogue_scenario_path { get; set; }
        }
        /// <summary>
        /// This class holds grade_id, not grade as in GetPlayerData's PlayerInfo, and has only four
        /// fields; the two classes are unrelated types despite sharing a name.
        /// </summary>
        public class PlayerInfo {
            public PlayerInfo(){}
            public Int32 ap { get; set; }
            public DateTime recovery_time { get; set; }
            public Int32 grade_id { get; set; }
            public Int32 grade_point { get; set; }
        }
        public class PartyInfo {
            public PartyInfo(){}
            public Int32 party_id { get; set; }
            public string party_name { get; set; }
            /// <summary>
            /// The party has one leader slot and four numbered member slots, so at most five ids
            /// fit this shape. By type alone, an empty slot cannot be told apart from an id of
            /// zero.
            /// </summary>
            public Int32 leader_id { get; set; }
            public Int32 member_id1 { get; set; }
            public Int32 member_id2 { get; set; }
            public Int32 member_id3 { get; set; }
            public Int32 member_id4 { get; set; }
        }
        public class UseItemInfo {
            public UseItemInfo(){}
            /// <summary>
            /// use_item_count is not checked against total_item_count; as far as this type goes,
            /// either may be the larger.
            /// </summary>
            public Int32 use_item_count { get; set; }
            public Int32 total_item_count { get; set; }
        }
        /// <summary>
        /// Carries the same player and card fields as the supporter lists, plus player_id and
        /// friend_flag.
        /// </summary>
        public class SupporterInfo {
            public SupporterInfo(){}
            public Int32 player_id { get; set; }
            public string player_name { get; set; }
            public Int32 player_level { get; set; }
            public Int32 player_grade { get; set; }
            public String last_login_date { get; set; }
            public Int32 leader_card_id { get; set; }
            public Int32 card_level { get; set; }
            public Int32 card_max_level { get; set; }
            public Int32 card_exp { get; set; }
            public Int32 card_special_skill_level { get; set; }
            public Int32 point { get; set; }
            public Int32 friend_flag { get; set; }
        }
    }
}
/// <summary>
/// Fetches a List of start and end times. Nothing checks that each start comes before its end or
/// that the list is in time order.
/// </summary>
public class GetTodaysDefenseSchedule : GenAPI<GetTodaysDefenseSchedule.GetTodaysDefenseScheduleResponse> {
    public GetTodaysDefenseSchedule() {
        useSession = true;
        url = "/quest/get_todays_defense_schedule.php";
    }
    public class GetTodaysDefenseScheduleResponse : SessionResponse {
        public GetTodaysDefenseScheduleResponse(){}
        public List<DefenseSchedule> defense_schedule { get; set; }
        public class DefenseSchedule {
            public DefenseSchedule(){}
            public DateTime defense_start_date { get; set; }
            public DateTime defense_end_date { get; set; }
        }
    }
}
/// <summary>
/// Fetches the player's areas: a dictionary of keyed area groups, a new-area flag, a defense status
/// and a further flag.
/// </summary>
public class GetUserAreaList : GenAPI<GetUserAreaList.GetUserAreaListResponse> {
    public GetUserAreaList() {
        useSession = true;
        url = "/quest/get_user_area_list.php";
    }
    public class GetUserAreaListResponse : SessionResponse {
        public GetUserAreaListResponse(){}
        /// <summary>
        /// user_area_list is itself a Dictionary whose values are HashResponse groups. Reaching one
        /// node takes two lookups: a string key into the dictionary, then an entry in the group it
        /// returns.
        /// </summary>
        public HashResponse<UserAreaList> user_area_list { get; set; }
        public Int32 new_area_flg { get; set; }
        public DefenseStatus defense_status { get; set; }
        public Int32 vampire_call_flg { get; set; }
        /// <summary>
        /// Area nodes are held by string key, so the set of areas is open-ended rather than one
        /// property per area; the JSON reader fills the keys that are not properties. A key that
        /// was never stored throws KeyNotFoundException instead of returning null; walk Keys or
        /// check first when the key may be absent.
        /// </summary>
        public class UserAreaList : Dictionary<string,HashResponse<UserAreaListNode>> {
            public UserAreaList(){}
            /// <summary>
            /// defense_area is an ordinary property, not a dictionary entry, so enumerating the
            /// dictionary or its Keys never yields it; read it through the property.
            /// </summary>
            public HashResponse<DefenseArea> defense_area { get; set; }
        }
        public class UserAreaListNode {
            public UserAreaListNode(){}
            public string area_name { get; set; }
            public Int32 recommend_rank { get; set; }
            public DateTime open_datetime { get; set; }
            public DateTime close_datetime { get; set; }
            public string background_img { get; set; }
            /// <summary>
            /// CampaignInfo is shared with DefenseArea, so changing its fields changes both shapes.
            /// </summary>
            public CampaignInfo campaign_info { get; set; }
            /// <summary>
            /// MapAreaInfo carries chapter, but DefenseArea's map_area_info is an AreaInfo without
            /// it, so the same property name has two types in this reply.
            /// </summary>
            public MapAreaInfo map_area_info { get; set; }
            public Int32 new_flg { get; set; }
            public Int32 quest_count { get; set; }
            /// <summary>
            /// This is named clear_quest_count here but cleared_quest_count on DefenseArea; code
            /// handling both must use each name as written.
            /// </summary>
            public Int32 clear_quest_count { get; set; }
            public Int32 area_type { get; set; }
            public Int32 clear_flg { get; set; }
        }
        public class CampaignInfo {
            public CampaignInfo(){}
            public Int32 campaign_id { get; set; }
            public Int32 campaign_value { get; set; }
        }
        public class MapAreaInfo {
            public MapAreaInfo(){}
            public Int32 area_id { get; set; }
            public Int32 chapter { get; set; }
            public string prefecture_name { get; set; }
        }
        public class DefenseArea {
            public DefenseArea(){}
            public Int32 enemy_type { get; set; }
            public Int32 difficulity { get; set; }
            public string name { get; set; }
            public Int32 recommend_rank { get; set; }
            public string background_img { get; set; }
            public CampaignInfo campaign_info { get; set; }
            public AreaInfo map_area_info { get; set; }
            public Int32 new_flg { get; set; }
            public Int32 status { get; set; }
            public DateTime defense_start_date { get; set; }
            public DateTime defense_end_date { get; set; }
            /// <summary>
            /// The defense and recover periods are separate start and end pairs; no order between
            /// them is enforced here.
            /// </summary>
            public DateTime recover_start_date { get; set; }
            public DateTime recover_end_date { get; set; }
            public Int32 quest_count { get; set; }
            public Int32 cleared_quest_count { get; set; }
            public Int32 release_cost { get; set; }
        }
        public class AreaInfo {
            public AreaInfo(){}
            public Int32 area_id { get; set; }
            public string prefecture_name { get; set; }
        }
        public class DefenseStatus {
            public DefenseStatus(){}
            public Int32 direction_status { get; set; }
            public Int32 direction_area_id { get; set; }
        }
    }
}
/// <summary>
/// Fetches pending and received presents as two keyed groups, plus a count. present_count is sent
/// on its own, and nothing ties it to the size of present_list.
/// </summary>
public class GetUserPresentBox : GenAPI<GetUserPresentBox.GetUserPresentBoxResponse> {
    public GetUserPresentBox() {
        useSession = true;
        url = "/present_box/get_user_present_box.php";
    }
    public class GetUserPresentBoxResponse : SessionResponse {
        public GetUserPresentBoxResponse(){}
        public Int32 present_count { get; set; }
        public HashResponse<PresentList> present_list { get; set; }
        public HashResponse<ReceivedPresentList> received_present_list { get; set; }
        public class PresentList {
            public PresentList(){}
            public string title { get; set; }
            public string text { get; set; }
            public string name { get; set; }
            public Int32 count { get; set; }
            public DateTime receive_limit { get; set; }
            public Int32 id { get; set; }
            public Int32 category { get; set; }
            public Int32 level { get; set; }
        }
        /// <summary>
        /// Has the same fields as PresentList plus receive_date, again as a separate type with no
        /// shared base.
        /// </summary>
        public class ReceivedPresentList {
            public ReceivedPresentList(){}
            public string title { get; set; }
            public string text { get; set; }
            public string name { get; set; }
            public Int32 count { get; set; }
            public DateTime receive_limit { get; set; }
            public DateTime receive_date { get; set; }
            public Int32 id { get; set; }
            public Int32 category { get; set; }
            public Int32 level { get; set; }
        }
    }
}
public class GetUserQuestList : GenAPI<GetUserQuestList.GetUserQuestListResponse> {
    /// <summary>
    /// Sends area_manager_id and then area_status as form fields. The reply carries an area_status
    /// of its own, which need not equal the one sent.
    /// </summary>
    public GetUserQuestList(Int32 area_manager_id,Int32 area_status) {
        useSession = true;
        url = "/quest/get_user_quest_list.php";
        AddFormField("area_manager_id",area_manager_id);
        AddFormField("area_status",area_status);
    }
    public class GetUserQuestListResponse : SessionResponse {
        public GetUserQuestListResponse(){}
        public Int32 area_status { get; set; }
        public UserQuestList user_quest_list { get; set; }
        public class UserQuestList {
            public UserQuestList(){}
            /// <summary>
            /// quest_list is an ordered List, while area_rate and recommend_rank are keyed groups
            /// of plain Int32 values.
            /// </summary>
            public List<QuestList> quest_list { get; set; }
            public HashResponse<Int32> area_rate { get; set; }
            public HashResponse<Int32> recommend_rank { get; set; }
        }
        public class QuestList {
            public QuestList(){}
            public Int32 quest_id { get; set; }
            public Int32 difficulity { get; set; }
            public string quest_name { get; set; }
            public Int32 attribute { get; set; }
            public Int32 cond_id { get; set; }
            public Int32 cond_param { get; set; }
            public Int32 consume_stamina { get; set; }
            public Int32 arrival_enemy_count { get; set; }
            public Int32 best_value { get; set; }
            public Int32 clear_count { get; set; }
            public Int32 new_flg { get; set; }
        }
    }
}
/// <summary>
/// Sends no form fields and reads back two running totals; any change the call makes happens on the
/// server, not here.
/// </summary>
public class GiveSupportBonus : GenAPI<GiveSupportBonus.GiveSupportBonusResponse> {
    public GiveSupportBonus() {
        useSession = true;
        url = "/player/give_support_bonus.php";
    }
    public class GiveSupportBonusResponse : SessionResponse {
        public GiveSupportBonusResponse(){}
        public Int32 total_support_count { get; set; }
        public Int32 total_support_bonus { get; set; }
    }
}
public class Login : GenAPI<Login.LoginResponse> {
    /// <summary>
    /// The one request that sets useSession false. It sends its three String arguments as form
    /// fields in the order player_id, platform_id, auth_hash.
    /// </summary>
    public Login(String player_id,String platform_id,String auth_hash) {
        useSession = false;
        url = "/player/login.php";
        AddFormField("player_id",player_id);
        AddFormField("platform_id",platform_id);
        AddFormField("auth_hash",auth_hash);
    }
    /// <summary>
    /// Adds no members, so everything a login reply carries is read through SessionResponse.
    /// </summary>
    public class LoginResponse : SessionResponse {
        public LoginResponse(){}
    }
}
/// <summary>
/// Fetches login bonus data (a day counter and a keyed group of bonus entries), a new-information
/// flag and a single title bonus.
/// </summary>
public class LoginFirstUpdate : GenAPI<LoginFirstUpdate.LoginFirstUpdateResponse> {
    public LoginFirstUpdate() {
        useSession = true;
        url = "/player/login_first_update.php";
    }
    public class LoginFirstUpdateResponse : SessionResponse {
        public LoginFirstUpdateResponse(){}
        public LoginBonusInfo login_bonus_info { get; set; }
        public Int32 new_information_flg { get; set; }
        public TitleBonusInfo title_bonus_info { get; set; }
        public class LoginBonusInfo {
            public LoginBonusInfo(){}
            public Int32 now_days { get; set; }
            public HashResponse<Sheat> sheat { get; set; }
        }
        /// <summary>
        /// Sheat and TitleBonusInfo share the fields category, id and num yet are separate types,
        /// so neither can be passed where the other is expected.
        /// </summary>
        public class Sheat {
            public Sheat(){}
            public Int32 category { get; set; }
            public Int32 id { get; set; }
            public Int32 num { get; set; }
        }
        public class TitleBonusInfo {
            public TitleBonusInfo(){}
            public Int32 category { get; set; }
            public Int32 id { get; set; }
            public Int32 num { get; set; }
        }
    }
}
}
