/*
 * Collects typed request parameters under string keys and renders them either as a Unity WWWForm
 * with bracketed field names or as a MessagePack map where bracketed keys become nested maps. The
 * Generate methods only read the collected data, so one instance can be rendered more than once.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;
using MsgPack;

namespace WebAPI
{
	public class RequestParam
	{
		private static readonly BoxingPacker mPacker = new BoxingPacker();
		public readonly Dictionary<string, string> Header = new Dictionary<string, string>();
		readonly Dictionary<string, object> mData = new Dictionary<string, object>();

		/// <summary>
		/// Each overload stores the value as given; Dictionary.Add throws if the same key is added
		/// twice.
		/// </summary>
		public void Add(string key, int value)
		{
			mData.Add(key, value);
		}

		public void Add(string key, int[] value)
		{
			mData.Add(key, value);
		}

		public void Add(string key, Dictionary<int, int> value)
		{
			mData.Add(key, value);
		}

		public void Add(string key, Dictionary<string, int> value)
		{
			mData.Add(key, value);
		}

		public void Add(string key, string value)
		{
			mData.Add(key, value);
		}

		public void Add(string key, string[] value)
		{
			mData.Add(key, value);
		}

		public void Add(string key, Dictionary<int, string> value)
		{
			mData.Add(key, value);
		}

		public void Add(string key, Dictionary<string, string> value)
		{
			mData.Add(key, value);
		}

		public WWWForm GenerateWWWForm()
		{
			var form = new WWWForm();
			// Scalars become one field, lists expand to repeated key[] fields and dictionaries to
			// key[subkey] fields, e.g. ids {3:10} gives ids[3]=10; values of any other element
			// type add no field.
			foreach (var key in mData.Keys)
			{
				var val = mData[key];
				if (val is int)
				{
					form.AddField(key, (int)val);
				}
				else
				if (val is string)
				{
					form.AddField(key, (string)val);
				}
				else
				if (val is System.Collections.IList)
				{//List,Array
					var list = (System.Collections.IList)val;
					//hashは文字列で持ってるはず
					if (list is ICollection<int>)
					{//List<int>,int[]
						foreach (int subval in list)
						{
							form.AddField(string.Format("{0}[]", key), subval);
						}
					}
					else
					if (list is ICollection<string>)
					{//List<string>,string[]
						foreach (string subval in list)
						{
							form.AddField(string.Format("{0}[]", key), subval);
						}
					}
				}
				else
				if (val is System.Collections.IDictionary)
				{//<key,val>
					var dic = (System.Collections.IDictionary)val;
					if (dic.Values is ICollection<int>)
					{//Dictionary<key,int>
						foreach (object subkey in dic.Keys)
						{
							form.AddField(string.Format("{0}[{1}]", key, subkey), (int)dic[subkey]);
						}
					}
					else
					if (dic.Values is ICollection<string>)
					{//Dictionary<key,string>
						foreach (object subkey in dic.Keys)
						{
							form.AddField(string.Format("{0}[{1}]", key, subkey), (string)dic[subkey]);
						}
					}
				}
			}
			return form;
		}

		public byte[] GeneratePostMsgpack()
		{
			Dictionary<string, object> post = new Dictionary<string, object>();
			//[]区切りをルート要素からHash化する
			foreach (string key in mData.Keys)
			{
				//keyをバラす
				int index = key.IndexOf("[");
				if (index < 0)
				{
					post[key] = mData[key];
				}
				else
				{
					// Splits e.g. party_info[leader_id] into party_info and leader_id; a missing ]
					// throws, and key[] yields an empty last segment.
					List<string> keys = new List<string>();
					keys.Add(key.Substring(0, index));

					while (index >= 0)
					{
						int eindex = key.IndexOf("]", index);
						if (eindex < 0)
						{
							throw new System.Exception("Invalid parameter " + key);
						}
						keys.Add(key.Substring(index + 1, eindex - (index + 1)));
						//次の[を探す
						index = key.IndexOf("[", index + 1);
					}

					//つなぐ
					string lastKey = keys.Last();
					keys.RemoveAt(keys.Count - 1);
					// Walks or creates one nested map per leading segment, so a root already
					// holding a plain value makes the cast throw.
					Dictionary<string, object> target = post;
					foreach (string k in keys)
					{
						if (!target.ContainsKey(k))
						{
							target[k] = new Dictionary<string, object>();
						}
						target = (Dictionary<string, object>)target[k];
					}
					target[lastKey] = mData[key];
				}
			}
			// List and dictionary values are packed as they are, not expanded like the form
			// fields.
			return mPacker.Pack(post);
		}

		/// <summary>
		/// Serializes the flat map, so bracketed keys stay unsplit.
		/// </summary>
		public string GenerateDumpString()
		{
			return MiniJSON.Json.Serialize(mData);
		}
	}
}
