/*
 * Session request to /shop/buy_charges_stone.php that passes a store purchase's product id,
 * receipt, signature and transaction id, all as strings.
 */
namespace WebAPI.Gen
{
    public class BuyChargesStone : GenAPI<BuyChargesStone.BuyChargesStoneResponse>
    {
        public BuyChargesStone(string product_id, string receipt, string signature, string transaction_id)
        {
            useSession = true;
            url = "/shop/buy_charges_stone.php";
            AddFormField("product_id", product_id);
            AddFormField("receipt", receipt);
            AddFormField("signature", signature);
            AddFormField("transaction_id", transaction_id);
        }

        public class BuyChargesStoneResponse : SessionResponse
        {
            public BuyChargesStoneResponse() {}
            /// <summary>
            /// Named stones here, while BuyProduct uses total_stone and ExchangeStone uses
            /// total_stones.
            /// </summary>
            public int stones { get; set;}
        }
    }
}
