/*
 * Sends a request without a session to the nonce endpoint; the reply adds one string, nonce_data,
 * to CommonResponse.
 */
using UnityEngine;

namespace WebAPI.Gen
{
	public class GetNonce : GenAPI<GetNonce.GetNonceResponse>
	{
		public GetNonce(): base()
		{
			useSession = false;
        url = "/player/get_nonce.php";
		}

        public class GetNonceResponse : CommonResponse
		{
        public string nonce_data { get; set; }
		}
	}
}
