namespace WebAPI.Gen
{
	/// <summary>
	/// 現在選択中のパーティー変更
	/// </summary>
	public class SelectParty : GenAPI<SelectParty.SelectPartyResponse>
	{
		public class SelectPartyResponse : SessionResponse
		{
			/// <summary>
			/// 更新したパーティーID 
			/// </summary>
			public int select_party_id { get; set; }
		}


		/// <summary>
		/// party_id パーティID(1-5)
		/// </summary>
		public SelectParty(int party_id)
		{
			useSession = true;
			url = "/card/select_party.php";
			// Per the summary, party_id must be within 1-5. No range check happens here.
			AddFormField("party_id", party_id);
		}
	}
}
