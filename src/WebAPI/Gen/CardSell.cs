/*
 * Session request to /card/card_sell.php that sells the cards listed in an int[] at a given price;
 * the response lists the sold card ids and the gold total.
 */
using System.Collections.Generic;


namespace WebAPI.Gen
{
    public class CardSell : GenAPI<CardSell.CardSellResponse>
    {
        public CardSell(int[] sell_card_list, int sell_price)
        {
            useSession = true;
            url = "/card/card_sell.php";
            AddFormField("sell_card_list", sell_card_list);
            AddFormField("sell_price", sell_price);
        }

        public class CardSellResponse : SessionResponse
        {
            public CardSellResponse() {}
            public List<int> result_sell_card_list { get; set;}
            public int total_gold { get; set;}
        }
    }
}
