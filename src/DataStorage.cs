/*
 * Two file-backed byte stores, one under Unity's persistent data path and one under its temporary
 * cache path. Each key is turned into a hex MD5 file name. When both key and iv strings are given,
 * Write encrypts through BinUtil.Filter and Load decrypts, so a file must be read by the same
 * accessor that wrote it.
 */
using UnityEngine;
using System.IO;

public static class DataStorage
{
	public static DataAccessor Prefs = new DataAccessor(Application.persistentDataPath,"PREFS_KEY_PLACEHOLDER","PREFS_IV_PLACEHOLDER");
	public static DataAccessor Temp = new DataAccessor(Application.temporaryCachePath,"TEMP_KEY_PLACEHOLDER","TEMP_IV_PLACEHOLDER");
	
	//データ入出力用クラス
	public class DataAccessor
	{
		//ファイルの書き込み先のパス(ファイルを取り出す最上位のパス)
		string basePath;

		BinUtil.Filter filter = null;

		/**
		 * 入出力パスを指定してクラスを作成
		 * @param	basePath 入出力先のパス
		 */
		public DataAccessor( string basePath, string key = null , string iv = null ){
			this.basePath = basePath;
			// With either string null or empty, no filter is made and bytes are written and read
			// as they are.
			if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(iv))
			{
				filter = new BinUtil.Filter(key, iv);
			}
		}

		/**
		 * 保存されているファイルを削除する
		 */
		public void Clear() {
            // Lists only files directly under basePath; subfolders and their files are left in
            // place.
            string[] files = Directory.GetFiles(basePath);
            foreach (string filename in files)
            {
                File.Delete (filename);
            }
		}

		/**
		 * 指定したキーのデータを読み込み
		 */
		public byte[] Load(string key)
		{
			var path = GetPath(key);
			if (!File.Exists(path))
			{
				// A key never written, or already deleted, gives null instead of an exception.
				return null;
			}

			var result = File.ReadAllBytes(path);
			if (filter != null)
			{
				result = filter.Return(result);
			}
			return result;
		}

		/**
		 * 指定したキーのデータを書き込み
		 */
		public void Write(string key, byte[] value)
		{
			var path = GetPath(key);
			if (filter != null)
			{
				value = filter.Enter(value);
			}
			File.WriteAllBytes( path, value );
		}

		/**
		 * 指定したキーのデータを削除
		 */
		public void Delete(string key)
		{
			var path = GetPath(key);
			File.Delete(path);
		}

		string GetPath(string key)
		{
			// The same key always maps to the same 32-character hex file name under basePath.
			return Path.Combine(basePath, BinUtil.GetMD5Hash(key));
		}
	}
}
