/*
 * Builds a session request with no form fields for the shop's stone list. Each display entry's
 * product id, price, amount, buyable flag and name is read into a HashResponse.
 */
namespace WebAPI.Gen
{
	public class GetChargesStoneList : GenAPI<GetChargesStoneList.GetChargesStoneListResponse>
	{
		public GetChargesStoneList(): base()
		{
			useSession = true;
        url = "/shop/get_charges_stone_list.php";
		}

        public class GetChargesStoneListResponse : SessionResponse
		{

			public class DispList
			{
			/// <summary>
			/// product_id is read as a string, unlike the int ids used elsewhere in these replies.
			/// </summary>
			public string product_id { get; set; }
			public int price { get; set; }
			public int num { get; set; }
			public int buyable_flag { get; set; }
			public string name { get; set; }
			}
			public HashResponse<DispList> disp_list { get; set; }
		}
	}
}
