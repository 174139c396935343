/*
 * Session request to /player/add_player_status_data.php that sends a type and a point value as
 * form fields.
 */
namespace WebAPI.Gen
{
    public class AddPlayerStatusData : GenAPI<AddPlayerStatusData.AddPlayerStatusDataResponse>
    {
        public AddPlayerStatusData(int type, int point)
        {
            useSession = true;
            url = "/player/add_player_status_data.php";
            AddFormField("type", type);
            AddFormField("point", point);
        }

        /// <summary>
        /// The response declares no fields beyond SessionResponse.
        /// </summary>
        public class AddPlayerStatusDataResponse : SessionResponse
        {
            public AddPlayerStatusDataResponse() {}
        }
    }
}
