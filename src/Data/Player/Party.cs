/*
 * Plain serializable record of one party: its id, name, selection flag, leader card and four
 * member slots.
 */
namespace Data.Player
{
	[System.Serializable]
	public class Party
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public int SelectFlag { get; set; }	//!< 選択中なら1
		public int Leader { get; set; }		//!< リーダーのカードID
		public int Member1 { get; set; }
		public int Member2 { get; set; }
		public int Member3 { get; set; }
		public int Member4 { get; set; }
	}
}
