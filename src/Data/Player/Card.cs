/*
 * Serializable record of one owned card's ids, level and cap, experience, skill level and flags;
 * ToString appends its properties, comma-separated, to the base type name.
 */
namespace Data.Player
{
	[System.Serializable]
	public class Card
	{
		public int Id { get; set; }
		public string CardId { get; set; }
		public int Level { get; set; }
		public int MaxLevel { get; set; }
		public int Exp { get; set; }
		public int SkillLevel { get; set; }
		public bool Protected { get; set; }
		public bool NewFlag { get; set; }

		public override string ToString()
		{
			return string.Format("{0}{{{1}}}", base.ToString(), this.ToStringProperties(","));
		}
	}
}
