/*
 * Request to /game/check_game_version.php made without a session, sending the client version
 * string and the platform type.
 */
namespace WebAPI.Gen
{
    public class CheckGameVersion : GenAPI<CheckGameVersion.CheckGameVersionResponse>
    {
        public CheckGameVersion(string client_app_version, int platform_type)
        {
            useSession = false;
            url = "/game/check_game_version.php";
            AddFormField("client_app_version", client_app_version);
            AddFormField("platform_type", platform_type);
        }

        public class CheckGameVersionResponse : CommonResponse
        {
            public CheckGameVersionResponse() {}
            /// <summary>
            /// A response property, separate from the url field the constructor sets.
            /// </summary>
            public string url { get; set;}
            public string path { get; set;}

        }
    }
}
