/*
 * Session request to /shop/buy_product.php that buys a product by its int id; the response reports
 * the gold and stones held, plus the items gained.
 */
namespace WebAPI.Gen
{
    public class BuyProduct : GenAPI<BuyProduct.BuyProductResponse>
    {
        public BuyProduct(int product_id)
        {
            useSession = true;
            url = "/shop/buy_product.php";
            AddFormField("product_id", product_id);
        }

        /// <summary>
        /// result_item_list is a HashResponse of plain ints, not of an item type.
        /// </summary>
        public class BuyProductResponse : SessionResponse
        {
            public BuyProductResponse() {}

            /// <summary>
            /// 所持ゲーム内通貨（ゴールド）
            /// </summary>
            public int total_gold { get; set;}

            /// <summary>
            /// 所持ストーン
            /// </summary>
            public int total_stone { get; set;}

            /// <summary>
            /// 獲得アイテム情報
            /// </summary>
            public HashResponse<int> result_item_list { get; set;}
        }
    }
}
