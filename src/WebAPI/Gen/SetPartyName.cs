namespace WebAPI.Gen
{
	/// <summary>
	/// パーティー名変更
	/// </summary>
	public class SetPartyName : GenAPI<SetPartyName.SetPartyNameResponse>
	{
		public class SetPartyNameResponse : SessionResponse
		{
			/// <summary>
			/// 更新したパーティーのID
			/// </summary>
			public int result_party_id { get; set; }
			/// <summary>
			/// 更新したパーティー名 
			/// </summary>
			public string result_party_name { get; set; }
		}


		/// <summary>
		/// party_id    : 変更を行うパーティーID
		/// party_name  : 変更後のパーティー名
		/// </summary>
		public SetPartyName(int party_id, string party_name)
		{
			useSession = true;
			url = "/card/set_party_name.php";
			AddFormField("party_id", party_id);
			// No length or content check happens here. result_party_name reports the name after
			// the update.
			AddFormField("party_name", party_name);
		}
	}
}
