/*
 * Runs a supporter's single appearance as a three-step state machine: it enters (SORTIE), uses its
 * special skill on the field enemy (ATTACK), then leaves (RETURN) and destroys itself. Initialize
 * leaves the object in UNKNOWN with SORTIE queued. The listener switches status only after a
 * delegate has set mCanChangeStatus, and on each switch it triggers the new motion and records its
 * start time. Each delegate waits for the current animator state's length before queueing the next
 * step, and nothing runs unless the game is ON_GAME.
 */
using System;
using UnityEngine;

namespace Battle.Main
{
    //バトル中のサポーターの推移
    public class SuppoterObject : BattleObject
    {
        /// <summary>
        /// The values index the three motion keys and the three delegates from StartListening, in
        /// the same order.
        /// </summary>
        public enum BattleStatus
        {
            UNKNOWN = -1,
            SORTIE = 0,  //出撃中
            ATTACK = 1,  //特殊攻撃
            RETURN = 2,  //撤退
        }

        //--------------------------
        //可変の値
        //--------------------------
        //サポーター情報
        protected SupporterStatus mSupporterInfo;

        //野手位置
        protected int mPositionId;

        //守備位置のゲームオブジェクト名
        protected readonly string[] CIRCLE_NAMES = new string[]
	    {
	        "0_Behind",
	        "1_Side",
	        "2_Front",
	        "3_Front",
	        "4_Side",
	        "5_Behind"
	    };

        //守備位置のデフォルトDepth値
        protected readonly int[] CHARACTER_DEPTH_BASE = new int[]
	    {
	        0,
	        40,
	        120,
	        200,
	        240,
	        80
	    };

        //---------------------------
        //プロパティ
        //---------------------------
        public Animator Animator
        {
            get { return mAnimator; }
        }

        //初期化
        protected override void Initialize(int initStatus, CommonStatus status, BattleObject controller)
        {
            // After the base setup, the status is marked off field and UNKNOWN with SORTIE queued,
            // so the listener's first switch is into SORTIE.
            base.Initialize(initStatus, status, controller);

            status.IsOnField = false;
            status.Status = -1;
            mStatus = (int)BattleStatus.UNKNOWN;
            mNextStatus = (int)BattleStatus.SORTIE;
        }

        //リスニング
        public void StartListening(int initMotionId, int positionId, BattleObject controller)
        {
            // The supporter's data comes from the scene context, not the player list. The position
            // id is stored both here and on the status, and the depth comes from the slot table.
            SupporterStatus player = mSupporterInfo = BattleMainScene.Instance.Context.SupporterStatus;
            Initialize(initMotionId, player, controller);

            player.PositionId = mPositionId = positionId;
            UpdateDepth(CHARACTER_DEPTH_BASE[positionId]);

            // The SORTIE and ATTACK keys have {0} placeholders, filled with the position id and
            // the special skill's level respectively.
            SetMotionKeyNameList(new string[]{
			    "SupportIn{0}",
			    "SpAttack{0}",
			    "SupportOut",
		    });

            SetStateDelegateList(new Action<BattleMainScene, bool>[]{
			    new Action<BattleMainScene, bool>(StateSortieDelegate),  //出撃
			    new Action<BattleMainScene, bool>(StateAttackDelegate),  //特殊攻撃
			    new Action<BattleMainScene, bool>(StateReturnDelegate),  //撤退
		    });

            //---------------------------
            //リスナーにメソッド追加
            //---------------------------
            StartListening((BattleMainScene main) =>
            {
                if (main.GameStatus == BattleMainScene.GameState.ON_GAME)
                {
                    bool isInitialized = false;

                    //遷移可能状態で同じモーションへの遷移指示がない場合
                    if (mCanChangeStatus && mNextStatus != mStatus)
                    {
                        // The status is mirrored into the supporter status, and the new state's
                        // delegate is told on this pass that its status has just started.
                        player.Status = mStatus = mNextStatus;
                        mCanChangeStatus = false;
                        isInitialized = true;
                        if (mStatus == (int)BattleStatus.SORTIE)
                        {
                            mAnimator.SetTrigger(GetMotionKeyName(mNextStatus, mPositionId));
                        }
                        else if (mStatus == (int)BattleStatus.ATTACK)
                        {
                            mAnimator.SetTrigger(GetMotionKeyName(mNextStatus, player.SpecialSkill.Level));
                        }
                        else
                        {
                            mAnimator.SetTrigger(mKeyNameList[mNextStatus]);
                        }

                        mAnimStartTime = Time.time;
                    }

                    // mStatus must hold a valid index into the delegate list by this point.
                    mStateDelegateList[mStatus](main, isInitialized);
                }
            });
        }

        //---------------------------------
        //状態遷移:出撃
        //---------------------------------
        protected void StateSortieDelegate(BattleMainScene main, bool isChangeState)
        {
            if (!isChangeState)
            {
                float time = Time.time;
                var state = mAnimator.GetCurrentAnimatorStateInfo(0);
                float stateTime = state.length;

                if (stateTime < time - mAnimStartTime)
                {
                    // ATTACK is queued only if nothing else was requested since SORTIE started.
                    if (mNextStatus == (int)BattleStatus.SORTIE)
                    {
                        ChangeState((int)BattleStatus.ATTACK);
                    }
                    mCanChangeStatus = true;
                }
            }
        }

        //---------------------------------
        //状態遷移:特殊攻撃
        //---------------------------------
        protected void StateAttackDelegate(BattleMainScene main, bool isChangeState)
        {
            if (isChangeState)
            {
                // On entry only the attack sound plays; the skill reaches the enemy at the end of
                // the motion.
                SoundManager.Play(SoundID.SE_0030, false, 2);
            }
            else
            {
                float time = Time.time;
                var state = mAnimator.GetCurrentAnimatorStateInfo(0);
                float stateTime = state.length;
                
                if (stateTime < time - mAnimStartTime)
                {
                    // When the motion ends, the skill is applied only if an enemy is still on the
                    // field, and RETURN is queued only if nothing else was requested.
                    if (main.FieldEnemy != null)
                    {
                        main.SpecialSkillToEnemy(mSupporterInfo);
                    }
                    if (mNextStatus == (int)BattleStatus.ATTACK)
                    {
                        ChangeState((int)BattleStatus.RETURN);
                    }
                    mCanChangeStatus = true;
                }
            }
        }

        //---------------------------------
        //状態遷移:撤退
        //---------------------------------
        protected void StateReturnDelegate(BattleMainScene main, bool isChangeState)
        {
            if (isChangeState)
            {
            }
            else
            {
                float time = Time.time;
                var state = mAnimator.GetCurrentAnimatorStateInfo(0);
                float stateTime = state.length;

                if (stateTime < time - mAnimStartTime)
                {
                    // When the exit motion ends, the scene's OnSpecialSkill callback runs if one
                    // is set, and IsSupporterSkillInvoking is cleared before the object destroys
                    // itself.
                    if (mNextStatus == (int)BattleStatus.RETURN)
                    {
                        if (main.OnSpecialSkill != null)
                        {
                            main.OnSpecialSkill();
                        }
                        main.IsSupporterSkillInvoking = false;
                        Destroy(gameObject);
                    }
                    mCanChangeStatus = true;
                }
            }
        }
    }
}
