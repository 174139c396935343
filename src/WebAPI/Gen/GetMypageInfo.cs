/*
 * Requests the my page data over a session call, sending the caller's list of section names as the
 * mypage_key_list form field. The reply's mypage_info has six members, whose names match, in
 * snake_case, the six sections named in the constructor's note. Four of them are HashResponse
 * lists, while player_info and recent_info are single objects.
 */
using UnityEngine;
using System;

namespace WebAPI.Gen
{
	public class GetMypageInfo : GenAPI<GetMypageInfo.GetMypageInfoResponse>
	{
		/// <param name="mypage_key_list">取得するマイページ情報"PlayerInfo", "CardList", "PartyInfo", "ItemList", "RecentInfo" ,"BannerList"</param>
		public GetMypageInfo(string[] mypage_key_list): base()
		{
			useSession = true;
        url = "/game/get_mypage_info.php";
			AddFormField("mypage_key_list", mypage_key_list);
		}

        public class GetMypageInfoResponse : SessionResponse
		{

			public class MypageInfo
			{
			public PlayerInfo player_info { get; set; }
			public HashResponse<CardList> card_list { get; set; }
			public HashResponse<PartyInfo> party_info { get; set; }
			public HashResponse<ItemList> item_list { get; set; }
			public RecentInfo recent_info { get; set; }
			public HashResponse<BannerList> banner_list { get; set; }
			}
			public MypageInfo mypage_info { get; set; }

				public class PlayerInfo
				{
			public string name { get; set; }
			public int level { get; set; }
			public int exp { get; set; }
			public int card_exp { get; set; }
			public int grade { get; set; }
			public int grade_point { get; set; }
			public int stones { get; set; }
			public int gold { get; set; }
			public int medal { get; set; }
			public int ap { get; set; }
			public int max_ap { get; set; }
			/// <summary>
			/// recovery_time is typed as DateTime, a point in time rather than a count of seconds.
			/// </summary>
			public DateTime recovery_time { get; set; }
			public int party_cost { get; set; }
			public int card_capacity { get; set; }
			public int friend_capacity { get; set; }
			public int birthday_regist_flag { get; set; }
			public string tutorial_status { get; set; }
			public int invite_count { get; set; }
				}

				/// <summary>
				/// CardList has the same fields as GetCardList's CardList, and PartyInfo the same
				/// as GetPartyList's, but they are separate nested types, so values can't be passed
				/// between them without copying.
				/// </summary>
				public class CardList
				{
			public int mt_card_id { get; set; }
			public int exp { get; set; }
			public int level { get; set; }
			public int max_level { get; set; }
			public int special_skill_level { get; set; }
			public int protect_flag { get; set; }
			public int new_flg { get; set; }
				}

				public class PartyInfo
				{
			public string party_name { get; set; }
			public int select_flag { get; set; }
			public int leader_id { get; set; }
			public int member_id1 { get; set; }
			public int member_id2 { get; set; }
			public int member_id3 { get; set; }
			public int member_id4 { get; set; }
				}

				public class ItemList
				{
			public int item_count { get; set; }
				}

				public class RecentInfo
				{
			public int friend_approving_count { get; set; }
			public int present_count { get; set; }
			/// <summary>
			/// defense_area_flg is a bool, while the other flags in these replies are ints.
			/// </summary>
			public bool defense_area_flg { get; set; }
				}

				/// <summary>
				/// Besides the fields of GetBannerList's banner class, this one carries link_url,
				/// so the two banner classes differ in shape.
				/// </summary>
				public class BannerList
				{
			public int category { get; set; }
			public string banner_img { get; set; }
			public DateTime open_datetime { get; set; }
			public DateTime close_datetime { get; set; }
			public string link_id { get; set; }
			public string link_url { get; set; }
			public int link_param { get; set; }
			public int order { get; set; }
				}
		}
	}
}
