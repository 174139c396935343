/*
 * Builds a session request with no form fields for the card collection endpoint. The reply is read
 * into a HashResponse of entries, each holding a card id, an opened skill level and a new flag.
 */
namespace WebAPI.Gen
{
	public class GetCardCollectionList : GenAPI<GetCardCollectionList.GetCardCollectionListResponse>
	{
		public GetCardCollectionList(): base()
		{
			useSession = true;
        url = "/card/get_card_collection_list.php";
		}

        public class GetCardCollectionListResponse : SessionResponse
		{

			public class CollectionList
			{
			public int card_id { get; set; }
			public int opened_ss_level { get; set; }
			public int new_flag { get; set; }
			}
			public HashResponse<CollectionList> collection_list { get; set; }
		}
	}
}
