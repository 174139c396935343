/*
 * Asks, over a session call, for the prize table of one gasha, sending its id as the gasha_id form
 * field. Unlike the list replies, prize_list is a single object. It holds rarity percentages as
 * floats, a banner image and a HashResponse of cards, and each card has a level, a got flag and a
 * plain List of bonuses.
 */
using System.Collections.Generic;

namespace WebAPI.Gen
{
	public class GetGashaPrizeList : GenAPI<GetGashaPrizeList.GetGashaPrizeListResponse>
	{
		public GetGashaPrizeList(int gasha_id): base()
		{
			useSession = true;
        url = "/gasha/get_gasha_prize_list.php";

			AddFormField("gasha_id", gasha_id);
		}

        public class GetGashaPrizeListResponse : SessionResponse
		{

			public class PrizeList
			{
			public float R_per { get; set; }
			public float SR_per { get; set; }
			public float SSR_per { get; set; }
			public string banner_img { get; set; }
			public HashResponse<CardList> card_list { get; set; }
			}
			public PrizeList prize_list { get; set; }

			public class CardList
			{
			public int card_id { get; set; }
			public int card_level { get; set; }
			public int get_flg { get; set; }
			public List<Bonus> bonus { get; set; }
			}

			public class Bonus
			{
			public string name { get; set; }
			public int num { get; set; }
			public string unit { get; set; }
			}
		}
	}
}
