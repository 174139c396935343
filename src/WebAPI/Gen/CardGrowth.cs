/*
 * Session request to /card/card_growth.php that spends card exp on one card. It sends the card id,
 * its level and the exp to use, and it reads back ResultCardData entries and total_card_exp.
 */
namespace WebAPI.Gen
{
    public class CardGrowth : GenAPI<CardGrowth.CardGrowthResponse>
    {
        public CardGrowth(int card_id, int card_level, int use_card_exp)
        {
            useSession = true;
            url = "/card/card_growth.php";
            AddFormField("card_id", card_id);
            AddFormField("card_level", card_level);
            AddFormField("use_card_exp", use_card_exp);
        }

        public class CardGrowthResponse : SessionResponse
        {
            public CardGrowthResponse() {}
            /// <summary>
            /// Card results come in a HashResponse even though one card is sent, unlike
            /// CardLimitBreak, whose result_card_data is a single object.
            /// </summary>
            public HashResponse<ResultCardData> result_card_data { get; set;}
            public int total_card_exp { get; set;}

            public class ResultCardData
            {
                public ResultCardData() {}
                public int mt_card_id { get; set;}
                public int exp { get; set;}
                public int level { get; set;}
                public int max_level { get; set;}
                public int special_skill_level { get; set;}

                /// <summary>
                /// お気に入り登録フラグ
                /// </summary>
                public int protect_flag { get; set;}
            }
        }
    }
}
