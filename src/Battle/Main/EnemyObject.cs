/*
 * Drives one battle enemy as a state machine keyed by BattleStatus, and applies its attacks to the
 * players on the field. StartListening must be called first: it binds the enemy's EnemyStatus, the
 * motion names and the state handlers, and builds the weighted attack table. It then registers a
 * callback that handles forced death and move attacks, applies any pending state change, and runs
 * the current state's handler. The state handlers read mAnimStartTime and animation clip length to
 * decide when to call ChangeState or FourceChangeState. Attack is called separately with a chosen
 * EnemyAttack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Logic;
using UniLinq;
using UniRx;

namespace Battle.Main
{
	public class EnemyObject : BattleObject
	{
		/// <summary>
		/// プレイヤー達の深度基準値
		/// </summary>
		protected const int CHARACTER_DEPTH_BASE = 160;

		/// <summary>
		/// Aliases share numeric values with the main states, so they resolve to the same entries
		/// in the motion-name and handler arrays. Those arrays are indexed by these values (0 to
		/// 8).
		/// </summary>
		public enum BattleStatus
		{
			UNKNOWN = -1,		// 状態不明
			SORTIE = 0,			// 登場
			WAIT = 1,			// 圧迫
			ATTACK = 2,			// 攻撃
			SPECIAL_ATTACK = 3,	// 必殺技
			STUN = 4,			// 怯み
			DEAD = 5,			// 死亡
			MOVE_ATTACK = 6,	// 移動攻撃
			MOVE = 7,			// 移動
			MOVE_REVERSE = 8,	// 移動引き戻り
			// BattleMainScene と PlayerObject が使う名前
			STN = STUN,				// 怯み
			VITALITY = STUN,		// ブレイク
			DAMAGE = STUN,			// 連撃崩し
			ATTACK_READY = MOVE_ATTACK,	// 移動攻撃
			JUMP = MOVE,			// 移動
			RUN = DEAD,				// 撃破
			WALK = WAIT,			// 圧迫（前進）
		}
		
		/// <summary>
		/// 場所リスト
		/// </summary>
		protected static readonly short[] PLACE_LIST = new short[] { 0, 1, 2, 3, 4, 5 };

		/// <summary>
		/// Same EnemyStatus instance as in BattleMainScene.EnemyStatusList, so changes made here
		/// are seen by the scene.
		/// </summary>
		protected EnemyStatus mEnemyStatus;
		/// <summary>
		/// Each slot holds an index into EnemyAttackList, repeated Ratio times, so a uniform pick
		/// over the slots gives a weighted choice of attack.
		/// </summary>
		protected byte[] mAttackLotteryTbl;		// 行動選択テーブル
		protected int mAttackLotteryTblLength;	// 行動選択テーブル数
		protected EnemyAttack mEnemyAttack;		// 敵攻撃データ
		protected float mWaitTime;				// 待機時間	
		protected float mWaitStartTime;			// 待機時間計測用開始時間
		protected bool mLockAnimation;			// アニメーションの進行をロックする

		#region プロパティ
		/// <summary>
		/// アニメーションの進行をロックするかどうか
		/// </summary>
		public bool LockAnimation { set { mLockAnimation = value; } }

		/// <summary>
		/// 敵の攻撃情報を取得
		/// </summary>
		public EnemyAttack EnemyAttack { get { return mEnemyAttack; } }
		#endregion

		public void StartListening (int enemyId, BattleObject controller, BattleStatus initState)
		{
			BattleMainScene main = BattleMainScene.Instance;
			var enemy = mEnemyStatus = main.EnemyStatusList[enemyId];

			mId = enemy.Id;
			UpdateDepth (CHARACTER_DEPTH_BASE);
			
			Initialize ((int)initState, enemy, controller);
			// Entry order must match the BattleStatus values. The ATTACK slot's name is unused,
			// because an attack takes its motion from the EnemyAttack picked by the lottery.
			SetMotionKeyNameList (new string[]{ enemy.MotionSortie, enemy.MotionWait, string.Empty, string.Empty, enemy.MotionStun, enemy.MotionDie, "MoveAttack", "MoveStart", "MoveReverse" });

			// ATTACK and SPECIAL_ATTACK share one handler.
			SetStateDelegateList (new System.Action<BattleMainScene, bool>[] { 
				StateSotieDelegate, 
				StateWaitDelegate, 
				StateAttackDelegate,
				StateAttackDelegate, 
				StateStunDelegate,
				StateDeadDelegate,
				StateMoveAttackDelegate,
				StateMoveDelegate,
				StateMoveReverseDelegate
			});

			int currentIndex = 0;
			int attackLen = enemy.EnemyAttackList.Count;
			// Table size is the sum of all Ratio values. For example, ratios 3 and 1 give
			// [0,0,0,1], so attack 0 is picked three times in four.
			mAttackLotteryTbl = new byte[enemy.EnemyAttackList.Select<EnemyAttack, int>(i => i.Ratio).Sum()];
			mAttackLotteryTblLength = mAttackLotteryTbl.Length;
			for (int i = 0; i < attackLen; i++) {
				var attackInfo = enemy.EnemyAttackList[i];
				short divRatio = attackInfo.Ratio;
				for (int k = 0; k < divRatio; k++) {
					// Indexes are stored as bytes.
					mAttackLotteryTbl[currentIndex + k] = (byte)i;
				}
				currentIndex += attackInfo.Ratio;
			}

			// The callback reads mStatus, mNextStatus and mCanChangeStatus, which the state
			// handlers and the base class's ChangeState and FourceChangeState write.
			StartListening ((main) => {
				// While locked, nothing below runs: no move-attack request, no death check, no
				// state change. The sortie handler sets this lock once its clip ends.
				if (mLockAnimation) {
					return;
				}

				// A full move gauge requests a move attack only when the enemy is alive and no
				// skill chain or enemy jump is running.
				if (0f < enemy.Hp 
				    && !main.IsExecSkillChain 
				    && !main.IsSkillChainAttacking
				    && !main.IsJumpingEnemy 
				    && Const.MOVE_POINT_MAX <= enemy.MovePoint) 
				{
					main.RequestMoveAttack();
				}

				string motionKey = string.Empty;
				bool isChangeStateNow = false;

				// The death check is skipped while actions are locked. Whether a kill is allowed
				// depends on a bit in MaskFunction. When that bit is set, the enemy is held at 1
				// HP instead.
				if (enemy.Hp <= 0f && mStatus != (int)BattleStatus.DEAD && !main.IsLockAction) {
					if ((main.MaskFunction & 128u) == 0u) {
						FourceChangeState((int)BattleStatus.DEAD);
					} else {
						// 殺さない設定の時には仕方ないので体力回復
						enemy.Hp = 1;
					}
				}

				// プレイヤー操作中の時は行動パターンそのものが遅れる
				if (main.GameStatus != BattleMainScene.GameState.ON_GAME || enemy.Status != 1 || main.IsJumpingEnemy || main.IsLockAction) {
					// Adding the frame time to LastAttackTime keeps Time.time minus LastAttackTime
					// from growing. The Agility wait in StateWaitDelegate is therefore paused for
					// as long as these conditions hold.
					enemy.LastAttackTime += Time.deltaTime;
				}

				// A pending state is applied only after a handler sets mCanChangeStatus. The flag
				// is cleared here, so each request switches state once.
				if (mCanChangeStatus && mNextStatus != mStatus) {
					enemy.Status = mStatus = mNextStatus;
					mCanChangeStatus = false;
					isChangeStateNow = true;

					if (mStatus == (int)BattleStatus.ATTACK) {
						// 攻撃の場合ランダムに選択
						int numdex = UnityEngine.Random.Range (0, mAttackLotteryTblLength);
						var attackInfo = mEnemyAttack = enemy.EnemyAttackList[mAttackLotteryTbl[numdex]];
						// The drawn table value is written back into the shared EnemyAttack object
						// as its AttackId.
						mEnemyAttack.AttackId = mAttackLotteryTbl[numdex];
						motionKey = attackInfo.Motion;
					} else {
						motionKey = mKeyNameList[mStatus];
					}

					mAnimator.SetTrigger(motionKey);
					// Every handler measures clip progress from this time.
					mAnimStartTime = UnityEngine.Time.time;
				}

				// The handler gets true only on the call where the state changed, and uses it to
				// run its one-time setup.
				mStateDelegateList[mStatus](main, isChangeStateNow);
			});
		}

		#region 攻撃処理
		/// <summary>
		/// 攻撃
		/// </summary>
		public void Attack(EnemyAttack enemyAttack)
		{
			var main = BattleMainScene.Instance;

			bool isShuffled = false;
			LeaderSkill leaderSkill = main.LeaderSkill;
			PlayerStatus[] fieldInfo = main.FieldInfo;
			List<PlayerStatus> fieldPlayers = main.FieldPlayers;
			EnemyStatus fieldEnemy = main.FieldEnemy;

			// A shuffle is tried only if a MaskFunction bit is clear, a 0 to 1 roll is at most
			// ShuffleRate, and actions are neither locked nor rotating.
			if ((main.MaskFunction & 16u) == 0u && UnityEngine.Random.Range (0f, 1f) <= enemyAttack.ShuffleRate && !main.IsLockAction && !main.IsRotating) {
				// シャッフルスキル
				var attackableList = enemyAttack.Direction.Where(dir => null != fieldInfo[dir]).ToArray();
				if (attackableList.Length > 0) {
					// プレイヤー交換対象位置
					var playerEntryPlaceList = PLACE_LIST.Where(i => null == fieldInfo[i]).Union(attackableList).OrderBy((i) => Guid.NewGuid()).ToList();

					Queue<short> queue = new Queue<short>(playerEntryPlaceList);

					Dictionary<short, short> shuffleReuest = new Dictionary<short, short>();
					foreach (short index in attackableList) {
						// If a slot draws itself, it returns that place to the back of the queue
						// and takes the next one. The resulting map from old place to new place
						// goes to RequestShuffle.
						short rand = queue.Dequeue();
						if (rand == index) {
							queue.Enqueue(rand);
							rand = queue.Dequeue();
						}
						shuffleReuest.Add(index, rand);
					}

					main.RequestShuffle(shuffleReuest);
					isShuffled = true;
				}
			}

			// 必殺スキルのため攻撃ダメージ無効
			if (main.IsSpecialSkillAttackSection) {
				// Here the flag only skips the vitality check below. Player.Attacked still
				// computes and applies the damage.
				isShuffled = true;
			}

			// 攻撃
			foreach (var pos in enemyAttack.Direction) {
				var player = fieldInfo[pos];
				var attackCount = enemyAttack.AttackCount;
				
				for (int i=0; i < attackCount; i++) {
					if (player != null) {
						var controller = (PlayerObject)player.Controller;
						
						// Damage for every hit is computed at once. Only the popups are spread
						// out, at i × 700 ms: 0, 700 and 1400 ms for three hits.
						var damage = player.Attacked(fieldEnemy, player, enemyAttack.AttackRate);
						
						Observable.Timer(TimeSpan.FromMilliseconds(i * 700))
							.Subscribe(_ => {
								if (null != controller) {
									DamagePopup damagePopup = main.DamagePopupManager.GetNextInstance();
									if (null != damagePopup) {
										damagePopup.Show(damage, player.Controller.gameObject, false);
									}
								}
							})
							.AddTo(mEventResources);

						if (0 < player.Hp && !isShuffled) {
							// 通常の攻撃0になると倒される
							int toLimit = player.MaxVitality;

							// For each leader-skill entry that affects this player with effect
							// code 9, the limit is multiplied by its parameter. For example,
							// MaxVitality 100 and parameter 1.5 give a limit of 150.
							for (int j = 0; j < player.IsAffectedLeaderSkill.Length; j++) {
								if (player.IsAffectedLeaderSkill[j]) {
									if (leaderSkill.Effect[j] == 9) {
										toLimit = (int)(toLimit * leaderSkill.EffectParam[j]);
									}
								}
							}

							if (toLimit <= player.Vitality) {
								// Reaching the limit resets vitality to 0 and stuns the player,
								// unless the player is already dead or stunned.
								player.Vitality = 0;
								player.LastAttackTime = Time.time;
								if (player.Status != (int)PlayerObject.BattleStatus.DEAD
								    && player.Status != (int)PlayerObject.BattleStatus.STUN)
								{
									controller.FourceChangeState((int)PlayerObject.BattleStatus.STUN);
								}
							}
						}
					}
				}
			}

			if (null != fieldEnemy && enemyAttack.IsSpcialAttack) {
				for (int i = 0; i < enemyAttack.SpecialAttack.Effect.Length; i++) {
					float param = enemyAttack.SpecialAttack.EffectParam[i];
					int effect = enemyAttack.SpecialAttack.Effect[i];

					// The array is indexed by the effect code, so codes 0 to 6 select these
					// actions in order. The param value is captured for each effect.
					Action[] spAttack = new Action[] 
					{
						() => {
							// 攻撃自身アップ
							fieldEnemy.Attack *= param;
							main.PlayParamFluctuateEffect(fieldEnemy.Controller, param > 1f ? "AttackUp" : "AttackDown");
						},
						() => {
							// 防御自身アップ
							fieldEnemy.Defence *= param;
							main.PlayParamFluctuateEffect(fieldEnemy.Controller, param > 1f ? "DefenseUp" : "DefenseDown");
						},
						() => {
							// 素早さをアップ
							fieldEnemy.Agility /= param;
							main.PlayParamFluctuateEffect(fieldEnemy.Controller, param > 1f ? "AttackSpeedUp" : "AttackSpeedDown");
						},
						() => {
							// 相手攻撃ダウン
							fieldPlayers.ForEach(p => { 
								p.Attack *= param; 
								main.PlayParamFluctuateEffect(p.Controller, "AttackDown"); 
							});
						},
						() => {
							// 相手防御ダウン
							fieldPlayers.ForEach(p => {
								p.Defence *= param;
								main.PlayParamFluctuateEffect(p.Controller, "DefenseDown");
							});
						},
						() => {
							// 相手素早さダウン
							fieldPlayers.ForEach(p => {
								p.Agility /= param;
								main.PlayParamFluctuateEffect(p.Controller, "AttackSpeedDown");
							});
						},
						() => {
							// HP回復
							fieldEnemy.Hp += fieldEnemy.MaxHp * param;
							main.PlayParamFluctuateEffect(fieldEnemy.Controller, "HpUp");
							if (fieldEnemy.MaxHp < fieldEnemy.Hp) {
								fieldEnemy.Hp = fieldEnemy.MaxHp;
							}
						}
					};

					spAttack[effect]();
				}
			}
		}
		#endregion

		#region 状態処理
		/// <summary>
		/// 登場
		/// </summary>
		protected void StateSotieDelegate (BattleMainScene main, bool isChangeState)
		{
			if (!isChangeState) {
				var currentAnimInfo = mAnimator.GetCurrentAnimatorStateInfo (0);
				float clipTime = currentAnimInfo.length;
				// Ends the sortie once the clip has played for longer than its length. Setting
				// mLockAnimation then stops the listener callback until LockAnimation is set from
				// outside.
				if (clipTime < Time.time - mAnimStartTime) {
					mCharacterStatus.LastAttackTime = Time.time;
					ChangeState ((int)BattleStatus.WAIT);
					mCanChangeStatus = true;
					mLockAnimation = true;
				}
			}
		}

		/// <summary>
		/// 待機
		/// </summary>
		protected void StateWaitDelegate (BattleMainScene main, bool isChangeState)
		{
			// Scroll speed 0 while actions are locked, otherwise 1.
			if (main.IsLockAction) {
				main.Ground.SetScrollSpeed (0, true);
			} else {
				main.Ground.SetScrollSpeed (1, true);
			}

			var enemyInfo = mEnemyStatus;

			// ロックゲージが溜まり、ゲームが進行中かつプレイヤー操作中ではない時
			// プレイヤーが立っている時
			if ( 0 < main.FieldPlayers.Count 
				&& !main.IsTutorialLock
				&& !main.IsExecEnemyMove
			    && enemyInfo.Agility <= (Time.time - enemyInfo.LastAttackTime)
			    && main.GameStatus == BattleMainScene.GameState.ON_GAME
				&& !main.IsLockAction
			) {
				ChangeState ((int)BattleStatus.ATTACK);
				mCanChangeStatus = true;
			}
		}

		/// <summary>
		/// 攻撃
		/// </summary>
		protected void StateAttackDelegate (BattleMainScene main, bool isChangeState)
		{
			main.Ground.SetScrollSpeed (1, true);

			// 攻撃に行くフレームに入った時
			if (isChangeState) {
				// Attacks that can shuffle play their own sound instead of the usual attack voice.
				if (0f < mEnemyAttack.ShuffleRate) {
					SoundManager.Play(SoundID.SE_0028, false, 2);
				} else {
					PlayAttackStartSound();
				}

				main.SetAttributeToPlayer (mEnemyStatus, mEnemyAttack, false);
				SetEnemyAttackHitSound (mEnemyAttack);
			} else {
				var enemyInfo = mEnemyStatus;

				var currentAnimInfo = mAnimator.GetCurrentAnimatorStateInfo (0);
				float clipTime = currentAnimInfo.length;
				// 攻撃が終わったっぽい時
				if (clipTime < Time.time - mAnimStartTime) {
					enemyInfo.LastAttackTime = Time.time;
					// 連続で攻撃だった時は圧迫に戻す
					if (mNextStatus == (int)BattleStatus.ATTACK && mStatus == (int)BattleStatus.ATTACK
						|| mNextStatus == (int)BattleStatus.SPECIAL_ATTACK && mStatus == (int)BattleStatus.SPECIAL_ATTACK) 
					{
						ChangeState ((int)BattleStatus.WAIT);
					}
					mCanChangeStatus = true;
				}
			}
		}

		/// <summary>
		/// ダメージ
		/// </summary>
		protected void StateStunDelegate (BattleMainScene main, bool isChangeState)
		{
			// ダメージ時は止まる
			main.Ground.SetScrollSpeed (0, true);
			
			if (!isChangeState) {
				// Stun lasts Const.STUN_TIME seconds from its start, then a WAIT is forced.
				if (Const.STUN_TIME < Time.time - mAnimStartTime) {
					FourceChangeState ((int)BattleStatus.WAIT);
				}
			}
		}

		/// <summary>
		/// 死亡
		/// </summary>
		protected void StateDeadDelegate (BattleMainScene main, bool isChangeState)
		{
			if (isChangeState) {
				// Only when the last enemy in the list dies: a MaskFunction bit is set and time
				// slows to 0.2, unless a character is being dragged.
				if (main.CurrentEnemyIndex + 1 == main.EnemyStatusList.Count()) {
					// ボスリザルト演出
					main.MaskFunction |= 256u;
					main.IsBossDeadSlow = true;
					if (!main.IsDraggingCharacter) {
						Time.timeScale = 0.2f;
					}
				}

				// 背景の動きも止める
				main.Ground.SetScrollSpeed (0, true);

				// 操作をブロックする
				main.IsBlockUI = true;
				main.FieldEnemy.AttributeAnimator.gameObject.SetActive (false);
				main.ClearFieldEnemyInfo ();
				main.EnemyDropItemRank = mEnemyStatus.DropItemRank;

				SoundManager.Play(SoundID.SE_0037, false, 2);
				
				// The object is destroyed three seconds after death so the death motion and sound
				// can finish.
				Observable.Timer(TimeSpan.FromSeconds(3))
					.Subscribe(t => {
						main.ClearCurrentEnemyObject();
						Destroy (this.gameObject);
					})
					.AddTo(mEventResources);
			}
		}

		/// <summary>
		/// 移動攻撃
		/// </summary>
		protected void StateMoveAttackDelegate (BattleMainScene main, bool isChangeState)
		{
			if (isChangeState) {
				main.Ground.SetScrollSpeed (0, true);
				// Passing null leaves IsStrongDamageSound false in SetEnemyAttackHitSound.
				main.SetAttributeToPlayer (mEnemyStatus, null, true);
				SetEnemyAttackHitSound (mEnemyAttack);
			} else {
				var currentAnimInfo = mAnimator.GetCurrentAnimatorStateInfo (0);
				float clipTime = currentAnimInfo.length;
				// 移動演出が終わったっぽい時
				if (clipTime < Time.time - mAnimStartTime) {
					// When the move-attack clip ends, the enemy goes to MOVE and the scene applies
					// MoveStun.
					FourceChangeState((int)BattleStatus.MOVE);
					mCanChangeStatus = true;
					main.MoveStun();
				}
			}
		}

		/// <summary>
		/// 移動
		/// </summary>
		protected void StateMoveDelegate (BattleMainScene main, bool isChangeState)
		{
			if (isChangeState) {
				SoundManager.Play(SoundID.SE_0027, false, 2);
			} else {
				var enemyInfo = mEnemyStatus;
				
				var currentAnimInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
				float clipTime = currentAnimInfo.length;
				// 移動が終わったっぽい時
				if (clipTime < Time.time - mAnimStartTime) {
					enemyInfo.LastAttackTime = Time.time;
					FourceChangeState((int)BattleStatus.WAIT);
					mCanChangeStatus = true;
					// Clears the jump state through SetEnemyJumpState(false). MoveEnd instead sets
					// IsJumpingEnemy directly.
					main.SetEnemyJumpState(false);
				}
			}
		}

		protected void StateMoveReverseDelegate (BattleMainScene main, bool isChangeState)
		{
			if (!isChangeState) {
				var currentAnimInfo = mAnimator.GetCurrentAnimatorStateInfo (0);
				float clipTime = currentAnimInfo.length;
				if (clipTime < Time.time - mAnimStartTime) {
					mCharacterStatus.LastAttackTime = Time.time;
					ChangeState ((int)BattleStatus.WAIT);
					mCanChangeStatus = true;
				}
			}
		}

		/// <summary>
		/// Ends a move from outside: it resets the attack timer, forces WAIT and clears the scene's
		/// enemy-jump flag.
		/// </summary>
		public void MoveEnd ()
		{
			var enemyInfo = mEnemyStatus;
			
			enemyInfo.LastAttackTime = Time.time;
			FourceChangeState((int)BattleStatus.WAIT);
			mCanChangeStatus = true;
			var main = BattleMainScene.Instance;
			main.IsJumpingEnemy = false;
		}

		#endregion

		public void PlayAttackStartSound ()
		{
			// 全員範囲攻撃の場合は特殊な声
			if (mEnemyAttack.Direction.Length == 6) {
				SoundManager.Play(SoundID.SE_0026, true, 2);
			} else {
				SoundManager.Play(SoundID.SE_0025, true, 2);
			}
		}

		protected void SetEnemyAttackHitSound (EnemyAttack attackInfo)
		{
			// 全員範囲攻撃はガキン音にする
			mEnemyStatus.IsStrongDamageSound = attackInfo != null && attackInfo.Direction.Length == 6;
		}
	}
}
