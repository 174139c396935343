/*
 * Request to /game/exec_transfer.php sent without a session, passing the player id, transfer code,
 * platform id and platform type; the response adds no fields to SessionResponse.
 */
namespace WebAPI.Gen
{
    public class ExecTransfer : GenAPI<ExecTransfer.ExecTransferResponse>
    {
        public ExecTransfer(string player_id, string transfer_code, string platform_id, int platform_type)
        {
            useSession = false;
            url = "/game/exec_transfer.php";
            AddFormField("player_id", player_id);
            AddFormField("transfer_code", transfer_code);
            AddFormField("platform_id", platform_id);
            AddFormField("platform_type", platform_type);
        }

        public class ExecTransferResponse : SessionResponse
        {
            public ExecTransferResponse() {}
        }
    }
}
