/*
 * Builds a session request to the item list endpoint. The reply is a HashResponse whose entries
 * hold only an item count.
 */
namespace WebAPI.Gen
{
	public class GetItemList : GenAPI<GetItemList.GetItemListResponse>
	{
		public GetItemList(): base()
		{
			useSession = true;
        url = "/item/get_item_list.php";
		}

        public class GetItemListResponse : SessionResponse
		{

			public class ItemList
			{
			public int item_count { get; set; }
			}
			public HashResponse<ItemList> item_list { get; set; }
		}
	}
}
