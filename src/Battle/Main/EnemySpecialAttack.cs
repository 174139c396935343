/*
 * Data for an enemy special attack: a name, effect codes with their parameters, and a
 * BreakVitality value.
 */
namespace Battle.Main
{
	public class EnemySpecialAttack
	{
		public string Name;

		public int[] Effect;

		public float[] EffectParam;

		public int BreakVitality;
	}
}
