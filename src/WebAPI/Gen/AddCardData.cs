/*
 * Session request to /card/add_card_data.php that sends card_id, level and special_level as form
 * fields.
 */
namespace WebAPI.Gen
{
    public class AddCardData : GenAPI<AddCardData.AddCardDataResponse>
    {
        public AddCardData(int card_id, int level, int special_level)
        {
            useSession = true;
            url = "/card/add_card_data.php";
            AddFormField("card_id", card_id);
            AddFormField("level", level);
            AddFormField("special_level", special_level);
        }

        /// <summary>
        /// Its response adds no fields to CommonResponse.
        /// </summary>
        public class AddCardDataResponse : CommonResponse
        {
            public AddCardDataResponse() {}
        }
    }
}
