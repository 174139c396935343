/*
 * Base of the API calls: a subclass sets url, useSession and its fields through AddFormField, Call
 * starts CallRoutine, and callers poll isDone before reading error or result. CallRoutine builds
 * the body and headers, posts with WWW, and passes the answer to Receive, whose exceptions land in
 * error. Session and ServerVersion are static, so every call shares them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Ionic.Zlib;
using LitJson;
using MsgPack;
using UniRx;
using UnityEngine;

namespace WebAPI
{
	/// <summary>
	/// 全APIで共有する通信状態
	/// </summary>
	public abstract class GenAPI
	{
		/// <summary>
		/// ログインで得たセッション、useSessionのAPIが送る
		/// </summary>
		public static readonly Session Session = new Session();

		/// <summary>
		/// 最初の応答のサーバーバージョン、変わったら更新データありとする
		/// </summary>
		protected static string ServerVersion;

		/// <summary>
		/// This lets JsonMapper fill DateTime members from strings, parsed independently of the
		/// device culture.
		/// </summary>
		static GenAPI()
		{
			// cur_time comes as "yyyy-MM-dd HH:mm:ss".
			JsonMapper.RegisterImporter<string, DateTime>(s => DateTime.Parse(s, CultureInfo.InvariantCulture));
		}
	}

	/// <summary>
	/// WebAPIの基底クラス
	/// フォーム(またはMessagePack)をServerPath + urlへPOSTし、JSON(またはMessagePack)の応答をTResponseに読み込む
	/// </summary>
	public class GenAPI<TResponse> : GenAPI, IAsyncTask<TResponse> where TResponse : CommonResponse
	{
		/// <summary>
		/// 文字列キーの連想配列で返る応答
		/// </summary>
		public class HashResponse<T> : Dictionary<string, T>
		{
		}

		protected bool useSession;
		protected string url;

		/// <summary>
		/// 日付変更をまたいだらCrossDateLineExceptionにする
		/// </summary>
		public bool checkCrossDateLine = true;

		/// <summary>
		/// 失敗時に再送しない
		/// </summary>
		public bool disableRetry;

		/// <summary>
		/// 応答を圧縮して受け取る
		/// </summary>
		public bool compressResult;

		public bool isDone { get; private set; }
		public Exception error { get; private set; }
		public TResponse result { get; private set; }

		readonly RequestParam mParam = new RequestParam();
		static readonly BoxingPacker mPacker = new BoxingPacker();

		protected void AddFormField(string key, object value)
		{
			// A bool goes as 1 or 0 (true gives 1); unlisted types go through ToString, and null
			// is added as null.
			if (value is bool)
				mParam.Add(key, (bool)value ? 1 : 0);
			else if (value is int)
				mParam.Add(key, (int)value);
			else if (value is int[])
				mParam.Add(key, (int[])value);
			else if (value is string[])
				mParam.Add(key, (string[])value);
			else if (value is Dictionary<int, int>)
				mParam.Add(key, (Dictionary<int, int>)value);
			else if (value is Dictionary<string, int>)
				mParam.Add(key, (Dictionary<string, int>)value);
			else if (value is Dictionary<int, string>)
				mParam.Add(key, (Dictionary<int, string>)value);
			else if (value is Dictionary<string, string>)
				mParam.Add(key, (Dictionary<string, string>)value);
			else
				mParam.Add(key, value == null ? null : value.ToString());
		}

		/// <summary>
		/// 通信を開始する、完了はisDoneで待つ
		/// </summary>
		public void Call()
		{
			// Returns at once; isDone turns true after the request, whether it succeeded or not.
			MainThreadDispatcher.StartCoroutine(CallRoutine());
		}

		IEnumerator CallRoutine()
		{
			// The form is generated before the Msgpack branch adds session and token to mParam, so
			// in Form mode they travel only through Session.Add.
			var form = mParam.GenerateWWWForm();
			if (useSession)
			{
				Session.Add(form);
			}
			// 応答の形式と圧縮はヘッダーでサーバーに伝える
			if (WebAPIConf.viewType == WebAPIConf.ViewType.Msgpack)
			{
				mParam.Header["Accept"] = "application/x-msgpack";
			}
			if (compressResult)
			{
				mParam.Header["Accept-Encoding"] = "deflate";
			}
			byte[] postData = form.data;
			if (WebAPIConf.contentType == WebAPIConf.ContentType.Msgpack)
			{
				// セッションも本文に入れる
				if (useSession && !string.IsNullOrEmpty(Session.session))
				{
					mParam.Add("session", Session.session);
				}
				if (useSession && !string.IsNullOrEmpty(Session.token))
				{
					mParam.Add("token", Session.token);
				}
				mParam.Header["Content-Type"] = "application/x-msgpack";
				postData = mParam.GeneratePostMsgpack();
			}
			using (var www = new WWW(WebAPIConf.ServerPath + url, postData, mParam.Header))
			{
				while (!www.isDone)
				{
					yield return null;
				}
				// Receive's exceptions are stored in error, not thrown into the coroutine.
				try
				{
					Receive(www);
				}
				catch (Exception ex)
				{
					error = ex;
				}
			}
			// Set after the WWW is disposed, on success and on failure alike.
			isDone = true;
		}

		void Receive(WWW www)
		{
			if (!string.IsNullOrEmpty(www.error))
			{
				throw new WWWErrorException(www);
			}
			// 圧縮された応答は展開し、MessagePackの応答はJSONと同じ対応で読み込む
			var bytes = compressResult ? ZlibStream.UncompressBuffer(www.bytes) : www.bytes;
			var text = WebAPIConf.viewType == WebAPIConf.ViewType.Msgpack ? JsonMapper.ToJson(mPacker.Unpack(bytes))
				: compressResult ? Encoding.UTF8.GetString(bytes) : www.text;
			var response = JsonMapper.ToObject<TResponse>(text);

			// メンテナンス中
			if (response.game_status != 0)
			{
				throw new WebAPIException(response.result_msg, response.error_code, response.game_status, false);
			}
			if (response.result_code != 0)
			{
				throw new WebAPIException(response.result_msg, response.error_code, 0, false);
			}
			// サーバーが更新された
			if (ServerVersion == null)
			{
				ServerVersion = response.server_version;
			}
			else if (!string.IsNullOrEmpty(response.server_version) && ServerVersion != response.server_version)
			{
				throw new WebAPIException(response.result_msg, response.error_code, 0, true);
			}

			// セッションの更新
			var sessionResponse = response as SessionResponse;
			if (sessionResponse != null && !string.IsNullOrEmpty(sessionResponse.token))
			{
				// session is not a member of the response classes, so it is read from the raw answer.
				var json = JsonMapper.ToObject(text);
				// When the raw answer has no session key, the current session is kept and only the
				// token changes.
				Session.Refresh(json.Keys.Contains("session") ? (string)json["session"] : Session.session, sessionResponse.token);
			}

			// result is set before the date-line check, so a CrossDateLineException still leaves
			// result filled.
			result = response;
			// The server time is updated first, so CheckCrossDateLine sees this answer's cur_time.
			Time.UpdateServerTime(response.cur_time);
			if (checkCrossDateLine && Time.CheckCrossDateLine())
			{
				throw new CrossDateLineException();
			}
		}
	}
}
