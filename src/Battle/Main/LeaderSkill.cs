/*
 * Skill definition whose Effect/EffectParam and Cond/CondParam arrays PlayerObject and EnemyStatus
 * read with one shared index.
 */
namespace Battle.Main
{
	public class LeaderSkill
	{
		public string Name;

		public string Text;

		public int AttributeId;

		public int[] Effect;

		public float[] EffectParam;

		public int[] Cond;

		public float[] CondParam;
	}
}
