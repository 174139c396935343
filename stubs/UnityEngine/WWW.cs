// Stand-in for UnityEngine's WWW and WWWForm: real HTTP through HttpClient; answers come in between frames (engine stand-in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// WWW starts its request in the constructor, either on a pool task or from a cache file, and
	/// adds itself to sInFlight. WaitInFlight then completes each listed request, filling the
	/// answer that the getters read. A download that is checked by CRC and then cached ends in the
	/// cache, where LoadFromCacheOrDownload finds it next time. Unlike Unity, progress only jumps
	/// from 0 to 1, and texture ignores the downloaded bytes.
	/// </summary>
	public sealed class WWWForm
	{
		readonly StringBuilder mBody = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (mBody.Length > 0) mBody.Append('&');
			mBody.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? ""));
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public byte[] data { get { return Encoding.UTF8.GetBytes(mBody.ToString()); } }
	}

	// isDone turns true in Engine.Step, which waits (up to 10 s) for the requests in flight.
	public sealed class WWW : IDisposable
	{
		class Answer { public byte[] Bytes; public string Error; public Dictionary<string, string> Headers; }

		static readonly HttpClient sClient = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };
		internal static readonly List<WWW> sInFlight = new List<WWW>();
		const int WaitMilliseconds = 10000;

		readonly CancellationTokenSource mCancel = new CancellationTokenSource();
		readonly Task<Answer> mTask;
		readonly string mCachePath;
		readonly uint mCrc;
		Answer mAnswer;
		AssetBundle mBundle;

		// The host's table of the device's names: a url starting with a key goes to its value (the server stand-in) instead.
		public static readonly Dictionary<string, string> Hosts = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null, null, 0) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null, 0) { }

		WWW(string url, byte[] postData, Dictionary<string, string> headers, string cachePath, uint crc)
		{
			this.url = url;
			mCachePath = cachePath;
			mCrc = crc;
			var token = mCancel.Token;
			foreach (var host in Hosts)
				if (url.StartsWith(host.Key)) url = host.Value + url.Substring(host.Key.Length);
			if (cachePath != null && File.Exists(cachePath))
				mTask = Task.FromResult(new Answer { Bytes = File.ReadAllBytes(cachePath), Headers = new Dictionary<string, string>() });
			else
				mTask = Task.Run(() => Fetch(url, postData, headers, token));
			sInFlight.Add(this);
		}

		// A post is a form unless its headers name another Content-Type.
		static async Task<Answer> Fetch(string url, byte[] postData, Dictionary<string, string> headers, CancellationToken token)
		{
			var answer = new Answer { Bytes = new byte[0], Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) };
			try
			{
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				foreach (var h in headers ?? new Dictionary<string, string>())
				{
					if (request.Headers.TryAddWithoutValidation(h.Key, h.Value) || request.Content == null) continue;
					request.Content.Headers.Remove(h.Key);
					request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				using (var response = await sClient.SendAsync(request, token))
				{
					answer.Bytes = await response.Content.ReadAsByteArrayAsync(token);
					foreach (var h in response.Headers) answer.Headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (var h in response.Content.Headers) answer.Headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					if (!response.IsSuccessStatusCode) answer.Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				answer.Error = e.Message;
			}
			return answer;
		}

		internal static void WaitInFlight()
		{
			foreach (var w in sInFlight.ToArray()) w.Complete();
		}

		internal static void AbortAll()
		{
			foreach (var w in sInFlight.ToArray()) w.Dispose();
		}

		void Complete()
		{
			if (mAnswer != null) return;
			if (mTask.Wait(WaitMilliseconds)) mAnswer = mTask.Result;
			else
			{
				mCancel.Cancel();
				mAnswer = new Answer { Bytes = new byte[0], Error = "Request timeout", Headers = new Dictionary<string, string>() };
			}
			sInFlight.Remove(this);
			if (mCachePath != null && mAnswer.Error == null && !File.Exists(mCachePath)) Cache();
		}

		// A download is checked against the crc given (0: none), as Unity does, and then kept in the cache.
		void Cache()
		{
			var crc = new Ionic.Crc.CRC32();
			crc.SlurpBlock(mAnswer.Bytes, 0, mAnswer.Bytes.Length);
			if (mCrc != 0 && (uint)crc.Crc32Result != mCrc)
			{
				mAnswer.Error = string.Format("CRC Mismatch. Provided {0}, calculated {1} from data. Will not load AssetBundle", mCrc, (uint)crc.Crc32Result);
				return;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(mCachePath));
			File.WriteAllBytes(mCachePath, mAnswer.Bytes);
		}

		public string url { get; private set; }
		public bool isDone { get { return mAnswer != null; } }
		/// <summary>
		/// Only 0 or 1 here, where Unity reports partial progress while the download runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return mAnswer == null ? null : mAnswer.Error; } }
		public byte[] bytes { get { return mAnswer == null ? new byte[0] : mAnswer.Bytes; } }
		public Dictionary<string, string> responseHeaders { get { return mAnswer == null ? new Dictionary<string, string>() : mAnswer.Headers; } }

		public string text
		{
			get
			{
				var b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		/// <summary>
		/// This is always a new 2x2 texture, whatever was downloaded; Unity decodes the bytes as an
		/// image.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(2, 2); } }

		public AssetBundle assetBundle
		{
			get
			{
				if (!isDone || error != null) return null;
				if (mBundle == null) mBundle = new AssetBundle(bytes);
				return mBundle;
			}
		}

		public void Dispose()
		{
			if (mAnswer != null) return;
			mCancel.Cancel();
			sInFlight.Remove(this);
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

		public static WWW LoadFromCacheOrDownload(string url, int version) { return LoadFromCacheOrDownload(url, version, 0); }
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url, null, null, Caching.PathOf(url, version), crc); }
	}
}
