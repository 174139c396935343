/*
 * Extends CommonStatus with the enemy's movement, drop, voice and attack-pattern data, and with
 * Attacked, which turns one player hit into damage. PlayerObject.Attack calls Attacked and then
 * reads the Hp and Vitality it changed to choose between a stun and a defeat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Main
{
	public class EnemyStatus : CommonStatus
	{
		public override void Dispose()
		{
			// The voice clip is cleared before the base class drops the shared asset references.
			this.VoiceClip = null;
			base.Dispose();
		}

		public int Attacked(PlayerStatus from, EnemyStatus enemy, float attackRate = 1f)
		{
			BattleMainScene main = BattleMainScene.Instance;
			float attack = from.AttackStrengthened;
			StageInfo stageInfo = main.Context.StageInfo;
			float attrBonus = 1f;
			// The row of the attribute table is chosen by this enemy's attribute; a match in
			// column 0 gives the strong bonus, a match in column 1 the weak one, and any other
			// attacker attribute leaves 1.
			if (Const.ATTR_BUFF_TBL[this.Attribute, 0] == from.Attribute)
			{
				attrBonus = Const.ATTR_BONUS_STRONG;
			}
			else if (Const.ATTR_BUFF_TBL[this.Attribute, 1] == from.Attribute)
			{
				attrBonus = Const.ATTR_BONUS_WEAK;
			}
			LeaderSkill leaderSkill = stageInfo.LeaderSkill;
			// Each active leader-skill entry whose effect code is 1 multiplies the attack by its
			// parameter. The flag array's length bounds the loop, so Effect and EffectParam must
			// be at least that long.
			for (int i = 0, count = from.IsAffectedLeaderSkill.Length; i < count; i++)
			{
				if (from.IsAffectedLeaderSkill[i] && leaderSkill.Effect[i] == 1)
				{
					attack *= leaderSkill.EffectParam[i];
				}
			}
			if (main.IsUsingItemTablet)
			{
				attack *= main.TabletStatusUpValue;
			}
			attack = attack * attrBonus * attackRate;
			float defence = this.Defence;
			// The int overload of Range excludes its upper bound, so the variation runs from -2 to
			// 2.
			int random = UnityEngine.Random.Range(-2, 3);
			// Example: an attack of 100 with bonus and rate 1 against a defence of 30 gives 68 to
			// 72. A result of 0 or less becomes 1, so every hit deals at least 1.
			float damage = attack - defence + (float)random;
			if (damage <= 0f)
			{
				damage = 1f;
			}
			this.Hp -= (int)damage;
			// Vitality grows by the same damage, which builds toward the stun check in
			// PlayerObject.Attack.
			this.Vitality += (int)damage;
			if (this.Hp <= 0f)
			{
				// An Hp at or below 0 is clamped to 0, or to 1 when bit 1u of MaskFunction is set;
				// in the second case the enemy is left alive.
				if ((main.MaskFunction & 1u) == 0u)
				{
					this.Hp = 0f;
				}
				else
				{
					this.Hp = 1f;
				}
			}
			return (int)damage;
		}

		public int MoveInterval;

		public int MoveDistance;

		public float MovePoint;

		public int MovePointUpSpeed;

		public float CurrentPosition;

		public float SortieWaitTime;

		public float MoveAttackRate;

		public int DropItemRank;

		public int DropGold;

		public int DropExp;

		public AudioClip VoiceClip;

		public string VoiceKey;

		public Animator AttributeAnimator;

		public List<EnemyAttack> EnemyAttackList;

		public string MotionCharge;

		public bool IsStrongDamageSound;
	}
}
