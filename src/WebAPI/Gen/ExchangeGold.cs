/*
 * Session request to /exchange/exchange_gold.php that sends do_type, payment and defense_area_id
 * as ints; the response returns the gold held as total_gold.
 */
namespace WebAPI.Gen
{
    public class ExchangeGold : GenAPI<ExchangeGold.ExchangeGoldResponse>
    {
        public ExchangeGold(int do_type, int payment, int defense_area_id)
        {
            useSession = true;
            url = "/exchange/exchange_gold.php";
            AddFormField("do_type", do_type);
            AddFormField("payment", payment);
            AddFormField("defense_area_id", defense_area_id);
        }

        public class ExchangeGoldResponse : SessionResponse
        {
            public ExchangeGoldResponse() {}

            /// <summary>
            /// 現在のゲーム内通貨（ゴールド）
            /// </summary>
            public int total_gold { get; set;}
        }
    }
}
