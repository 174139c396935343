/*
 * Builds a session request with no form fields for the card list endpoint. The reply is a
 * HashResponse of owned cards, each giving a master card id, experience, level and level cap,
 * skill level, and protect and new flags as ints.
 */
namespace WebAPI.Gen
{
	public class GetCardList : GenAPI<GetCardList.GetCardListResponse>
	{
		public GetCardList(): base()
		{
			useSession = true;
        url = "/card/get_card_list.php";
		}

        public class GetCardListResponse : SessionResponse
		{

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
			public HashResponse<CardList> card_list { get; set; }
		}
	}
}
