/*
 * Session request to /game/create_transfer_code.php with no form fields, returning a transfer code
 * and its time limit.
 */
namespace WebAPI.Gen
{
    public class CreateTransferCode : GenAPI<CreateTransferCode.CreateTransferCodeResponse>
    {
        public CreateTransferCode()
        {
            useSession = true;
            url = "/game/create_transfer_code.php";
        }

        /// <summary>
        /// Both values are strings; time_limit is not parsed to a DateTime, unlike cur_time in
        /// CommonResponse.
        /// </summary>
        public class CreateTransferCodeResponse : SessionResponse
        {
            public CreateTransferCodeResponse() {}

            /// <summary>
            /// 引き継ぎコード[11桁数字]
            /// </summary>
            public string transfer_code { get; set;}

            /// <summary>
            /// 引き継ぎコード利用可能時間[YYYYmmddHHiiss]
            /// </summary>
            public string time_limit { get; set;}
        }
    }
}
