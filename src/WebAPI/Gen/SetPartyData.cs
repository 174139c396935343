namespace WebAPI.Gen
{
	/// <summary>
	/// パーティー編成情報を変更
	/// </summary>
	public class SetPartyData : GenAPI<SetPartyData.SetPartyDataResponse>
	{
		public class SetPartyDataResponse : SessionResponse
		{
			/// <summary>
			/// Slot order is fixed: leader first, then member_id1 to member_id4 as slots 2 to 5.
			/// </summary>
			public class ResultPartyInfo
			{
				/// <summary>
				/// リーダーのユニットid
				/// </summary>
				public int leader_id { get; set; }
				/// <summary>
				/// 2番目に配置するユニットid
				/// </summary>
				public int member_id1 { get; set; }
				/// <summary>
				/// 3番目に配置するユニットid
				/// </summary>
				public int member_id2 { get; set; }
				/// <summary>
				/// 4番目に配置するユニットid
				/// </summary>
				public int member_id3 { get; set; }
				/// <summary>
				/// 5番目に配置するユニットid
				/// </summary>
				public int member_id4 { get; set; }
			}

			/// <summary>
			/// 更新されたパーティーID
			/// </summary>
			public int result_party_id { get; set; }
			/// <summary>
			/// 更新したパーティーの更新後のパーティー編成情報
			/// </summary>
			public ResultPartyInfo result_party_info { get; set; }
		}


		/// <summary>
		/// party_id    : パーティーID
		/// leader_id   : リーダーのユニットid
		/// member_id1　: 2番目に配置するユニットid
		/// member_id2　: 3番目に配置するユニットid
		/// member_id3　: 4番目に配置するユニットid
		/// member_id4　: 5番目に配置するユニットid
		/// </summary>
		public SetPartyData(int party_id, int leader_id, int member_id1, int member_id2, int member_id3, int member_id4)
		{
			useSession = true;
			url = "/card/set_party_data.php";
			AddFormField("party_id", party_id);
			// The bracketed keys group the five ids under party_info. In a form they arrive as
			// flat keys that PHP reads as one array. RequestParam.GeneratePostMsgpack nests such
			// keys into a party_info map, for example party_info[leader_id] becomes
			// post["party_info"]["leader_id"].
			AddFormField("party_info[leader_id]", leader_id);
			AddFormField("party_info[member_id1]", member_id1);
			AddFormField("party_info[member_id2]", member_id2);
			AddFormField("party_info[member_id3]", member_id3);
			AddFormField("party_info[member_id4]", member_id4);
		}
	}
}
