// The stand-in of the game's API server: an HttpListener on 127.0.0.1 that answers the client's form or MessagePack posts with JSON or MessagePack (compressed when asked) and serves asset files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using Ionic.Zlib;
using MessagePack;

namespace GameServer
{
	public partial class Server : IDisposable
	{
		// The form of every date in an answer (cur_time, last_modified, recovery_time ...).
		public const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
		const string Version = "1.0.0";
		const string MsgpackType = "application/x-msgpack";

		static readonly JsonSerializerOptions mJsonOptions = new JsonSerializerOptions
		{
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			Converters = { new TimeConverter() },
		};

		HttpListener mListener;
		Thread mThread;
		string mAssetRoot;
		Store mStore = new Store();
		Dictionary<string, Func<Request, Dictionary<string, object>>> mRoutes;

		public int Port { get; private set; }
		public string Url { get { return "http://127.0.0.1:" + Port; } }

		// While true, every request is answered 503 Service Unavailable with no body.
		public bool Down { get; set; }

		// The game_status every answer carries: 0 running, otherwise under maintenance.
		public int GameStatus { get; set; }

		// Keeps the users in this file between runs (as the game's server keeps its players).
		public void Keep(string path)
		{
			mStore.Keep(path);
		}

		// port 0 picks a free port; assetRoot (may be null) is the folder served for non-.php GETs.
		public static Server Start(int port, string assetRoot = null)
		{
			var server = new Server();
			server.mAssetRoot = assetRoot != null && Directory.Exists(assetRoot) ? Path.GetFullPath(assetRoot) : null;
			server.mRoutes = server.Routes();
			server.MakeBundles();
			for (int tries = 0; ; tries++)
			{
				int p = port != 0 ? port : FreePort();
				var listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try
				{
					listener.Start();
					server.mListener = listener;
					server.Port = p;
					break;
				}
				catch (HttpListenerException)
				{
					// a free port can be taken between FreePort and Start: try another
					if (port != 0 || tries >= 5) throw;
				}
			}
			server.mThread = new Thread(server.Loop) { IsBackground = true, Name = "GameServer" };
			server.mThread.Start();
			return server;
		}

		public void Stop()
		{
			if (mListener == null) return;
			mListener.Close();
			mListener = null;
			mThread.Join();
		}

		public void Dispose()
		{
			Stop();
		}

		static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		// One request at a time, so the state needs no locks.
		void Loop()
		{
			var listener = mListener;
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return; // Stop closed the listener
				}
				try
				{
					Answer(context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("GameServer: " + e);
					try { Send(context.Response, 500, null, null); } catch (Exception) { }
				}
			}
		}

		void Answer(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			if (Down)
			{
				Send(context.Response, 503, null, null);
				return;
			}
			if (!path.EndsWith(".php"))
			{
				if (!SendStorage(context.Response, Uri.UnescapeDataString(path))) SendFile(context.Response, Uri.UnescapeDataString(path));
				return;
			}
			Func<Request, Dictionary<string, object>> handler;
			if (!mRoutes.TryGetValue(path, out handler))
			{
				Send(context.Response, 404, null, null);
				return;
			}
			var body = new MemoryStream();
			context.Request.InputStream.CopyTo(body);
			var request = context.Request.ContentType == MsgpackType ? new Request(mStore, body.ToArray()) : new Request(mStore, Encoding.UTF8.GetString(body.ToArray()));
			Dictionary<string, object> json;
			try
			{
				json = Common(0, "");
				foreach (var pair in handler(request)) json[pair.Key] = pair.Value;
				mStore.Save();
			}
			catch (ApiError e)
			{
				json = Common(e.Code, e.Message);
			}
			// A call that used or started a session gets a fresh token back (and the session id).
			User user = request.SessionUser;
			if (user != null)
			{
				user.Token = Store.NewId();
				json["session"] = user.Session;
				json["token"] = user.Token;
			}
			// The answer in MessagePack and compressed (zlib) when the request's headers ask for it.
			var answer = JsonSerializer.SerializeToUtf8Bytes(json, mJsonOptions);
			bool msgpack = context.Request.Headers["Accept"] == MsgpackType;
			if (msgpack) answer = MessagePackSerializer.ConvertFromJson(Encoding.UTF8.GetString(answer));
			if (context.Request.Headers["Accept-Encoding"] == "deflate")
			{
				answer = ZlibStream.CompressBuffer(answer);
				context.Response.AddHeader("Content-Encoding", "deflate");
			}
			Send(context.Response, 200, msgpack ? MsgpackType : "application/json; charset=utf-8", answer);
		}

		Dictionary<string, object> Common(int errorCode, string message)
		{
			return new Dictionary<string, object>
			{
				{ "result_code", errorCode == 0 ? 0 : 1 },
				{ "result_msg", message },
				{ "error_code", errorCode },
				{ "game_status", GameStatus },
				{ "cur_time", DateTime.Now },
				{ "server_version", Version },
				{ "app_version_ios", Version },
				{ "app_version_android", Version },
			};
		}

		// Asset storage: a file under the asset root, else 404.
		void SendFile(HttpListenerResponse response, string path)
		{
			string file = mAssetRoot == null ? null : Path.GetFullPath(Path.Combine(mAssetRoot, path.TrimStart('/')));
			if (file == null || !file.StartsWith(mAssetRoot) || !File.Exists(file))
			{
				Send(response, 404, null, null);
				return;
			}
			Send(response, 200, "application/octet-stream", File.ReadAllBytes(file));
		}

		static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
		{
			response.StatusCode = status;
			if (contentType != null) response.ContentType = contentType;
			response.ContentLength64 = body == null ? 0 : body.Length;
			if (body != null) response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}

		class TimeConverter : JsonConverter<DateTime>
		{
			public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
			{
				return DateTime.ParseExact(reader.GetString(), TimeFormat, CultureInfo.InvariantCulture);
			}

			public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
			{
				writer.WriteStringValue(value.ToString(TimeFormat, CultureInfo.InvariantCulture));
			}
		}
	}
}
