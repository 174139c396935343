/*
 * Builds a session request with no form fields for the banner list endpoint. Its reply is a
 * HashResponse of banners, each with an image, a DateTime open and close window, link data and an
 * order value.
 */
using System;

namespace WebAPI.Gen
{
	public class GetBannerList : GenAPI<GetBannerList.GetBannerListResponse>
	{
		public GetBannerList(): base()
		{
			useSession = true;
        url = "/banner/get_banner_list.php";
		}

        public class GetBannerListResponse : SessionResponse
		{

			public class BannerList
			{
			public int category { get; set; }
			public string banner_img { get; set; }
			public DateTime open_datetime { get; set; }
			public DateTime close_datetime { get; set; }
			public string link_id { get; set; }
			public int link_param { get; set; }
			public int order { get; set; }
			}
			public HashResponse<BannerList> banner_list { get; set; }
		}
	}
}
