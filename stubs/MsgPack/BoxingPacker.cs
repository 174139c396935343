// Stand-in for msgpack-unity's BoxingPacker: hands on to the MessagePack package, unpacking into boxed values.
using System;
using System.Collections.Generic;
using MessagePack;
using MessagePack.Resolvers;

namespace MsgPack
{
	public class BoxingPacker
	{
		static readonly MessagePackSerializerOptions mOptions = ContractlessStandardResolver.Options;

		public byte[] Pack(object o)
		{
			return MessagePackSerializer.Serialize<object>(o, mOptions);
		}

		// Maps come back as Dictionary<object, object>, arrays as object[], integers as int (long when too big).
		public object Unpack(byte[] buf)
		{
			return Box(MessagePackSerializer.Deserialize<object>(buf, mOptions));
		}

		static object Box(object v)
		{
			switch (v)
			{
			case byte or sbyte or short or ushort or int:
				return Convert.ToInt32(v);
			case uint or long:
				long l = Convert.ToInt64(v);
				return (l >= int.MinValue && l <= int.MaxValue) ? (object)(int)l : l;
			case object[] array:
				for (int i = 0; i < array.Length; i++) array[i] = Box(array[i]);
				return array;
			case IDictionary<object, object> map:
				var boxed = new Dictionary<object, object>();
				foreach (var kv in map) boxed[Box(kv.Key)] = Box(kv.Value);
				return boxed;
			}
			return v;
		}
	}
}
