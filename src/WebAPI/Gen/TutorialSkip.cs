/*
 * Tutorial skip request sent with useSession off, naming the player only by the player_id field;
 * its reply derives from CommonResponse, not SessionResponse.
 */
namespace WebAPI.Gen
{
	/// <summary>
	/// チュートリアルスキップ
	/// </summary>
	public class TutorialSkip : GenAPI<TutorialSkip.TutorialSkipResponse>
	{
		public class TutorialSkipResponse : CommonResponse
		{
		}


		/// <summary>
		/// player_id
		/// プレイヤーID
		/// </summary>
		public TutorialSkip(int player_id)
		{
			useSession = false;
			url = "/tutorial/tutorial_skip.php";
			AddFormField("player_id", player_id);
		}
	}
}
