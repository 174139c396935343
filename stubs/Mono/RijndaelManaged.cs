// Stand-in for Mono's RijndaelManaged, which Unity's runtime has with 256-bit blocks and .NET has not (hands on to BouncyCastle's Rijndael).
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

/// <summary>
/// Padding, Mode and KeySize are stored but never read by the transforms, unlike Mono's
/// RijndaelManaged, which applies them; the key size follows the key array.
/// </summary>
public class RijndaelManaged
{
	public PaddingMode Padding { get; set; }
	public CipherMode Mode { get; set; }
	public int KeySize { get; set; }
	public int BlockSize { get; set; }

	public ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
	{
		return new Transform(true, BlockSize, key, iv);
	}

	public ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
	{
		return new Transform(false, BlockSize, key, iv);
	}

	// CBC with PKCS7, the form BinUtil sets.
	class Transform : ICryptoTransform
	{
		readonly PaddedBufferedBlockCipher mCipher;

		public Transform(bool encrypt, int blockSize, byte[] key, byte[] iv)
		{
			mCipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(blockSize)), new Pkcs7Padding());
			mCipher.Init(encrypt, new ParametersWithIV(new KeyParameter(key), iv));
		}

		public int InputBlockSize { get { return mCipher.GetBlockSize(); } }
		public int OutputBlockSize { get { return mCipher.GetBlockSize(); } }
		public bool CanTransformMultipleBlocks { get { return true; } }
		public bool CanReuseTransform { get { return false; } }

		public int TransformBlock(byte[] input, int offset, int count, byte[] output, int outputOffset)
		{
			return mCipher.ProcessBytes(input, offset, count, output, outputOffset);
		}

		public byte[] TransformFinalBlock(byte[] input, int offset, int count)
		{
			return mCipher.DoFinal(input, offset, count);
		}

		public void Dispose()
		{
		}
	}
}
