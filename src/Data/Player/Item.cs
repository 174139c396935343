/*
 * Serializable record pairing an item's Id with its owned count.
 */
namespace Data.Player
{
	[System.Serializable]
	public class Item
	{
		public int Id { get; set; }
		public int Count { get; set; }		//!< 所持数
	}
}
