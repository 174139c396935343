/*
 * Holds a player character's battle stats and derives combat values by scaling stored base values
 * with strengthening rates, the stage's leader skill and scene-wide states such as half cost. A
 * static strengthening table, built by the first constructor call, gives per-level percentage
 * rates. Setting StrengthLevel recomputes the cached rate fields through CalcRate. Several getters
 * and Attacked read BattleMainScene.Instance, so they need a live battle scene with
 * Context.StageInfo set. Attacked applies incoming enemy damage to Hp and Vitality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data.Gen;

namespace Battle.Main
{
    /// <summary>プレイヤーステータスクラス</summary>
    [Serializable]
    public class PlayerStatus : CommonStatus
    {
        /*===== public fields =====*/

        ///<summary>カードID</summary>
        public string CardId;

        ///<summary>出撃可能かどうか</summary>
        public bool CanSortie;

        ///<summary>カード出撃可能となるまでのカウント数</summary>
        public float ReturnCount;

        ///<summary>カード出撃可能となるまでのインターバル</summary>
        public float CanSortieInterval;

        ///<summary>フィールドにいる場合のポジションID</summary>
        public int PositionId;

        ///<summary>カード履歴等で使われる肩掛け画像</summary>
        public UnityEngine.Texture2D PanelIcon;

        ///<summary>ユニゾンカットイン画像</summary>
        public UnityEngine.Texture2D UnisonCutInImage;

        ///<summary>属性</summary>
        public int Type;

        ///<summary>ユニゾンカウント</summary>
        public float UnisonUpCount;

        ///<summary>ユニゾンレート</summary>
        public float UnisonUpRate;

        ///<summary>直前のHP</summary>
        public float PrevHp;

        ///<summary>リーダースキルによるHP上昇か</summary>
        public bool IsHpIncreasingLeaderSkill;

        ///<summary>サポータースキルによるHP上昇か</summary>
        public bool IsHpIncreasingSupporterSkill;
        
        /// <summary>出撃コスト</summary>
        protected int mSortieCost;

        /// <summary>パワーアップコスト</summary>
        public int[] StrengtheningCostList;

        /// <summary>スペシャルスキル</summary>
        public SpecialSkill SpecialSkill;

        /// <summary>前衛スキル</summary>
        public bool[] IsAffectedLeaderSkill;

        /// <summary>後衛スキル</summary>
        public bool[] IsAffectedSupporterSkill;

        /// <summary>攻撃</summary>
        public string MotionAttack;

        /// <summary>ユニゾン攻撃</summary>
        public string MotionUnisonAttack;

        /// <summary>必殺技</summary>
        public string MotionSpecialAttack;

        /// <summary>音 出撃</summary>
        public UnityEngine.AudioClip VoiceSortieClip;

        /// <summary>音 攻撃完了</summary>
        public UnityEngine.AudioClip VoiceFinishClip;

        /// <summary>音 死亡</summary>
        public UnityEngine.AudioClip VoiceDeathClip;

        /// <summary>音 逃走</summary>
        public UnityEngine.AudioClip VoiceEscapeClip;

        /// <summary>音 ユニゾン</summary>
        public UnityEngine.AudioClip VoiceUnisonClip;

        /// <summary>音 必殺技</summary>
        public UnityEngine.AudioClip VoiceSpecialSkillClip;

        /// <summary>キャラクターID</summary>
        public int ListId;

        /// <summary>マッチポイント</summary>
        public int[] MatchPosition;

        /// <summary>非マッチ攻撃の抵抗値</summary>
        public int NormalResist;

        /// <summary>マッチ攻撃の抵抗値</summary>
        public int MatchResist;

        /// <summary>必殺技演出用アニメーター</summary>
        public UnityEngine.Animator SkillCutinAnimator;

        /// <summary>被ダメージ属性相性</summary>
        public int DamageAttrCompatibility;

        /// <summary>与ダメージ属性相性</summary>
        public int AttackAttrCompatibility;

        


        /*===== fields =====*/

        protected int mStrengthLevel;

        /// <summary>
        /// Base unison value before the rate, skill bonus and leader multipliers that the Unison
        /// getter applies.
        /// </summary>
        protected int mUnison;

        /// <summary>
        /// Shared by every instance and sorted by level. CalcRate indexes it by position, so level
        /// N reads the Nth row, which is the level-N row only while levels run without gaps from 0.
        /// </summary>
        protected static MstBattleCharaStrengthen[] mMstBattleCharaStrengthen = null;

        /// <summary>
        /// Each rate is the table percentage divided by 100, so 120 becomes 1.2; the constructor
        /// sets all rates to the level-0 values.
        /// </summary>
        protected float mAgilityRate;

        protected float mAttackRate;

        protected float mDefenseRate;

        protected float mHitpointRate;

        protected float mRecoverRate;

        protected float mUnisonRate;

        protected float mVitalityRate;

        /*===== methods =====*/

        /// <summary>コンストラクタ</summary>
        public PlayerStatus()
        {
            if (mMstBattleCharaStrengthen == null) {
                // 武将強化マスタデータ
                List<MstBattleCharaStrengthen> dataList = new List<MstBattleCharaStrengthen>(MasterData.All<MstBattleCharaStrengthen>());
                // Adds a level-0 row with every rate at 100. An unstrengthened character then gets
                // a multiplier of 1.0, and the array always has an entry at index 0.
                dataList.Add(new MstBattleCharaStrengthen {
                    mbcs_level = 0,
                    mbcs_agility_rate 	= 100,
                    mbcs_attack_rate	= 100,
                    mbcs_defense_rate	= 100,
                    mbcs_hitpoint_rate	= 100,
                    mbcs_recover_rate	= 100,
                    mbcs_unison_rate	= 100,
                    mbcs_vitality_rate	= 100,
                });
                mMstBattleCharaStrengthen = dataList.ToArray();
                // Sorts ascending by level; the comparator uses only the sign of the difference.
                System.Array.Sort(mMstBattleCharaStrengthen, (a, b) => System.Math.Sign((int)(a.mbcs_level - b.mbcs_level)));
            }
            // Rates start from index 0, so the getters work before StrengthLevel is ever set.
            CalcRate(0);
        }

        /// <summary>武将レベル</summary>
        public int StrengthLevel
        {
            get { return mStrengthLevel; }
            set
            {
                // CalcRate runs before the value is stored, so a level past the table's end throws
                // IndexOutOfRangeException and leaves mStrengthLevel unchanged.
                CalcRate(value);
                mStrengthLevel = value;
            }
        }

        /// <summary>ユニゾン</summary>
        public int Unison
        {
            // Example: mUnison 100 at rate 1.1 gives 110, an active unison-up of 20 makes 130, and
            // one Unity leader effect of 1.5 gives 195 after truncation.
            get
            {
                StageInfo stageInfo = BattleMainScene.Instance.Context.StageInfo;

                float unison = mUnison * mUnisonRate;
                // UnisonUpRate is added as a flat amount, not multiplied, and only while
                // UnisonUpCount is positive.
                if (0 < UnisonUpCount) {
                    // ユニゾンアップスキルの加算
                    unison += UnisonUpRate;
                }

                LeaderSkill leaderSkill = stageInfo.LeaderSkill;
                // Every affected slot whose effect is Unity multiplies in, so two such slots
                // stack. IsAffectedLeaderSkill must not be longer than the leader skill's Effect
                // and EffectParam arrays.
                for(int i = 0; i < IsAffectedLeaderSkill.Length; i++) {
                    if (IsAffectedLeaderSkill[i] && leaderSkill.Effect[i] == (int)Const.LeaderSkillType.Unity) {
                        unison *= leaderSkill.EffectParam[i];
                    }
                }

                return (int)unison;
            }
            set
            {
                mUnison = value;
            }
        }

        /// <summary>攻撃力（強化値込み）</summary>
        public float AttackStrengthened
        {
            get
            {
                // The base is truncated to int before scaling and the product is truncated again,
                // so the float result is always whole. Example: 55.7 at rate 1.2 gives 55 × 1.2 =
                // 66.
                int basepowerForCalc = (int)mAttack;

                return (int)(basepowerForCalc * mAttackRate);
            }
        }

        /// <summary>防御力（強化値込み）</summary>
        public float DefenceStrengthened
        {
            get
            {
                // Same double truncation as AttackStrengthened, using the defense rate.
                int basepowerForCalc = (int)mDefence;

                return (int)(basepowerForCalc * mDefenseRate);
            }
        }

        /// <summary>回復力（強化値込み）</summary>
        public override float Recover
        {
            get
            {
                // Unlike attack, the base keeps its fraction and only the product is truncated;
                // the setter stores the unscaled base.
                float basepowerForCalc = mRecover;

                return (int)(basepowerForCalc * mRecoverRate);
            }
            set
            {
                mRecover = value;
            }
        }

        /// <summary>体力最大値（強化値込み）</summary>
        public override int MaxHp
        {
            get
            {
                // The getter scales and the setter stores the raw value, so reading after a set
                // returns the scaled value: set 1000 at rate 1.1 and read back 1100.
                int basepowerForCalc = mMaxHp;

                return (int)(basepowerForCalc * mHitpointRate);
            }
            set
            {
                mMaxHp = value;
            }
        }

        /// <summary>スピード（強化値込み）</summary>
        public float AgilityStrengthened
        {
            get
            {
                float basepowerForCalc = mAgility;

                // Divides by the rate instead of multiplying and keeps the fraction: base 10 at
                // rate 1.25 gives 8.
                return basepowerForCalc / mAgilityRate;
            }
        }

        /// <summary>ブレイクゲージ最大値（強化値込み）</summary>
        public override int MaxVitality
        {
            get
            {
                // Same pattern as MaxHp: the getter scales and the setter stores the raw value.
                int basepowerForCalc = mMaxVitality;

                return (int)(basepowerForCalc * mVitalityRate);
            }
            set
            {
                mMaxVitality = value;
            }
        }

        /// <summary>出撃コスト</summary>
        public int SortieCost
        {
            get
            {
                BattleMainScene main = BattleMainScene.Instance;
                StageInfo stageInfo = main.Context.StageInfo;

                // Half cost applies first, then each affected Cost leader effect, with truncation
                // after every step: 15 at rate 0.5 gives 7, then × 0.8 gives 5.
                int sortieCost = mSortieCost;

                // ハーフコスト状態なら半減
                if (0 < main.HarfCostCount) {
                    sortieCost = (int)(sortieCost * main.HarfCostRate);
                }

                LeaderSkill leaderSkill = stageInfo.LeaderSkill;
                for(int i = 0; i < IsAffectedLeaderSkill.Length; i++) {
                    if (IsAffectedLeaderSkill[i] && leaderSkill.Effect[i] == (int)Const.LeaderSkillType.Cost) {
                        sortieCost = (int)(sortieCost * leaderSkill.EffectParam[i]);
                    }
                }

                return sortieCost;

            }
            set
            {
                mSortieCost = value;
            }
        }
		
		/// <summary>
		/// Drops references to clips, textures and the animator, and disposes the special skill
		/// before the base class cleans up. SpecialSkill is set to null, so a second call skips it.
		/// </summary>
		public override void Dispose()
		{
			VoiceSortieClip  = null;
			VoiceFinishClip  = null;
			VoiceDeathClip   = null;
			VoiceEscapeClip  = null;
			VoiceUnisonClip  = null;
			VoiceSpecialSkillClip = null;
			SkillCutinAnimator = null;
			PanelIcon	     = null;
			UnisonCutInImage = null;
			if (SpecialSkill != null) { SpecialSkill.Dispose(); SpecialSkill = null; }
			base.Dispose();
		}

        
        /// <summary>パワーアップコスト計算</summary>
        public int GetStrengtheningCost(int index)
        {
            // Only the half-cost state lowers this cost; the leader skill Cost effects that
            // SortieCost applies are not used here. index must lie within StrengtheningCostList.
            BattleMainScene main = BattleMainScene.Instance;
            int strengtheningCost;
            if (0 < main.HarfCostCount)
            {
                strengtheningCost = StrengtheningCostList[index];
                // ハーフコスト状態なら半減
                strengtheningCost = (int)(strengtheningCost * main.HarfCostRate);    
                return strengtheningCost;
            }
            return StrengtheningCostList[index];
        }

        /// <summary>倍率値を再計算する</summary>
        private void CalcRate(int level)
        {
            MstBattleCharaStrengthen[] mbcsList = mMstBattleCharaStrengthen;

            mAgilityRate = (float)mbcsList[level].mbcs_agility_rate / 100.0f;
            mAttackRate = (float)mbcsList[level].mbcs_attack_rate / 100.0f;
            mDefenseRate = (float)mbcsList[level].mbcs_defense_rate / 100.0f;
            mHitpointRate = (float)mbcsList[level].mbcs_hitpoint_rate / 100.0f;
            mRecoverRate = (float)mbcsList[level].mbcs_recover_rate / 100.0f;
            mUnisonRate = (float)mbcsList[level].mbcs_unison_rate / 100.0f;
            mVitalityRate = (float)mbcsList[level].mbcs_vitality_rate / 100.0f;
        }
        
        /// <summary>プレイヤーキャラの被弾</summary>
        public int Attacked(EnemyStatus from, PlayerStatus player, float attackRate = 1.0f)
        {
            BattleMainScene main = BattleMainScene.Instance;
            StageInfo stageInfo = main.Context.StageInfo;

            float bonus = 1.0f;
            // ATTR_BUFF_TBL is read with this character's Attribute as the row. An attacker
            // attribute matching the Strong column gives the strong bonus, a match in the Weak
            // column gives the weak bonus, and anything else leaves 1.0.
            if (Const.ATTR_BUFF_TBL[Attribute, (int)Const.AttrCapability.Strong] == from.Attribute) {
                bonus = Const.ATTR_BONUS_STRONG;
            } else if (Const.ATTR_BUFF_TBL[Attribute, (int)Const.AttrCapability.Weak] == from.Attribute) {
                bonus = Const.ATTR_BONUS_WEAK;
            }
            float demage = (from.Attack * bonus * attackRate);

            float defense = DefenceStrengthened;

            LeaderSkill leaderSkill = stageInfo.LeaderSkill;
            // Defense leader effects come from player's flags, not this instance's, so the caller
            // chooses whose flags count.
            for(int i=0, len=player.IsAffectedLeaderSkill.Length; i < len; i++) {
                if (player.IsAffectedLeaderSkill[i] && leaderSkill.Effect[i] == (int)Const.LeaderSkillType.Defense) {
                    defense *= leaderSkill.EffectParam[i];
                }
            }

            // While an item tablet is in use, defense is multiplied by TabletStatusUpValue.
            if (main.IsUsingItemTablet)
            {
				defense *= main.TabletStatusUpValue;
            }

			// Integer Random.Range excludes its upper bound, so the spread is -19 to 19.
			int rdamage = UnityEngine.Random.Range(-19, 20);
			// Example: attack 100 with no bonus against defense 200 gives 100 - 40 = 60, then 41
			// to 79 after the random spread. Results at or below 0 become 1, so a hit always deals
			// at least 1.
			float fdamage = demage - defense / 5.0f + rdamage;
			if (fdamage <= 0) { fdamage = 1; }

            // The same truncated amount lowers Hp and raises Vitality.
            Hp -= (int)fdamage;
            Vitality += (int)fdamage;
            if (Hp <= 0)
            {
                // When bit 0 of MaskFunction is set, the character is left at 1 Hp instead of 0.
                if ( (main.MaskFunction & 1u) == 0 ) {
					Hp = 0;
				} else {
					Hp = 1;
				}
            }
			
			// Returns the damage actually applied, after the minimum of 1.
			return (int)fdamage;
        }
    }
}
