/*
 * Session-bound request that posts a tutorial ID to update the player's tutorial progress; the
 * reply returns the resulting status as a string, not a number.
 */
namespace WebAPI.Gen
{
	/// <summary>
	/// チュートリアルステータス更新
	/// </summary>
	public class UpdateTutorialStatus : GenAPI<UpdateTutorialStatus.UpdateTutorialStatusResponse>
	{
		public class UpdateTutorialStatusResponse : SessionResponse
		{
			/// <summary>
			/// チュートリアルステータス
			/// </summary>
			public string tutorial_status { get; set; }
		}


		/// <summary>
		/// tutorial_id チュートリアルID
		/// </summary>
		public UpdateTutorialStatus(int tutorial_id)
		{
			useSession = true;
			url = "/tutorial/update_tutorial_status.php";
			AddFormField("tutorial_id", tutorial_id);
		}
	}
}
