/*
 * Motion record keyed by mcm_id, holding one motion key string for each action such as walking,
 * waiting, attacking, going down, dying and sortie.
 */
using Data.Gen.Constants;

namespace Data.Gen
{
	/// <summary>
	/// MstCardMotionのレコード定義
	/// </summary>
	public class MstCardMotion: GenData
	{
		public MstCardMotion()
		{
		}
		
		public override string Id
		{
			get { return this.mcm_id.ToString(); }
		}
		
		/// <summary>
		///  モーションパック
		/// </summary>
		public uint mcm_id { get; set; }
		public string mcm_walk_motion_key { get; set; }
		public string mcm_wait_motion_key { get; set; }
		public string mcm_attack_motion_key { get; set; }
		public string mcm_unison_attack_motion_key { get; set; }
		public string mcm_down_motion_key { get; set; }
		public string mcm_death_motion_key { get; set; }
		public string mcm_sortie_motion_key { get; set; }
	}
}
