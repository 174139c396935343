/*
 * Session-bound request that clears a card's NEW mark, posting the card ID under the short field
 * name cid.
 */
namespace WebAPI.Gen
{
	/// <summary>
	/// NEWマーク解除
	/// </summary>
	public class UpdateCardNew : GenAPI<UpdateCardNew.UpdateCardNewResponse>
	{
		public class UpdateCardNewResponse : SessionResponse
		{
		}


		/// <summary>
		/// cid	カードID
		/// </summary>
		public UpdateCardNew(int cid)
		{
			useSession = true;
			url = "/card/update_card_new.php";
			AddFormField("cid", cid);
		}
	}
}
