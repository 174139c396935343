// Stand-in for msgpack-unity's ObjectPacker: hands on to the MessagePack package, objects as maps keyed by member name.
using MessagePack;
using MessagePack.Resolvers;

namespace MsgPack
{
	public class ObjectPacker
	{
		// Contractless: plain classes round-trip by their public fields and properties; unknown keys are skipped.
		static readonly MessagePackSerializerOptions mOptions = ContractlessStandardResolver.Options;

		public byte[] Pack(object o)
		{
			return MessagePackSerializer.Serialize(o == null ? typeof(object) : o.GetType(), o, mOptions);
		}

		public T Unpack<T>(byte[] buf)
		{
			return MessagePackSerializer.Deserialize<T>(buf, mOptions);
		}
	}
}
