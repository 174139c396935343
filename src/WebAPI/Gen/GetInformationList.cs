/*
 * Builds a session request with no form fields for the information list. The reply is a
 * HashResponse of notices, each with a category, a title, a DateTime date, a banner, a detail
 * link, a DateTime open and close window and an order value.
 */
using System;

namespace WebAPI.Gen
{
	public class GetInformationList : GenAPI<GetInformationList.GetInformationListResponse>
	{
		public GetInformationList(): base()
		{
			useSession = true;
        url = "/information/get_information_list.php";
		}

        public class GetInformationListResponse : SessionResponse
		{

			public class InformationList
			{
			public int category { get; set; }
			public string title { get; set; }
			public DateTime date { get; set; }
			public string banner_img { get; set; }
			public string detail_url { get; set; }
			public DateTime open_datetime { get; set; }
			public DateTime close_datetime { get; set; }
			public int order { get; set; }
			}
			public HashResponse<InformationList> information_list { get; set; }
		}
	}
}
