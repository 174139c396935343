/*
 * Voice record keyed by mcv_id, holding one voice key string for each battle event such as sortie,
 * finish, death, escape and unison attack.
 */
using Data.Gen.Constants;

namespace Data.Gen
{
	/// <summary>
	/// MstCardVoiceのレコード定義
	/// </summary>
	public class MstCardVoice: GenData
	{
		public MstCardVoice()
		{
		}
		
		public override string Id
		{
			get { return this.mcv_id.ToString(); }
		}
		
		/// <summary>
		///  プライマリID
		/// </summary>
		public uint mcv_id { get; set; }
		public string mcv_sortie_motion_key { get; set; }
		public string mcv_finish_key { get; set; }
		public string mcv_death_key { get; set; }
		public string mcv_escape_key { get; set; }
		public string mcv_unison_attack_key { get; set; }
	}
}
