/*
 * Session-bound quest retire request that sends no form fields and reads no extra reply data.
 */
namespace WebAPI.Gen
{
	/// <summary>
	/// クエストバトル強制終了
	/// </summary>
	public class RetireBattle : GenAPI<RetireBattle.RetireBattleResponse>
	{
		public class RetireBattleResponse : SessionResponse
		{
		}


		public RetireBattle()
		{
			useSession = true;
			url = "/quest/retire_battle.php";
		}
	}
}
