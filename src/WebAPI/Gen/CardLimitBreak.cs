/*
 * Session request to /card/card_limit_break.php that works on a target card using material cards
 * and gold. The materials go as an int[] field. The response returns the target card, the list of
 * materials, the gold total, and the increases in max level and special skill level.
 */
using System.Collections.Generic;


namespace WebAPI.Gen
{
    public class CardLimitBreak : GenAPI<CardLimitBreak.CardLimitBreakResponse>
    {
        public CardLimitBreak(int target_card_id, int[] material_card_list, int use_gold)
        {
            useSession = true;
            url = "/card/card_limit_break.php";
            AddFormField("target_card_id", target_card_id);
            // The whole array goes as one form field, and AddFormField decides how it is encoded.
            AddFormField("material_card_list", material_card_list);
            AddFormField("use_gold", use_gold);
        }

        public class CardLimitBreakResponse : SessionResponse
        {
            public CardLimitBreakResponse() {}
            public ResultCardData result_card_data { get; set;}
            public List<int> result_material_card_list { get; set;}
            public int total_gold { get; set;}

            /// <summary>
            /// 限界突破で増加した数値
            /// </summary>
            public int diff_max_level { get; set;}

            /// <summary>
            /// 特技強化で増加した数値
            /// </summary>
            public int diff_special_skill_level { get; set;}

            /// <summary>
            /// Unlike CardGrowth's ResultCardData, this one also carries card_id; the two nested
            /// classes share a name but are separate types.
            /// </summary>
            public class ResultCardData
            {
                public ResultCardData() {}
                public int card_id { get; set;}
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
