/*
 * Request to /player/create_user.php sent without a session, with the platform id, platform type
 * and nonce data. Its response is still a SessionResponse, and it adds a player_id string.
 */
namespace WebAPI.Gen
{
    public class CreateUser : GenAPI<CreateUser.CreateUserResponse>
    {
        public CreateUser(string platform_id, int platform_type, string nonce_data)
        {
            useSession = false;
            url = "/player/create_user.php";
            AddFormField("platform_id", platform_id);
            AddFormField("platform_type", platform_type);
            AddFormField("nonce_data", nonce_data);
        }

        public class CreateUserResponse : SessionResponse
        {
            public CreateUserResponse() {}

            /// <summary>
            /// プレイヤーID[11桁数字]
            /// </summary>
            public string player_id { get; set;}
        }
    }
}
