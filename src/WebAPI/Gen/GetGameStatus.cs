/*
 * Sends a request without a session to the game status endpoint; the reply type adds no fields to
 * CommonResponse.
 */
namespace WebAPI.Gen
{
	public class GetGameStatus : GenAPI<GetGameStatus.GetGameStatusResponse>
	{
		public GetGameStatus(): base()
		{
			useSession = false;
        url = "/game/get_game_status.php";
		}

        public class GetGameStatusResponse : CommonResponse
		{
		}
	}
}
