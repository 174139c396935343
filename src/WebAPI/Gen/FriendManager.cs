using System.Collections.Generic;

namespace WebAPI.Gen
{
	/// <summary>
	/// Request that changes one friend relation; the server reply carries the updated friend counts
	/// and lists.
	/// </summary>
	public class FriendManager : GenAPI<FriendManager.FriendManagerResponse>
	{
		/// <param name="friend_player_id">フレンドを管理するプレイヤーのID</param>
		/// <param name="option">option: (1:フレンド申請削除　2:フレンド承認　3:フレンド拒否　4:フレンド解除)</param>
		public FriendManager(int friend_player_id, int option): base()
		{
			useSession = true;
        url = "/friend/friend_manager.php";

			AddFormField("friend_player_id", friend_player_id);
			AddFormField("option", option);
		}

        public class FriendManagerResponse : SessionResponse
		{
			public int friend_count { get; set; }
			public int friend_limit { get; set; }

			public class ResultNode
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

			/// <summary>
			/// Entries are stored by key; the getter throws KeyNotFoundException for a key that
			/// was never set, and setting an existing key replaces its entry. A dictionary, so the
			/// reply's keyed entries are read into it.
			/// </summary>
			public class Result : HashResponse<ResultNode>
			{
				/// <summary>
				/// Friends and approvalWait sit beside the keyed entries, so they are not reached
				/// through the indexer or Keys.
				/// </summary>
				public HashResponse<Friends> friends { get; set; }

				public HashResponse<Approvalwait> approvalWait { get; set; }
			}

			public class Friends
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

			public class Approvalwait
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
			/// <summary>
			/// Field names must match the reply's keys exactly, since they are bound by name.
			/// </summary>
			public Result result { get; set; }
		}
	}
}
