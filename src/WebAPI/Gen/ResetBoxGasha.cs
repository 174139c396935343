namespace WebAPI.Gen
{
	/// <summary>
	/// BOXガチャラインナップの排出ユニット情報の状態リセット
	/// </summary>
	public class ResetBoxGasha : GenAPI<ResetBoxGasha.ResetBoxGashaResponse>
	{
		public class ResetBoxGashaResponse : SessionResponse
		{
			/// <summary>
			/// 更新後の残りBOX数
			/// </summary>
			public int box_rest_count { get; set; }
		}


		/// <summary>
		/// gasha_id
		/// リセットする排出ユニット情報のガチャID(id)
		/// </summary>
		public ResetBoxGasha(int gasha_id)
		{
			// Session call. It resets the lineup state of the one gasha_id sent, and
			// box_rest_count reports the boxes left afterwards.
			useSession = true;
			url = "/gasha/reset_box_gasha.php";
			AddFormField("gasha_id", gasha_id);
		}
	}
}
