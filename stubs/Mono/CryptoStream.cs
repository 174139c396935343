// Stand-in for Mono's CryptoStream, whose Read fills the buffer up to the end of the data, as BinUtil.Filter expects (.NET's may stop a block short).
using System.IO;
using System.Security.Cryptography;

public class CryptoStream : System.Security.Cryptography.CryptoStream
{
	public CryptoStream(Stream stream, ICryptoTransform transform, CryptoStreamMode mode) : base(stream, transform, mode)
	{
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		int total = 0;
		int read;
		while (total < count && (read = base.Read(buffer, offset + total, count - total)) > 0)
		{
			total += read;
		}
		return total;
	}
}
