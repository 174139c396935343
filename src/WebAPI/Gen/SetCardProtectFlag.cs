namespace WebAPI.Gen
{
	/// <summary>
	/// カード保護フラグ変更
	/// </summary>
	public class SetCardProtectFlag : GenAPI<SetCardProtectFlag.SetCardProtectFlagResponse>
	{
		public class SetCardProtectFlagResponse : SessionResponse
		{
			/// <summary>
			/// 更新したカードID
			/// </summary>
			public int result_card_id { get; set; }
			/// <summary>
			/// カード保護フラグ(0:保護しない 1:保護する)
			/// </summary>
			public int protect_flag { get; set; }
		}


		/// <summary>
		/// card_id    : 変更するカードのID(card_id)
		/// protect_flag   : 変更後のカード保護フラグ(0:保護しない 1:保護する)
		/// </summary>
		public SetCardProtectFlag(int card_id, int protect_flag)
		{
			useSession = true;
			url = "/card/set_card_protect_flag.php";
			AddFormField("card_id", card_id);
			// Only 0 and 1 have a meaning. Other values are posted unchecked, and the response
			// echoes the card id and flag after the update.
			AddFormField("protect_flag", protect_flag);
		}
	}
}
