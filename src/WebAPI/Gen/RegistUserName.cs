/*
 * Session-bound request that posts the chosen player name to the registration endpoint; the reply
 * returns a player_name string.
 */
namespace WebAPI.Gen
{
	/// <summary>
	/// ユーザー名 登録画面情報取得API
	/// </summary>
	public class RegistUserName : GenAPI<RegistUserName.RegistUserNameResponse>
	{
		public class RegistUserNameResponse : SessionResponse
		{
			/// <summary>
			/// ユーザー名
			/// </summary>
			public string player_name { get; set; }
		}


		public RegistUserName(string player_name)
		{
			useSession = true;
			url = "/player/regist_user_name.php";
			AddFormField("player_name", player_name);
		}
	}
}
