// The stand-in of the game's API server: one form (or MessagePack) post, its fields, the user of its session, and the errors a handler answers with.
using System;
using System.Collections.Generic;
using System.Globalization;
using MessagePack;

namespace GameServer
{
	class Request
	{
		// key -> values in order; an array field key[]=v is kept under "key[]"
		readonly Dictionary<string, List<string>> mForm = new Dictionary<string, List<string>>();
		readonly Store mStore;

		// Set when the call used or started a session; its answer then carries session and a new token.
		public User SessionUser;

		public Request(Store store, string body)
		{
			mStore = store;
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = Decode(eq < 0 ? pair : pair.Substring(0, eq));
				Add(key, eq < 0 ? "" : Decode(pair.Substring(eq + 1)));
			}
		}

		// A MessagePack body: its map as the form's fields (an array as key[], a map as key[a]); nil is not sent.
		public Request(Store store, byte[] msgpack)
		{
			mStore = store;
			Add(null, MessagePackSerializer.Deserialize<object>(msgpack));
		}

		void Add(string key, object value)
		{
			if (value is IDictionary<object, object> map)
				foreach (var pair in map) Add(key == null ? pair.Key.ToString() : key + "[" + pair.Key + "]", pair.Value);
			else if (value is object[] array)
				foreach (var item in array) Add(key + "[]", item);
			else if (value != null)
			{
				List<string> values;
				if (!mForm.TryGetValue(key, out values)) mForm[key] = values = new List<string>();
				values.Add(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
		}

		static string Decode(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		// A field the call must carry; missing gives error BadRequest.
		public string Get(string key)
		{
			List<string> values;
			if (!mForm.TryGetValue(key, out values)) throw new ApiError(ErrorCodes.BadRequest, "missing field " + key);
			return values[0];
		}

		public int GetInt(string key)
		{
			int value;
			if (!int.TryParse(Get(key), out value)) throw new ApiError(ErrorCodes.BadRequest, "field " + key + " is not a number");
			return value;
		}

		// An array field (key[]=a&key[]=b); an empty array is not sent at all, so none gives an empty list.
		public List<string> GetList(string key)
		{
			List<string> values;
			return mForm.TryGetValue(key + "[]", out values) ? values : new List<string>();
		}

		// A map field (key[a]=1&key[b]=2) as a -> 1, b -> 2; none gives an empty map.
		public Dictionary<string, string> GetMap(string key)
		{
			var map = new Dictionary<string, string>();
			foreach (var pair in mForm)
			{
				if (pair.Key.StartsWith(key + "[") && pair.Key.EndsWith("]")) map[pair.Key.Substring(key.Length + 1, pair.Key.Length - key.Length - 2)] = pair.Value[0];
			}
			return map;
		}

		// The user of the posted session; an unknown or missing session gives error SessionTimeout.
		public User User
		{
			get
			{
				List<string> values;
				User user;
				if (!mForm.TryGetValue("session", out values) || !mStore.Sessions.TryGetValue(values[0], out user))
				{
					throw new ApiError(ErrorCodes.SessionTimeout, "session timeout");
				}
				SessionUser = user;
				return user;
			}
		}
	}

	// Answered as result_code 1 with this error_code and message.
	class ApiError : Exception
	{
		public readonly int Code;

		public ApiError(int code, string message) : base(message)
		{
			Code = code;
		}
	}

	static class ErrorCodes
	{
		public const int BadRequest = 90001;
		public const int SessionTimeout = 90004;	// the client's SceneManager shows its session-timeout title for this one
		public const int LoginFailed = 90101;
		public const int BadNonce = 90102;
		public const int BadTransferCode = 90103;
		public const int GoldShortage = 90302;
		public const int StoneShortage = 90303;		// the client's ShopMenuBase codes
		public const int ExpandLimit = 91004;
		public const int AlreadyFullAP = 91006;
		public const int FriendLimit = 91008;
		public const int UnknownProduct = 91704;	// the codes IAPManager.FixTransaction drops a receipt for
		public const int NoReceipt = 91705;
		public const int UsedReceipt = 91708;
		public const int ReceiptMismatch = 91709;
	}
}
