/*
 * Drives one player character on the battle field as a state machine. BattleStatus values index a
 * motion-key list and a delegate list that StartListening registers. The registered callback
 * applies leader and supporter HP effects, handles death, picks up a queued status change and then
 * runs the delegate for the current status. Delegates queue the next status with ChangeState and
 * set mCanChangeStatus when a motion ends. MoveToStandPosition and MoveToPanel move the object
 * with tweens that finish in MoveReset, ShuffleToStandPosition hands the move to the shuffle
 * delegate, and Attack applies a hit to the field enemy.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Battle.Main
{
    public class PlayerObject : BattleObject
    {
        /// <summary>
        /// The values index both lists built in StartListening, so those arrays must follow this
        /// numbering. ROTATE (7) reuses the wait motion and the wait delegate, and the last three
        /// members are aliases that share values with other members.
        /// </summary>
        public enum BattleStatus
        {
            UNKNOWN = -1,
            SORTIE = 0,  //出撃中
            WAIT = 1,  //出撃中、待機状態
            ATTACK = 2,  //Keyによる通常攻撃
            SPECIAL_SKILL = 3,  //Keyによる特殊攻撃
            COOP_ATACK = 4,  //協力攻撃
            STUN = 5,  //感電
            SHUFFLE = 6,  //シャッフル
            ROTATE = 7,  //回転
            DEAD = 8,  //死亡    
            MOVE = 9,
            MOVE_REVERSE_START = 10,
            MOVE_REVERSE_END = 11,
            // BattleMainScene が使う名前
            RUN = MOVE_REVERSE_START,  //引き戻り
            STUN_TO_LIVE = STUN,  //移動攻撃を受けて感電
            STUN_TO_DEAD = DEAD,  //移動攻撃で死亡
        }

        //--------------------------
        //可変の値
        //--------------------------
        //野手位置
        protected int mPositionId;

        //プレイ状態
        protected PlayerStatus mPlayerStatus;

        //待機モーション再生化が
        protected bool mIsFourceWait;

        //動き終えてるか否か
        protected bool mMoveEnd;

        //回転中か否か
        protected bool mRotating;

        //位置シャッフル先位置
        protected GameObject mShuffleTargetPosition;

        //高さ
        protected float mHeight;

        //処理時間
        protected float mTime;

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

        //位置交換時の移動用値
        protected Vector3 mShuffleVec = new Vector3();

        //ゲームオブジェクト移動用値
        protected Vector3 mMovingPos = new Vector3();

        //---------------------------
        //プロパティ
        //---------------------------
        public Animator Animator
        {
            get { return mAnimator; }
        }

        public PlayerStatus PlayerStatus
        {
            get { return mPlayerStatus; }
        }

        //リスニング
        public void StartListening(int playerId, int initMotionId, int positionId, BattleObject controller)
        {
            // Binds the shared PlayerStatus from the scene's list and sets the depth for the
            // position slot; for example, slot 3 gets a base depth of 200.
            PlayerStatus player = mPlayerStatus = BattleMainScene.Instance.PlayerStatusList[playerId];
            player.PositionId = positionId;
            UpdateDepth(CHARACTER_DEPTH_BASE[positionId]);
            
            mId = playerId;
            mPositionId = positionId;

            Initialize(initMotionId, player, controller);
            // The entries follow BattleStatus order; the shuffle entry keeps a {0} placeholder for
            // GetMotionKeyName to fill.
            SetMotionKeyNameList(new string[]{
			    player.MotionSortie,
			    player.MotionWait,
			    player.MotionAttack,
			    player.MotionSpecialAttack,
			    player.MotionUnisonAttack,
			    player.MotionStun,
			    "Shuffle{0}",
			    player.MotionWait,
			    player.MotionDie,
                "MoveStart",
                "MoveReverseStart",
                "MoveReverseEnd"
		    });

            // One delegate per BattleStatus value. Each listener pass calls the one for the
            // current status, with isChangeState true only on the pass where that status began.
            SetStateDelegateList(new Action<BattleMainScene, bool>[]{
			    new Action<BattleMainScene, bool>(StateSotieDelegate),  //出撃
			    new Action<BattleMainScene, bool>(StateWaitDelegate),  //待機
			    new Action<BattleMainScene, bool>(StateAttackDelegate),  //攻撃
			    new Action<BattleMainScene, bool>(StateSpecialSkillDelegate),  //特殊攻撃
			    new Action<BattleMainScene, bool>(StateSkillChainDelegate),  //スキルチェイン
			    new Action<BattleMainScene, bool>(StateStunDelegate),  //感電
			    new Action<BattleMainScene, bool>(StateShuffleDelegate),  //シャッフル中
			    new Action<BattleMainScene, bool>(StateWaitDelegate),  //シャッフル終了後   
			    new Action<BattleMainScene, bool>(StateDeadDelegate),  //死亡
                new Action<BattleMainScene, bool>(StateMoveDelegate), //移動
                new Action<BattleMainScene, bool>(StateMoveReverseStartDelegate), //移動反転(開始)
                new Action<BattleMainScene, bool>(StateMoveReverseEndDelegate)  //移動反転(終了)
		    });

            //---------------------------
            //リスナーにメソッド追加
            //---------------------------
            StartListening((BattleMainScene main) =>
            {
                // Skill effects and the unison timer run only while the game is ON_GAME; the death
                // handling and transition code below run in any game status.
                if (main.GameStatus == BattleMainScene.GameState.ON_GAME)
                {
                    //鼓舞
                    StageInfo st = main.Context.StageInfo;
                    LeaderSkill leader = st.LeaderSkill;

                    //HPが変化してたら再チェック
                    if(player.Hp != player.PrevHp)
                    {
                        int i;
                        int count;
                        // HP conditions are rechecked only when Hp changed since the last pass. A
                        // Cond value of 0 compares the HP fraction with CondParam: for example, Hp
                        // 300 of MaxHp 1000 gives 0.3, which sets the flag when CondParam is 0.5.
                        for (i = 0, count = leader.Cond.Count(); i < count; i++)
                        {
                            //残りHP条件
                            if (leader.Cond[i] == 0)
                            {
                                // Hp is a float, so this division keeps the fraction rather than
                                // truncating as integer division would.
                                if ((player.Hp / player.MaxHp) <= leader.CondParam[i])
                                {
                                    player.IsAffectedLeaderSkill[i] = true;
                                }
                                else
                                {
                                    player.IsAffectedLeaderSkill[i] = false;
                                }
                            }
                        }

                        // Supporter skills use the same condition layout but write their own flag
                        // array.
                        if (st.SupporterSkill != null)
                        {
                            LeaderSkill support = st.SupporterSkill;
                            for (i = 0, count = support.Cond.Count(); i < count; i++)
                            {
                                //残りHP条件
                                if (support.Cond[i] == 0)
                                {
                                    if ((player.Hp / player.MaxHp) <= support.CondParam[i])
                                    {
                                        player.IsAffectedSupporterSkill[i] = true;
                                    }
                                    else
                                    {
                                        player.IsAffectedSupporterSkill[i] = false;
                                    }
                                }
                            }
                        }
                    }
                    // Recording Hp here means the condition loops above run again only after the
                    // next change to Hp.
                    player.PrevHp = player.Hp;

                    //リーダースキル効果
                    int j;
                    int end;
                    // Effect 0 multiplies MaxHp and Hp by EffectParam once, when the condition
                    // turns true, and divides them back when it turns false; the
                    // IsHpIncreasingLeaderSkill flag keeps the scaling from repeating on every
                    // pass. Example: MaxHp 1000, Hp 400 and a parameter of 1.5 give 1500 and 600,
                    // and the reverse gives 1000 and 400. The loop runs over Cond's length but
                    // also indexes Effect, EffectParam and the flag array.
                    for (j = 0, end = leader.Cond.Count(); j < end; j++)
                    {
                        //スキルの効果が体力調整の場合
                        switch (leader.Effect[j])
                        {
                            case 0:

                                //条件を満たし、上昇させるフラグが立っておらず、サポータースキルじゃなかった場合はHPを倍に
                                if (player.IsAffectedLeaderSkill[j] == true && player.IsHpIncreasingLeaderSkill == false)
                                {
                                    player.MaxHp = (int)(player.MaxHp * leader.EffectParam[j]);
                                    player.Hp = (int)(player.Hp * leader.EffectParam[j]);
                                    player.IsHpIncreasingLeaderSkill = true;
                                }

                                if (player.IsAffectedLeaderSkill[j] == false && player.IsHpIncreasingLeaderSkill == true)
                                {
                                    player.MaxHp = (int)(player.MaxHp / leader.EffectParam[j]);
                                    player.Hp = (int)(player.Hp / leader.EffectParam[j]);
                                    player.IsHpIncreasingLeaderSkill = false;
                                }

                                break;
                            default:
                                break;
                        }
                    }

                    //サポータースキル効果
                    if (st.SupporterSkill != null)
                    {
                        LeaderSkill support = st.SupporterSkill;
                        int j2;
                        int end2;
                        // Supporter entries with effect 0 get the same scale-and-restore, tracked
                        // by their own flag, so leader and supporter scaling apply independently
                        // of each other.
                        for (j2 = 0, end2 = support.Cond.Count(); j2 < end2; j2++)
                        {
                            switch (support.Effect[j2])
                            {
                                case 0:

                                    //条件を満たし、上昇させるフラグが立っておらず、リーダーが上昇させていなかった場合はHPを倍に
                                    if (player.IsAffectedSupporterSkill[j2] == true && player.IsHpIncreasingSupporterSkill == false)
                                    {
                                        player.MaxHp = (int)(player.MaxHp * support.EffectParam[j2]);
                                        player.Hp = (int)(player.Hp * support.EffectParam[j2]);
                                        player.IsHpIncreasingSupporterSkill = true;
                                    }

                                    if (player.IsAffectedSupporterSkill[j2] == false && player.IsHpIncreasingSupporterSkill == true)
                                    {
                                        player.MaxHp = (int)(player.MaxHp / support.EffectParam[j2]);
                                        player.Hp = (int)(player.Hp / support.EffectParam[j2]);
                                        player.IsHpIncreasingSupporterSkill = false;
                                    }

                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    //ユニゾンアップ時間を減らしていく
                    if (!main.IsLockUpPoint && player.UnisonUpCount > 0)
                    {
                        // The unison-up time counts down by frame time and pauses while
                        // IsLockUpPoint is set.
                        player.UnisonUpCount -= Time.deltaTime;

                        //ゼロ以下になったら各数値を初期化
                        if (player.UnisonUpCount < 0)
                        {
                            // When the time runs out, both the count and the rate return to 0 and
                            // the scene recomputes its unison values.
                            player.UnisonUpCount = 0;
                            player.UnisonUpRate = 0;
                            main.UpdateUnisonParams();
                        }
                    }
                }

                //HPが0になったら死亡モードへ
                bool isInitialized = false;
                // Death takes two passes. A character that is not in WAIT is first forced into
                // WAIT, and only a later pass made in WAIT forces DEAD. The DEAD check stops this
                // from repeating, and IsLockAction postpones it.
                if (player.Hp <= 0 && mStatus != (int)BattleStatus.DEAD && !main.IsLockAction)
                {
                    if (mStatus != (int)BattleStatus.WAIT)
                    {
                        FourceChangeState((int)BattleStatus.WAIT);

                    }
                    else
                    {
                        FourceChangeState((int)BattleStatus.DEAD);
                    }
                }
                #region 声を出す猶予を与えるために微妙に待つ処理
                // Moving LastAttackTime forward by the frame time keeps Time.time - LastAttackTime
                // unchanged, so the attack interval checked in StateWaitDelegate does not advance
                // outside play, outside WAIT, during an enemy jump or while actions are locked.
                if (main.GameStatus != BattleMainScene.GameState.ON_GAME
 || player.Status != (int)BattleStatus.WAIT
 || main.IsJumpingEnemy
 || main.IsLockAction
 )
                    player.LastAttackTime += Time.deltaTime;
                #endregion

                //遷移可能状態で同じモーションへの遷移指示がない場合
                if (mCanChangeStatus && mNextStatus != mStatus && !mRotating)
                {
                    bool can = false;

                    //待機中ならすぐ動作を行う
                    if (mNextStatus == (int)BattleStatus.WAIT ||
                        mNextStatus == (int)BattleStatus.SORTIE ||
                        mNextStatus == (int)BattleStatus.DEAD ||
                        mNextStatus == (int)BattleStatus.MOVE_REVERSE_START ||
                        mNextStatus == (int)BattleStatus.MOVE_REVERSE_END)
                    {
                        can = true;
                    }
                    else
                    {
                        if (main.FieldEnemy != null)
                        {
                            //攻撃中状態で命令が入った場合
                            //※次モーションに移行可能状態になった時点(全ての攻撃モーションに設定している)で状態変更命令をチェックする
                            can = true;
                        }
                    }

                    if (can)
                    {
                        // The new status is mirrored into PlayerStatus.Status. Clearing
                        // mCanChangeStatus makes the next switch wait until the new state's
                        // delegate sets the flag again.
                        player.Status = mStatus = mNextStatus;
                        mCanChangeStatus = false;
                        isInitialized = true;
                        // WAIT and SHUFFLE motions are keyed by position id, SPECIAL_SKILL by the
                        // special skill's level, and every other status uses its plain key.
                        if (mStatus == (int)BattleStatus.WAIT || mStatus == (int)BattleStatus.SHUFFLE)
                        {
                            mAnimator.SetTrigger(GetMotionKeyName(mNextStatus, mPositionId));
                        }
                        else if (mStatus == (int)BattleStatus.SPECIAL_SKILL)
                        {
                            mAnimator.SetTrigger(GetMotionKeyName(mNextStatus, player.SpecialSkill.Level));
                        }
                        else
                        {
                            mAnimator.SetTrigger(mKeyNameList[mNextStatus]);
                        }

                        // The delegates measure against this start time to detect the end of the
                        // motion.
                        mAnimStartTime = Time.time;
                    }
                }
                // mStatus must hold a valid index into the delegate list by this point.
                mStateDelegateList[mStatus](main, isInitialized);
            });
        }

        /// <summary>
        /// 指定したポジションまで移動
        /// </summary>
        /// <param name="positionId"></param>
        public void MoveToStandPosition(int positionId)
        {
            // With mMoveEnd false and mRotating true, the listener and the wait delegate make no
            // transitions until MoveReset runs at the end of the tween.
            mMoveEnd = false;
            mRotating = true;

            FourceChangeState((int)BattleStatus.ROTATE);

            // Targets are found by name, so position 2 looks for "2_StandingPosition", and that
            // object must exist in the scene.
            string positionName = String.Format("{0}_StandingPosition", positionId);
            GameObject targetPosition = GameObject.Find(positionName);

            if (mStatus != (int)BattleStatus.DEAD)
            {
                // The animator is put into the position's wait motion and then disabled, so only
                // the 0.5 s tween moves the object; MoveReset turns the animator back on.
                mAnimator.SetTrigger(string.Format("Wait{0}", positionId));
                mAnimator.enabled = false;
                this.transform.parent = targetPosition.transform;
                iTween.MoveTo(this.gameObject, iTween.Hash("x", targetPosition.transform.position.x, "y", targetPosition.transform.position.y, "time", 0.5f, "oncomplete", "MoveReset", "oncompletetarget", this.gameObject));
            }
            else
            {
                // A dead character is neither reparented nor tweened; only its animator update
                // mode changes.
                mAnimator.updateMode = AnimatorUpdateMode.AnimatePhysics;
            }

            // The circle for the new slot is told which character now stands on it, and the depth
            // follows the slot.
            GameObject.Find(CIRCLE_NAMES[positionId]).GetComponent<StandingPosition>().RenewCharacterObject((PlayerObject)CharacterStatus.Controller);

            mPositionId = positionId;
            UpdateDepth(CHARACTER_DEPTH_BASE[positionId]);
        }

        /// <summary>
        /// 指定したポジションまで移動(シャッフル)
        /// </summary>
        /// <param name="positionId"></param>
        public void ShuffleToStandPosition(int positionId)
        {
            FourceChangeState((int)BattleStatus.SHUFFLE);

            string positionName = String.Format("{0}_StandingPosition", positionId);
            // No tween runs here. The shuffle delegate reads this target to arc the object over
            // and to reparent it at the end.
            mShuffleTargetPosition = GameObject.Find(positionName);

            GameObject.Find(CIRCLE_NAMES[positionId]).GetComponent<StandingPosition>().RenewCharacterObject((PlayerObject)CharacterStatus.Controller);

            //待機ガードタイムを再セットする
            mPositionId = positionId;
            PlayerStatus.PositionId = positionId;
            UpdateDepth(CHARACTER_DEPTH_BASE[positionId]);

            // Resetting this timestamp makes the wait interval count from the shuffle.
            mCharacterStatus.LastAttackTime = Time.time;
        }

        //情報をクリアし、指定したパネル位置まで移動
        public void MoveToPanel(GameObject panelObj)
        {
            // Turns off animation, disposes the event resources and adds a UIPanel at depth 150
            // for the object. A 0.3 s tween then carries the object to the panel, and MoveReset
            // runs when it completes.
            mMoveEnd = false;
            mAnimator.enabled = false;
            mEventResources.Dispose();
            this.gameObject.AddComponent<UIPanel>().depth = 150;

            iTween.MoveTo(this.gameObject, iTween.Hash("x", panelObj.transform.position.x, "y", panelObj.transform.position.y, "time", 0.3f, "oncomplete", "MoveReset", "oncompletetarget", this.gameObject));
        }

        //移動終了判定
        public bool GetMoveEnd()
        {
            // The flag is consumed when read, so only the first call after a finished move returns
            // true.
            if (mMoveEnd)
            {
                mMoveEnd = false;
                return true;
            }
            return false;
        }

        //回転中かどうか判定
        public bool GetIsRotating()
        {
            return mRotating;
        }

        //攻撃
        public void Attack(int id, bool isChainAttack)
        {
            BattleMainScene main = BattleMainScene.Instance;
            SaveInfos save = main.SaveInfos;
            EnemyStatus enemy = main.FieldEnemy;

            // Hits are ignored while no enemy is on the field, while the enemy moves and while it
            // jumps.
            if (enemy != null && !main.IsExecEnemyMove && !main.IsJumpingEnemy)
            {
                EnemyObject controller = (EnemyObject)enemy.Controller;

                //通常攻撃
                float attackRate = 1.0f;
                if (isChainAttack)
                {
                    attackRate = Const.CHAIN_ATTACK_RATE;
                }

                // Attacked lowers the enemy's Hp and raises its Vitality by the returned damage.
                int damage = enemy.Attacked(main.PlayerStatusList[id], enemy, attackRate);

                // The popup pool can return null, in which case no number is shown; the last
                // argument is true only when AttackAttrCompatibility equals 2.
                DamagePopup d = main.DamagePopupManager.GetNextInstance();
                if (null != d)
                {
                    d.Show(damage, main.DamagePopRoot[mPlayerStatus.PositionId], mPlayerStatus.AttackAttrCompatibility == 2);
                }

                if (save.MaxDamage < damage)
                {
                    save.MaxDamage = damage;
                }

                //残りのHPが0以下のときは走行状態に変更
                if (0 < enemy.Hp)
                {
                    //ひるむ処理
                    if (enemy.MaxVitality <= enemy.Vitality)
                    {
                        enemy.Vitality = 0;
                        enemy.LastAttackTime = Time.time;
                        controller.FourceChangeState((int)EnemyObject.BattleStatus.STN);
                    }
                }
                else
                {
                    // While bit 128u of MaskFunction is clear, the kill stands: the attacker is
                    // marked for the last-hit voice and the enemy is forced into RUN. While that
                    // bit is set, the enemy is held at 1 Hp. When bit 1u is set, Attacked already
                    // leaves Hp at 1, so this branch is not reached.
                    if ((main.MaskFunction & 128u) == 0)
                    {
                        //撃破
                        main.LastAttackVoice[id] = true;
                        controller.FourceChangeState((int)EnemyObject.BattleStatus.RUN);
                    }
                    else
                    {
                        enemy.Hp = 1;
                    }
                }
            }
        }

        //---------------------------------
        //状態遷移:出撃
        //---------------------------------
        protected void StateSotieDelegate(BattleMainScene main, bool isChangeState)
        {
            if (!isChangeState)
            {
                float time = Time.time;
                var state = mAnimator.GetCurrentAnimatorStateInfo(0);
                float stateTime = state.length;

                // Once the sortie motion's length has passed, the wait timer starts, WAIT is
                // queued, transitions are allowed again and the sortie voice plays.
                if (stateTime < time - mAnimStartTime)
                {
                    mCharacterStatus.LastAttackTime = time;
                    ChangeState((int)BattleStatus.WAIT);
                    mCanChangeStatus = true;
                    main.PlayVoice(mPlayerStatus.VoiceSortieClip);
                }
            }
        }

        //---------------------------------
        //状態遷移:待機
        //---------------------------------
        protected void StateWaitDelegate(BattleMainScene main, bool isChangeState)
        {
            // Attacks are queued only during play and never while rotating or under the tutorial
            // lock.
            if (main.GameStatus == BattleMainScene.GameState.ON_GAME && !mRotating && !main.IsTutorialLock)
            {
                PlayerStatus player = mPlayerStatus;

                //鼓舞
                float interval = player.AgilityStrengthened;
                StageInfo st = BattleMainScene.Instance.Context.StageInfo;
                LeaderSkill leader = st.LeaderSkill;
                int i;
                int count;
                // The interval starts at the strengthened agility and is divided by the parameter
                // of each active effect-5 entry; for example, 2.0 with a parameter of 1.25 gives
                // 1.6 seconds between attacks.
                for (i = 0, count = player.IsAffectedLeaderSkill.Length; i < count; i++)
                {
                    //素早さ上昇効果
                    if (player.IsAffectedLeaderSkill[i] == true && leader.Effect[i] == 5)
                    {
                        interval /= leader.EffectParam[i];
                    }
                }

                //攻撃処理
                EnemyStatus enemy = main.FieldEnemy;
                if (enemy != null)
                {
                    // While IsSkipChangeAction is set, no attack is queued on this pass.
                    if (main.IsSkipChangeAction)
                    {
                        return;
                    }

                    //インターバルを経過していて敵が死んでいなく、ロック中でなかったら次状態へ
                    if (interval <= Time.time - player.LastAttackTime &&
                        0 < enemy.Hp &&
                        !main.IsLockAction &&
                        !main.IsJumpingEnemy)
                    {
                        // ATTACK is queued once the interval has passed since LastAttackTime,
                        // provided the enemy is alive and the scene is neither locked nor
                        // mid-jump.
                        ChangeState((int)BattleStatus.ATTACK);
                        mCanChangeStatus = true;
                    }
                }
            }
        }

        //---------------------------------
        //状態遷移:攻撃
        //---------------------------------
        protected void StateAttackDelegate(BattleMainScene main, bool isChangeState)
        {
            if (isChangeState)
            {
                // On entry, the scene applies this player's attribute to the enemy and the attack
                // sound plays.
                if (main.FieldEnemy != null)
                {
                    main.SetAttributeToEnemy(mPlayerStatus);
                    SoundManager.Play(SoundID.SE_0030, true, 2);
                }
            }
            else
            {
                float time = Time.time;
                PlayerStatus player = mPlayerStatus;

                var state = mAnimator.GetCurrentAnimatorStateInfo(0);
                float stateTime = state.length;

                // After the motion's length has passed, the wait timer restarts. WAIT is queued
                // only if no other status was requested in the meantime, and mCanChangeStatus lets
                // the listener make the switch.
                if (stateTime < time - mAnimStartTime && !mRotating)
                {
                    player.LastAttackTime = time;
                    if (mNextStatus == (int)BattleStatus.ATTACK)
                    {
                        ChangeState((int)BattleStatus.WAIT);
                    }
                    mCanChangeStatus = true;
                }
            }
        }

        //---------------------------------
        //状態遷移:特殊攻撃
        //---------------------------------
        protected void StateSpecialSkillDelegate(BattleMainScene main, bool isChangeState)
        {
            if (isChangeState)
            {
                if (main.FieldEnemy != null)
                {
                    main.SetAttributeToEnemy(mPlayerStatus);
                }
            }
            else
            {
                float time = Time.time;
                PlayerStatus player = mPlayerStatus;

                var state = mAnimator.GetCurrentAnimatorStateInfo(0);
                float stateTime = state.length;

                if (stateTime < time - mAnimStartTime && !mRotating)
                {
                    // The special skill reaches the enemy only when its motion ends. The strength
                    // level then resets to 0, and WAIT is queued whatever else was requested.
                    player.LastAttackTime = time;
                    if (main.FieldEnemy != null)
                    {
                        main.SpecialSkillToEnemy(mPlayerStatus);
                    }
                    player.StrengthLevel = 0;
                    ChangeState((int)BattleStatus.WAIT);
                    mCanChangeStatus = true;
                }
            }
        }

        //---------------------------------
        //状態遷移:スキルチェイン攻撃
        //---------------------------------
        protected void StateSkillChainDelegate(BattleMainScene main, bool isChangeState)
        {
            if (!isChangeState)
            {
                float time = Time.time;
                PlayerStatus player = mPlayerStatus;

                var state = mAnimator.GetCurrentAnimatorStateInfo(0);
                float stateTime = state.length;

                // A skill-chain motion returns to WAIT when it ends, and it restarts the wait
                // timer.
                if (stateTime < time - mAnimStartTime && !mRotating)
                {
                    player.LastAttackTime = time;

                    ChangeState((int)BattleStatus.WAIT);
                    mCanChangeStatus = true;
                }
            }
        }

        //---------------------------------
        //状態遷移:感電
        //---------------------------------
        protected void StateStunDelegate(BattleMainScene main, bool isChangeState)
        {
            if (!isChangeState)
            {
                //スタン終了条件を満たしていたら
                if (Const.STUN_TIME < (Time.time - mAnimStartTime))
                {
                    mCanChangeStatus = true;
                    PlayerStatus player = mPlayerStatus;
                    player.LastAttackTime = Time.time;

                    //次の状態が指示されていなければ
                    if (mNextStatus == (int)BattleStatus.STUN)
                    {
                        ChangeState((int)BattleStatus.WAIT);
                    }
                }
            }
        }

        //---------------------------------
        //状態遷移:移動 (スロット用)
        //---------------------------------
        protected void StateMoveDelegate(BattleMainScene main, bool isChangeState)
        {
            //アニメーション終了の監視
            if (!isChangeState)
            {
                var state = mAnimator.GetCurrentAnimatorStateInfo(0);
                float stateTime = state.length;
                // The move motion returns to WAIT once its state length has passed.
                if (stateTime < Time.time - mAnimStartTime)
                {
                    ChangeState((int)BattleStatus.WAIT);
                    mCanChangeStatus = true;
                }
            }
        }

        //---------------------------------
        //状態遷移:移動反転(開始) (スロット用)
        //---------------------------------
        protected void StateMoveReverseStartDelegate(BattleMainScene main, bool isChangeState)
        {
        }

        //---------------------------------
        //状態遷移:移動(終了) (スロット用)
        //---------------------------------
        protected void StateMoveReverseEndDelegate(BattleMainScene main, bool isChangeState)
        {
            //アニメーション終了の監視
            if (!isChangeState)
            {
                var state = mAnimator.GetCurrentAnimatorStateInfo(0);
                float stateTime = state.length;
                // The reverse-end motion also returns to WAIT once its state length has passed.
                if (stateTime < Time.time - mAnimStartTime)
                {
                    ChangeState((int)BattleStatus.WAIT);
                    mCanChangeStatus = true;
                }
            }
        }

        //---------------------------------
        //状態遷移:シャッフル
        //---------------------------------
        protected void StateShuffleDelegate(BattleMainScene main, bool isChangeState)
        {
            if (!isChangeState)
            {
                // The sine makes a single hop: with mTime 0.3 it is 0 at the start, 1 at 0.15 s
                // and 0 again at 0.3 s. The position moves linearly along mShuffleVec, and the hop
                // lifts y by up to mHeight.
                double rate = Math.Sin(Math.PI / mTime * (Time.time - mAnimStartTime));
                mMovingPos += mShuffleVec / mTime * Time.deltaTime;
                transform.position = new Vector3(mMovingPos.x, mMovingPos.y + (mHeight * (float)rate), mMovingPos.z);

                // Once mTime has passed, the object snaps to the target slot and is reparented
                // there. Transitions are allowed immediately, but WAIT is queued only after the
                // animator state length has also passed, so later passes repeat this block until
                // it does.
                if (mTime < Time.time - mAnimStartTime)
                {
                    transform.parent = mShuffleTargetPosition.transform;
                    mPlayerStatus.PositionId = mPositionId;
                    this.gameObject.transform.position = mShuffleTargetPosition.transform.position;
                    mCanChangeStatus = true;
                    mAnimator.updateMode = AnimatorUpdateMode.Normal;
                    var state = mAnimator.GetCurrentAnimatorStateInfo(0);
                    float stateTime = state.length;
                    if (stateTime < Time.time - mAnimStartTime)
                    {
                        ChangeState((int)BattleStatus.WAIT);
                    }
                }
            }
            else
            {
                // On entry the hop is set to 0.3 s with a peak of 0.3, the timer restarts and the
                // full offset to the target is stored. mMovingPos tracks the path without the hop
                // height.
                mAnimator.updateMode = AnimatorUpdateMode.AnimatePhysics;
                mTime = 0.3f;
                mHeight = 0.3f;
                mAnimStartTime = Time.time;
                mShuffleVec = new Vector3(mShuffleTargetPosition.transform.position.x - transform.position.x, mShuffleTargetPosition.transform.position.y - transform.position.y, mShuffleTargetPosition.transform.position.z - transform.position.z);
                mMovingPos = transform.position;
            }
        }

        //---------------------------------
        //状態遷移:死亡
        //---------------------------------
        protected void StateDeadDelegate(BattleMainScene main, bool isChangeState)
        {
            if (isChangeState)
            {
                // On entry the death sound and voice play, and the animator is re-enabled in case
                // a move had disabled it.
                SoundManager.Play(SoundID.SE_0037, false, 2);
                main.PlayVoice(mPlayerStatus.VoiceDeathClip);
                mAnimator.enabled = true;
                mAnimator.updateMode = AnimatorUpdateMode.AnimatePhysics;
            }
            else
            {
                var state = mAnimator.GetCurrentAnimatorStateInfo(0);
                float stateTime = state.length;

                // When the death motion ends, the strength level resets, the scene withdraws the
                // player with the long remaining sortie time and this object is destroyed.
                if (stateTime < Time.time - mAnimStartTime)
                {
                    //戦闘不能
                    mPlayerStatus.StrengthLevel = 0;
                    main.WithdrawalPlayer(mId, Const.SORTIE_REMAIN_TIME_LONG);
                    Destroy(gameObject);
                }
            }
        }

        //---------------------------------
        //移動終了時
        //---------------------------------
        protected void MoveReset()
        {
            // iTween calls this when a move tween completes. A shuffle is finished by its own
            // delegate, so nothing is done in that status.
            if (mStatus != (int)BattleStatus.SHUFFLE)
            {
                BattleMainScene main = BattleMainScene.Instance;

                mAnimator.speed = 1.0f;
                mRotating = false;
                // mMoveEnd is what GetMoveEnd reports, and the new LastAttackTime restarts the
                // wait timer.
                mMoveEnd = true;
                mAnimator.enabled = true;
                mAnimator.updateMode = AnimatorUpdateMode.Normal;
                mCharacterStatus.LastAttackTime = Time.time;

                if (mStatus != (int)BattleStatus.DEAD)
                {
                    if (mStatus == (int)BattleStatus.SORTIE)
                    {
                        SoundManager.Play(mPlayerStatus.VoiceSortieClip, true, 1);
                    }

                    // Unless a stun is pending, mStatus is set to a value other than WAIT (-1, or
                    // MOVE during an enemy jump). The listener then sees mNextStatus != mStatus
                    // and plays the wait motion again. Any stale stun trigger is cleared first.
                    if (mNextStatus != (int)BattleStatus.STUN)
                    {
                        if (!main.IsJumpingEnemy)
                        {
                            mStatus = -1;
                        }
                        else
                        {
                            mStatus = (int)BattleStatus.MOVE;
                        }
                        mAnimator.ResetTrigger(mPlayerStatus.MotionStun);
                        ChangeState((int)BattleStatus.WAIT);
                    }
                    else if (mStatus != (int)BattleStatus.STUN)
                    {
                        // A pending stun is entered unless the character is already stunned.
                        ChangeState((int)BattleStatus.STUN);
                    }

                    mCanChangeStatus = true;
                }
                // The stored position id is synced and the scene's rotation flag is cleared, even
                // for a dead character.
                mPlayerStatus.PositionId = mPositionId;
                main.IsRotating = false;
            }
        }
    }
}
