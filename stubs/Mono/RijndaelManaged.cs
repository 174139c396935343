// Stand-in for Mono's RijndaelManaged as Unity's runtime has it: Rijndael with 256-bit blocks, which .NET's lacks (BouncyCastle's engine, CBC, PKCS7).
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace System.Security.Cryptography
{
	internal sealed class RijndaelManaged
	{
		public PaddingMode Padding { get; set; }
		public CipherMode Mode { get; set; }
		public int KeySize { get; set; }
		public int BlockSize { get; set; }

		public ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) { return new Transform(true, BlockSize, key, iv); }
		public ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) { return new Transform(false, BlockSize, key, iv); }

		// Whole blocks go through TransformBlock (decryption keeps the last one back for the padding), the rest through TransformFinalBlock.
		sealed class Transform : ICryptoTransform
		{
			readonly BufferedBlockCipher mCipher;
			readonly int mBlockBytes;

			public Transform(bool encrypt, int blockSize, byte[] key, byte[] iv)
			{
				mBlockBytes = blockSize / 8;
				mCipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(blockSize)), new Pkcs7Padding());
				mCipher.Init(encrypt, new ParametersWithIV(new KeyParameter(key), iv));
			}

			public int InputBlockSize { get { return mBlockBytes; } }
			public int OutputBlockSize { get { return mBlockBytes; } }
			public bool CanTransformMultipleBlocks { get { return true; } }
			public bool CanReuseTransform { get { return false; } }

			public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
			{
				return mCipher.ProcessBytes(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}

			public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
			{
				return mCipher.DoFinal(inputBuffer, inputOffset, inputCount);
			}

			public void Dispose() { }
		}
	}
}
