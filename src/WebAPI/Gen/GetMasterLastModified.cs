/*
 * Asks, over a session call with no form fields, when each master data table last changed. The
 * reply's master_info has one property per table, using the same 22 names as GetMasterData's
 * QueryUpdate flags and MasterInfo. Each property points to its own small class that holds one
 * DateTime. To reach a date, go from master_info to the table property and then to last_modified.
 */
using System;

namespace WebAPI.Gen
{
	public class GetMasterLastModified : GenAPI<GetMasterLastModified.GetMasterLastModifiedResponse>
	{
		public GetMasterLastModified(): base()
		{
			useSession = true;
        url = "/game/get_master_last_modified.php";
		}

        public class GetMasterLastModifiedResponse : SessionResponse
		{
			/// <summary>
			/// Unlike GetMasterData's MasterInfo, each property here is a single object rather than
			/// a HashResponse, carrying one timestamp per table.
			/// </summary>
			public class MasterInfo
			{
			public Mstsettingparams MstSettingParams { get; set; }
			public Mstcardstatus MstCardStatus { get; set; }
			public Mstcardinfo MstCardInfo { get; set; }
			public Mstcardexppattern MstCardExpPattern { get; set; }
			public Mstcardmotion MstCardMotion { get; set; }
			public Mstcardvoice MstCardVoice { get; set; }
			public Mstspecialskill MstSpecialSkill { get; set; }
			public Mstleaderskill MstLeaderSkill { get; set; }
			public Mstcardsellprice MstCardSellPrice { get; set; }
			public Mstcardcollection MstCardCollection { get; set; }
			public Mstcardlimitbreakrate MstCardLimitBreakRate { get; set; }
			public Mstcardlimitbreakcost MstCardLimitBreakCost { get; set; }
			public Mstbattlesettingparams MstBattleSettingParams { get; set; }
			public Mstbattlebondslevel MstBattleBondsLevel { get; set; }
			public Mstbattlerecoveryrank MstBattleRecoveryRank { get; set; }
			public Mstbattleunisonrank MstBattleUnisonRank { get; set; }
			public Mstcharatype MstCharaType { get; set; }
			public Mstbattlecharastrengthen MstBattleCharaStrengthen { get; set; }
			public Mstitem MstItem { get; set; }
			public Mstplayerlevel MstPlayerLevel { get; set; }
			public Mstgrade MstGrade { get; set; }
			public Msttips MstTips { get; set; }
			}
			/// <summary>
			/// The property names of this type are the same strings GetMasterData sends in
			/// master_key_list when the matching QueryUpdate flag is true.
			/// </summary>
			public MasterInfo master_info { get; set; }

				/// <summary>
				/// This class and the 21 classes after it have the same single member,
				/// last_modified, and differ only in name. A table added to the reply needs a new
				/// class here and a property in MasterInfo.
				/// </summary>
				public class Mstsettingparams
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstcardstatus
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstcardinfo
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstcardexppattern
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstcardmotion
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstcardvoice
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstspecialskill
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstleaderskill
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstcardsellprice
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstcardcollection
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstcardlimitbreakrate
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstcardlimitbreakcost
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstbattlesettingparams
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstbattlebondslevel
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstbattlerecoveryrank
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstbattleunisonrank
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstcharatype
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstbattlecharastrengthen
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstitem
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstplayerlevel
				{
			public DateTime last_modified { get; set; }
				}

				public class Mstgrade
				{
			public DateTime last_modified { get; set; }
				}

				public class Msttips
				{
			public DateTime last_modified { get; set; }
				}
		}
	}
}
