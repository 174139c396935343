/*
 * Session request to /exchange/exchange_stone.php that sends an action_type and a use_count; the
 * stone total comes back as total_stones.
 */
namespace WebAPI.Gen
{
    public class ExchangeStone : GenAPI<ExchangeStone.ExchangeStoneResponse>
    {
        public ExchangeStone(int action_type, int use_count)
        {
            useSession = true;
            url = "/exchange/exchange_stone.php";
            AddFormField("action_type", action_type);
            AddFormField("use_count", use_count);
        }

        /// <summary>
        /// Note the plural total_stones, unlike BuyProduct's total_stone.
        /// </summary>
        public class ExchangeStoneResponse : SessionResponse
        {
            public ExchangeStoneResponse() {}

            /// <summary>
            /// 現在のゲーム内通貨（ストーン）
            /// </summary>
            public int total_stones { get; set;}
        }
    }
}
