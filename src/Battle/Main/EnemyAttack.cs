/*
 * Data record for one enemy attack pattern: its rates, counts, directions, attribute, motion name
 * and an optional special attack.
 */
using System;

namespace Battle.Main
{
	public class EnemyAttack
	{
		public int AttackId;

		public float AttackRate;

		public short Ratio;

		public short AttackCount;

		public float ShuffleRate;

		public short[] Direction;

		public short Attribute;

		public bool IsSpcialAttack;

		public EnemySpecialAttack SpecialAttack;

		public string Motion;
	}
}
