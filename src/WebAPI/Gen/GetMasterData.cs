/*
 * Requests master data tables over a session call and types the reply as one object with a
 * HashResponse per table. The names of the tables to fetch reach the server in the master_key_list
 * form field. They are given either to the constructor as strings or through the query_update
 * flags, which are turned into names when Call runs. QueryUpdate's flags and MasterInfo share the
 * same 22 table names, and some tables arrive nested two or three HashResponse levels deep.
 */
using System.Linq;
using Data.Gen;

namespace WebAPI.Gen
{
	public class GetMasterData : GenAPI<GetMasterData.GetMasterDataResponse>
	{
		/// <param name="master_key_list">取得するマスタデータ名　"MstCardStatus", "MstCardInfo" 形式</param>
		public GetMasterData(string[] master_key_list): base()
		{
			useSession = true;
        url = "/game/get_master_data.php";
			AddFormField("master_key_list", master_key_list);
		}

		public GetMasterData(): base()
		{
			useSession = true;
        url = "/game/get_master_data.php";
		}

		/// <summary>
		/// trueの表だけを取得する、Callの時にmaster_key_listにする
		/// </summary>
		public QueryUpdate query_update { get; set; }

		/// <summary>
		/// Call reads each public bool field here by reflection and sends its name as it stands, so
		/// renaming a field changes the table name sent to the server.
		/// </summary>
		public class QueryUpdate
		{
			public bool MstSettingParams;
			public bool MstCardStatus;
			public bool MstCardInfo;
			public bool MstCardExpPattern;
			public bool MstCardMotion;
			public bool MstCardVoice;
			public bool MstSpecialSkill;
			public bool MstLeaderSkill;
			public bool MstCardSellPrice;
			public bool MstCardCollection;
			public bool MstCardLimitBreakRate;
			public bool MstCardLimitBreakCost;
			public bool MstBattleSettingParams;
			public bool MstBattleBondsLevel;
			public bool MstBattleRecoveryRank;
			public bool MstBattleUnisonRank;
			public bool MstCharaType;
			public bool MstBattleCharaStrengthen;
			public bool MstItem;
			public bool MstPlayerLevel;
			public bool MstGrade;
			public bool MstTips;
		}

		/// <summary>
		/// This method is declared with new, so it hides the base Call rather than overriding it.
		/// Code that holds this object through a GenAPI reference runs the base method, and the
		/// flags are not sent.
		/// </summary>
		public new void Call()
		{
			if (query_update != null)
			{
				// Keeps the name of every field set to true. With MstCardInfo and MstItem true,
				// the form field is the two names MstCardInfo and MstItem; with no field true, an
				// empty array is added.
				AddFormField("master_key_list", typeof(QueryUpdate).GetFields().Where(x => (bool)x.GetValue(query_update)).Select(x => x.Name).ToArray());
			}
			base.Call();
		}

        public class GetMasterDataResponse : SessionResponse
		{

			public class MasterInfo
			{
			public HashResponse<MstSettingParams> MstSettingParams { get; set; }
			public HashResponse<MstCardStatus> MstCardStatus { get; set; }
			public HashResponse<MstCardInfo> MstCardInfo { get; set; }
			public HashResponse<HashResponse<MstCardExpPattern>> MstCardExpPattern { get; set; }
			public HashResponse<MstCardMotion> MstCardMotion { get; set; }
			public HashResponse<MstCardVoice> MstCardVoice { get; set; }
			public HashResponse<MstSpecialSkill> MstSpecialSkill { get; set; }
			public HashResponse<MstLeaderSkill> MstLeaderSkill { get; set; }
			public HashResponse<HashResponse<MstCardSellPrice>> MstCardSellPrice { get; set; }
			public HashResponse<MstCardCollection> MstCardCollection { get; set; }
			public HashResponse<HashResponse<HashResponse<MstCardLimitBreakRate>>> MstCardLimitBreakRate { get; set; }
			public HashResponse<HashResponse<MstCardLimitBreakCost>> MstCardLimitBreakCost { get; set; }
			public HashResponse<MstBattleSettingParams> MstBattleSettingParams { get; set; }
			public HashResponse<MstBattleBondsLevel> MstBattleBondsLevel { get; set; }
			public HashResponse<MstBattleRecoveryRank> MstBattleRecoveryRank { get; set; }
			public HashResponse<MstBattleUnisonRank> MstBattleUnisonRank { get; set; }
			public HashResponse<MstCharaType> MstCharaType { get; set; }
			public HashResponse<MstBattleCharaStrengthen> MstBattleCharaStrengthen { get; set; }
			public HashResponse<MstItem> MstItem { get; set; }
			public HashResponse<MstPlayerLevel> MstPlayerLevel { get; set; }
			public HashResponse<MstGrade> MstGrade { get; set; }
			public HashResponse<MstTips> MstTips { get; set; }
			}
			public MasterInfo master_info { get; set; }
		}
	}
}
