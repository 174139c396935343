// Stand-in for the SmartBeat crash-report SDK's static binding: keeps what it is given in memory, reports nothing.
using System.Collections.Generic;

namespace SmartBeat
{
	public static class SmartBeat
	{
		static readonly Dictionary<string, string> mExtraData = new Dictionary<string, string>();

		public static string UserId { get; private set; }
		public static IDictionary<string, string> ExtraData { get { return mExtraData; } }

		public static void init(string appKey, bool enabled)
		{
		}

		public static void enableLog()
		{
		}

		public static void enableLogRedirect(string tag)
		{
		}

		public static void onPause(bool pause)
		{
		}

		public static void addExtraData(string key, string value)
		{
			mExtraData[key] = value;
		}

		public static void setUserId(string userId)
		{
			UserId = userId;
		}
	}
}
