/*
 * Builds a session request to the invite status endpoint. The reply carries the invited count and
 * the player's auth code as a string.
 */
namespace WebAPI.Gen
{
	public class GetInviteStatus : GenAPI<GetInviteStatus.GetInviteStatusResponse>
	{
		public GetInviteStatus(): base()
		{
			useSession = true;
        url = "/invite/get_invite_status.php";
		}

        public class GetInviteStatusResponse : SessionResponse
		{
        public int invited_count { get; set; }
        public string player_auth_code { get; set; }
		}
	}
}
