/*
 * Holds the stats and presentation assets that player, enemy and supporter characters share. Most
 * stats sit behind virtual properties over protected fields, so subclasses can override reads and
 * writes; Hp is a plain float property. Battle objects read and write these values on each pass,
 * and Dispose drops the asset references.
 */
using System;
using UnityEngine;

namespace Battle.Main
{
    public class CommonStatus
    {
        public bool IsPlayer;
        public int Id;
        public string Name;
        public int Level;
        public int Race;
        public int Attribute;

        //素早さ
        protected float mAgility;
        /// <summary>
        /// Each hit in EnemyStatus.Attacked adds its damage here, and PlayerObject.Attack compares
        /// the total with MaxVitality to trigger a stun.
        /// </summary>
        public int Vitality;
        protected int mMaxVitality = 0;
        protected float mAttack;
        protected float mDefence;
        protected float mRecover;
        private float mHp = 0;
        protected int mMaxHp;

        //文字列
        public string MotionSortie;
        public string MotionWait;
        public string MotionStun;
        public string MotionShuffle;
        public string MotionDie;

        public bool IsInsideStan;
        /// <summary>
        /// Holds a Time.time value; battle objects measure the time since it to pace attacks.
        /// </summary>
        public float LastAttackTime;
        public GameObject SDCharPrefab;
        public GameObject SkillCutinPrefab;
        public Texture2D FaceIcon;
        /// <summary>
        /// Back-reference to the object that drives this character; PlayerObject casts it to
        /// PlayerObject or EnemyObject.
        /// </summary>
        public BattleObject Controller;

        public bool IsOnField;
        /// <summary>
        /// Mirrors the owning battle object's current state index.
        /// </summary>
        public int Status;

        public CommonStatus()
        {
        }

        //プロパティ
        public virtual float Agility { get { return mAgility; } set { mAgility = value; } }

        public virtual int MaxVitality {
        get
        {
            return mMaxVitality;
        }
        set
        {
            mMaxVitality = value;
        }
    }

    public virtual float Attack { get { return mAttack; } set { mAttack = value; } }

    public virtual float Defence { get { return mDefence; } set { mDefence = value; } }

    public virtual float Recover { get { return mRecover; } set { mRecover = value; } }

    /// <summary>
    /// Stored as a float, but damage and skill scaling write whole values through int casts.
    /// </summary>
    public float Hp
    {
        get
        {
            return mHp;
        }
        set
        {
            mHp = value;
        }
    }

    public virtual int MaxHp { get { return mMaxHp; } set { mMaxHp = value; } }

    /// <summary>
    /// 解放
    /// </summary>
    public virtual void Dispose()
    {
        // Only the asset references are cleared; the stat values stay readable.
        SDCharPrefab = null;
        SkillCutinPrefab = null;
        FaceIcon = null;
    }
	}
}
