/*
 * Builds a session request with no form fields for the gasha list. The reply is a HashResponse of
 * gashas, each with images, a DateTime open and close window, box counters, an order value and a
 * HashResponse of exec buttons that carry cost data.
 */
using System;

namespace WebAPI.Gen
{
	public class GetGashaList : GenAPI<GetGashaList.GetGashaListResponse>
	{
		public GetGashaList(): base()
		{
			useSession = true;
        url = "/gasha/get_gasha_list.php";
		}

        public class GetGashaListResponse : SessionResponse
		{

			public class GashaList
			{
			public string title_img { get; set; }
			public DateTime open_date { get; set; }
			public DateTime close_date { get; set; }
			public string background_base_image { get; set; }
			public HashResponse<string> background_images { get; set; }
			public HashResponse<Execbutton> execButton { get; set; }
			public int box_rest_count { get; set; }
			public int box_reset_flg { get; set; }
			public int order { get; set; }
			}
			public HashResponse<GashaList> gasha_list { get; set; }

			/// <summary>
			/// Execbutton is declared after GashaList uses it; in C# the order of nested types
			/// doesn't matter.
			/// </summary>
			public class Execbutton
			{
			public string title { get; set; }
			public string button_img { get; set; }
			public int cost { get; set; }
			public int cost_type { get; set; }
			public string cost_name { get; set; }
			public int user_cost_num { get; set; }
			public int pay_item_id { get; set; }
			public int gasha_type { get; set; }
			}
		}
	}
}
