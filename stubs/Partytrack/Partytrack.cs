// Stand-in for the Partytrack ad-tracking SDK: records the calls, sends nothing.
using System.Collections.Generic;

namespace Partytrack
{
	public class Partytrack
	{
		static readonly List<string> mCalls = new List<string>();

		public static IList<string> Calls { get { return mCalls; } }

		public static void start(int appId, string appKey)
		{
			mCalls.Add(string.Format("start({0})", appId));
		}

		public static void sendPayment(string itemName, int itemNum, string currency, int price)
		{
			mCalls.Add(string.Format("sendPayment({0}, {1}, {2}, {3})", itemName, itemNum, currency, price));
		}
	}
}
