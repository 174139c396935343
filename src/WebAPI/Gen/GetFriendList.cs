/*
 * Builds a session request with no form fields for the friend list endpoint. The reply holds a
 * friend count and limit plus three HashResponse lists: friends, applications and approvals
 * waiting. The three entry classes carry the same nine fields but are separate nested types, so an
 * entry from one list can't be assigned to another without copying.
 */
namespace WebAPI.Gen
{
	public class GetFriendList : GenAPI<GetFriendList.GetFriendListResponse>
	{
		public GetFriendList(): base()
		{
			useSession = true;
        url = "/friend/get_friend_list.php";
		}

        public class GetFriendListResponse : SessionResponse
		{

        /// <summary>
        /// The count and limit are plain ints at the top level of the reply, outside any list.
        /// </summary>
        public int friend_count { get; set; }
        public int friend_limit { get; set; }
			public class FriendList
			{
			public string player_name { get; set; }
			public int player_level { get; set; }
			public int player_grade { get; set; }
			/// <summary>
			/// last_login_date is kept as a raw string, while other replies in these files read
			/// their dates as DateTime.
			/// </summary>
			public string last_login_date { get; set; }
			public int leader_card_id { get; set; }
			public int card_level { get; set; }
			public int card_max_level { get; set; }
			public int card_exp { get; set; }
			public int card_special_skill_level { get; set; }
			}
			public HashResponse<FriendList> friend_list { get; set; }

			public class ApplyingList
			{
			public string player_name { get; set; }
			public int player_level { get; set; }
			public int player_grade { get; set; }
			public string last_login_date { get; set; }
			public int leader_card_id { get; set; }
			public int card_level { get; set; }
			public int card_max_level { get; set; }
			public int card_exp { get; set; }
			public int card_special_skill_level { get; set; }
			}
			public HashResponse<ApplyingList> applying_list { get; set; }

			public class ApprovalWaitList
			{
			public string player_name { get; set; }
			public int player_level { get; set; }
			public int player_grade { get; set; }
			public string last_login_date { get; set; }
			public int leader_card_id { get; set; }
			public int card_level { get; set; }
			public int card_max_level { get; set; }
			public int card_exp { get; set; }
			public int card_special_skill_level { get; set; }
			}
			public HashResponse<ApprovalWaitList> approval_wait_list { get; set; }
		}
	}
}
