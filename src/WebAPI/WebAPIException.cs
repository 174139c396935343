/*
 * Carries a server-side failure: GenAPI throws it with game_status for maintenance, with 0 and the
 * error_code for a failed result_code, and with serverVersionUpdate true when the server version
 * has changed.
 */
using System;

namespace WebAPI
{
	/// <summary>
	/// サーバーが返したエラー
	/// </summary>
	public class WebAPIException : Exception
	{
		/// <summary>
		/// エラーコード(error_code)
		/// </summary>
		public int ErrorCode { get; private set; }

		/// <summary>
		/// ゲーム状態(game_status)、0以外はメンテナンス中
		/// </summary>
		public int GameStatus { get; private set; }

		/// <summary>
		/// サーバーのバージョンが起動時から変わった
		/// </summary>
		public bool ServerVersionUpdate { get; private set; }

		public WebAPIException(string message, int errorCode, int gameStatus, bool serverVersionUpdate)
			: base(message)
		{
			ErrorCode = errorCode;
			GameStatus = gameStatus;
			ServerVersionUpdate = serverVersionUpdate;
		}
	}
}
