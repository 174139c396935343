// The stand-in of the game's asset storage: the asset bundles made from the files under the asset root's Bundles folder, and their CRC table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace GameServer
{
	public partial class Server
	{
		// The bundles as served, by file name: Bundles/Category/Name is the bundle of key "Category/Name".
		public readonly Dictionary<string, byte[]> Bundles = new Dictionary<string, byte[]>();
		// "file name<TAB>crc" lines, made when the server starts.
		string mCRCTable = "";

		void MakeBundles()
		{
			string root = mAssetRoot == null ? null : Path.Combine(mAssetRoot, "Bundles");
			if (root == null || !Directory.Exists(root)) return;
			foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
			{
				Bundles[BundleFileName(Path.GetRelativePath(root, file).Replace('\\', '/'))] = Filter(File.ReadAllBytes(file));
			}
			mCRCTable = string.Concat(Bundles.Select(b => b.Key + "\t" + Crc(b.Value) + "\n"));
		}

		// /AssetBundle/{platform}/crc.txt and /AssetBundle/{platform}/AssetBundles/{file}, the same for every platform.
		bool SendStorage(HttpListenerResponse response, string path)
		{
			if (Regex.IsMatch(path, "^/AssetBundle/[^/]+/crc.txt$"))
			{
				Send(response, 200, "text/plain", Encoding.UTF8.GetBytes(mCRCTable));
				return true;
			}
			Match m = Regex.Match(path, "^/AssetBundle/[^/]+/AssetBundles/([^/]+)$");
			byte[] bundle;
			if (!m.Success || !Bundles.TryGetValue(m.Groups[1].Value, out bundle)) return false;
			Send(response, 200, "application/octet-stream", bundle);
			return true;
		}

		// The client's name of a bundle file: the Base64 MD5 of the salted bundle key, '/' as '-', no '='.
		static string BundleFileName(string key)
		{
			return Convert.ToBase64String(MD5.HashData(Encoding.UTF8.GetBytes("FILE_NAME_SALT" + key))).Replace('/', '-').Replace("=", "") + ".unity3d";
		}

		// The client's bundle filter: Rijndael with 256-bit blocks, CBC, PKCS7, keyed by the MD5 hex of AssetConf's key and IV.
		static byte[] Filter(byte[] data)
		{
			var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(256)), new Pkcs7Padding());
			cipher.Init(true, new ParametersWithIV(new KeyParameter(Md5Hex(AssetConf.BundleFilterKey)), Md5Hex(AssetConf.BundleFilterIV)));
			return cipher.DoFinal(data);
		}

		static byte[] Md5Hex(string s)
		{
			return Encoding.UTF8.GetBytes(Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s))));
		}

		static uint Crc(byte[] data)
		{
			var crc = new Ionic.Crc.CRC32();
			crc.SlurpBlock(data, 0, data.Length);
			return (uint)crc.Crc32Result;
		}
	}
}
