/*
 * Grade record keyed by mgr_id, with a name, a point value and up to three bonuses, each given as
 * a type and a matching parameter.
 */
using Data.Gen.Constants;

namespace Data.Gen
{
	/// <summary>
	/// MstGradeのレコード定義
	/// </summary>
	public class MstGrade: GenData
	{
		public MstGrade()
		{
		}
		
		public override string Id
		{
			get { return this.mgr_id.ToString(); }
		}
		
		public uint mgr_id { get; set; }
		public string mgr_name { get; set; }
		public uint mgr_point { get; set; }
		/// <summary>
		///  称号ボーナスtype1
		/// </summary>
		public uint mgr_bonus_type1 { get; set; }
		/// <summary>
		/// Amount for mgr_bonus_type1; each param field pairs with the type field of the same
		/// number.
		/// </summary>
		public uint mgr_bonus_param1 { get; set; }
		/// <summary>
		///  称号ボーナスtype2
		/// </summary>
		public uint mgr_bonus_type2 { get; set; }
		public uint mgr_bonus_param2 { get; set; }
		/// <summary>
		///  称号ボーナスtype3
		/// </summary>
		public uint mgr_bonus_type3 { get; set; }
		public uint mgr_bonus_param3 { get; set; }
	}
}
