/*
 * Session request to /quest/check_tmp_battle.php with no form fields; the response gives a single
 * bool named exist.
 */
namespace WebAPI.Gen
{
    public class CheckTmpBattle : GenAPI<CheckTmpBattle.CheckTmpBattleResponse>
    {
        public CheckTmpBattle()
        {
            useSession = true;
            url = "/quest/check_tmp_battle.php";
        }

        public class CheckTmpBattleResponse : SessionResponse
        {
            public CheckTmpBattleResponse() {}
            public bool exist { get; set;}
        }
    }
}
