/*
 * Builds a session request with no form fields for the party list. The reply is a HashResponse of
 * parties, each with a name, an int select flag, a leader id and four member ids.
 */
namespace WebAPI.Gen
{
	public class GetPartyList : GenAPI<GetPartyList.GetPartyListResponse>
	{
		public GetPartyList(): base()
		{
			useSession = true;
        url = "/card/get_party_list.php";
		}

        public class GetPartyListResponse : SessionResponse
		{

			public class PartyInfo
			{
			public string party_name { get; set; }
			public int select_flag { get; set; }
			public int leader_id { get; set; }
			public int member_id1 { get; set; }
			public int member_id2 { get; set; }
			public int member_id3 { get; set; }
			public int member_id4 { get; set; }
			}
			public HashResponse<PartyInfo> party_info { get; set; }
		}
	}
}
