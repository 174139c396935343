/*
 * Computes MD5 digests of strings (as UTF-8) or byte arrays, as raw bytes or lowercase hex, and
 * wraps a Rijndael cipher in CBC mode with PKCS7 padding and 256-bit key and block. The string
 * overloads encode to UTF-8 and call the byte overloads, and the hex form calls the raw form.
 * Filter derives its key and IV from the hex MD5 of two strings, so data from Enter can only be
 * read back by Return with the same pair.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;
using System.IO;

public static class BinUtil
{
	/// <summary>
	/// Created on the first hash and then shared by every later call.
	/// </summary>
	static MD5CryptoServiceProvider MD5Provider;

	public static string GetMD5Hash(string source)
	{
		return GetMD5Hash(Encoding.UTF8.GetBytes(source));
	}

	public static string GetMD5Hash(byte[] source)
	{
		byte[] hashBytes = GetMD5HashBytes(source);
	
		StringBuilder result = new StringBuilder();
		foreach (byte b in hashBytes){
			// Each byte becomes two lowercase hex digits, so the 16-byte digest gives a
			// 32-character string.
			result.Append(string.Format("{0:x2}", b));
		}
		return result.ToString();
	}

	public static byte[] GetMD5HashBytes(string source)
	{
		return GetMD5HashBytes(Encoding.UTF8.GetBytes(source));
	}

	public static byte[] GetMD5HashBytes(byte[] source)
	{
		if( MD5Provider == null ){
			MD5Provider = new MD5CryptoServiceProvider();
		}
		var hashBytes = MD5Provider.ComputeHash(source);
		return hashBytes;
	}

	public class Filter
	{
		byte[] key;
		byte[] iv;
		RijndaelManaged filter;
		public Filter(string key, string iv ){
			// The hex digest is 32 ASCII characters, so key and iv are each 32 bytes, which fits
			// the 256-bit key and block sizes set in GetFilter.
			this.key = Encoding.UTF8.GetBytes(BinUtil.GetMD5Hash(key));
			this.iv = Encoding.UTF8.GetBytes(BinUtil.GetMD5Hash(iv));
		}

		RijndaelManaged GetFilter(){
			if( filter == null ){
				filter = new RijndaelManaged();
				filter.Padding = PaddingMode.PKCS7;
				filter.Mode = CipherMode.CBC;
				filter.KeySize = 256;
				filter.BlockSize = 256;
			}

			return filter;
		}

		public byte[] Enter( byte[] data ){
			var encryptor = GetFilter().CreateEncryptor(key, iv);
			using( var mem = new MemoryStream() ){
				using( var stream = new CryptoStream( mem, encryptor, CryptoStreamMode.Write ) ){
					stream.Write(data,0, data.Length);
					// Writes the padded final block into mem before it is read; without it the
					// last block would be missing from the output.
					stream.FlushFinalBlock();
					var enryptData = mem.ToArray();
					return enryptData;
				}
			}
		}

		public byte[] Return( byte[] data ){
			var decryptor = GetFilter().CreateDecryptor(key, iv);
			using( var mem = new MemoryStream(data) ){
				using( var stream = new CryptoStream( mem, decryptor, CryptoStreamMode.Read ) ){
					// Readは一度に全部を返すとは限らない
					var decrypt = new MemoryStream();
					stream.CopyTo(decrypt);
					return decrypt.ToArray();
				}
			}
		}
	}
}
