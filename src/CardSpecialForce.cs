/*
 * Fetches the special force entries for cards from the web API and keeps them in one static list,
 * which Get filters by card ID. Init returns a deferred observable: the request is built and
 * called only on subscription, the response's card_list becomes entries, and the subscriber
 * receives Unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using WebAPI.Gen;

public class CardSpecialForce
{
	public class CardSpecialForceData
	{
		public string cardID;

		public int itemID;

		public int forceType;

		public int forceParam;

		public DateTime startDate;

		public DateTime endDate;
	}

	/// <summary>
	/// Null until an Init subscription gets a response; each response replaces the whole list.
	/// </summary>
	private static List<CardSpecialForceData> mDataList;

	public static UniRx.IObservable<global::UniRx.Unit> Init()
	{
		return Observable.Select(Observable.Do(Observable.Defer(() =>
		{
			GetSpecialCardList request = new GetSpecialCardList();
			request.Call();
			return request.ToObservable();
		}), delegate(GetSpecialCardList.GetSpecialCardListResponse result)
		{
			mDataList = Enumerable.ToList<CardSpecialForceData>(Enumerable.Select<KeyValuePair<string, GetSpecialCardList.GetSpecialCardListResponse.CardList>, CardSpecialForceData>(result.card_list, delegate(KeyValuePair<string, GetSpecialCardList.GetSpecialCardListResponse.CardList> x)
			{
				CardSpecialForceData cardSpecialForceData = new CardSpecialForceData();
				// The numeric card ID is stored as text so it compares directly with the string
				// passed to Get.
				cardSpecialForceData.cardID = x.Value.mt_card_id.ToString();
				cardSpecialForceData.itemID = x.Value.item_id;
				cardSpecialForceData.forceType = x.Value.force_type;
				cardSpecialForceData.forceParam = x.Value.force_param;
				cardSpecialForceData.startDate = x.Value.startdate;
				cardSpecialForceData.endDate = x.Value.enddate;
				return cardSpecialForceData;
			}));
		}), (GetSpecialCardList.GetSpecialCardListResponse _) => global::UniRx.Unit.Default);
	}

	public static IEnumerable<CardSpecialForceData> Get(string cardID)
	{
		// Run Init first, because Where throws on a null list; a card with no entries yields an
		// empty sequence.
		return Enumerable.Where<CardSpecialForceData>(mDataList, (CardSpecialForceData x) => x.cardID == cardID);
	}
}
