/*
 * Places one enemy's marker on a header bar whose ends are the x positions of the "StartPosition"
 * and "EndPosition" objects, mapping way positions onto that span. StartListening reads EnemyId
 * and IsBoss once, to choose the sprite, the depth and the start position, so both must be set
 * before it runs. After that it polls every frame. The marker flagged IsFirstEnemy follows the
 * field enemy's status: on a change to status 7 it starts a forward tween and a scale pulse that
 * ExpansionEnd reverses. Every other marker tracks its own enemy's position. The subscription
 * lives in one disposable collection that is released on destroy.
 */
using System;
using UniRx;
using UnityEngine;

namespace Battle.Main
{
	public class EnemyPositionIcon : BattleMainListener
	{
		/// <summary>
		/// Stays -1 until assigned, and StartListening uses it as an index into EnemyStatusList, so
		/// it must hold a valid index before that call.
		/// </summary>
		protected int mEnemyId = -1;

		protected float mMinPosition;

		protected float mMaxPosition;

		protected bool mIsFirstEnemy;

		protected bool mIsBoss;

		protected TweenScale tweenScale;

		protected CompositeDisposable mEventResources = new CompositeDisposable();

		public bool IsFirstEnemy
		{
			get
			{
				return mIsFirstEnemy;
			}
			set
			{
				mIsFirstEnemy = value;
			}
		}

		public int EnemyId
		{
			get
			{
				return mEnemyId;
			}
			set
			{
				mEnemyId = value;
			}
		}

		public bool IsBoss
		{
			set
			{
				mIsBoss = value;
			}
		}

		public IDisposable StartListening()
		{
			BattleMainScene main = BattleMainScene.Instance;
			mMinPosition = GameObject.Find("StartPosition").gameObject.transform.position.x;
			mMaxPosition = GameObject.Find("EndPosition").gameObject.transform.position.x;
			UISprite sprite = GetComponent<UISprite>();
			if (mIsBoss)
			{
				sprite.spriteName = "battle_header_enemyposition_boss_off";
			}
			else
			{
				sprite.spriteName = "battle_header_enemyposition_off";
			}
			sprite.MakePixelPerfect();
			// Depth starts at 150 and drops by the enemy id, so enemy 0 draws at 150 and enemy 3
			// at 147, which keeps lower ids in front.
			sprite.depth = 150;
			sprite.depth -= mEnemyId;
			// The marker stays hidden until the polling below finds a field enemy or the game
			// leaves WAIT.
			sprite.alpha = 0f;
			// World units per unit of way length: ends at -1 and 1 with a WayLength of 100 give
			// 0.02, so a position of 50 maps to x = 0.
			float moveRange = (mMaxPosition - mMinPosition) / main.WayLength;
			int prevStatus = -1;
			base.transform.position = new Vector3(mMinPosition + moveRange * main.EnemyStatusList[mEnemyId].CurrentPosition, base.transform.position.y);
			// Each frame this reads the scene's current field enemy, whichever enemy that is, and
			// passes it to the handler below.
			IDisposable disposable = Observable.EveryUpdate().Select((long _) => main.FieldEnemy).Subscribe(delegate(EnemyStatus enemy)
			{
				if (mIsFirstEnemy)
				{
					if (enemy != null)
					{
						if (sprite.alpha < 1f)
						{
							sprite.alpha = 1f;
						}
						// Switches the "off" sprite to its lit counterpart only once, and keeps
						// the boss or normal choice made at start.
						if (sprite.spriteName == "battle_header_enemyposition_off")
						{
							sprite.spriteName = "battle_header_enemyposition";
						}
						else if (sprite.spriteName == "battle_header_enemyposition_boss_off")
						{
							sprite.spriteName = "battle_header_enemyposition_boss";
						}
						int status = enemy.Status;
						if (status == 7 && main.GameStatus != BattleMainScene.GameState.CONTINUE)
						{
							// Comparing with prevStatus starts the tween only on the frame the
							// status becomes 7, not on every frame it stays there.
							if (prevStatus != status)
							{
								Vector3 position = base.transform.position;
								// Moves on by DecreasedMoveDistance way units from the current x,
								// clamped to the end of the bar.
								float value = position.x + moveRange * main.DecreasedMoveDistance;
								if (mMaxPosition < value)
								{
									value = mMaxPosition;
								}
								iTween.MoveTo(base.gameObject, iTween.Hash("x", value, "y", base.transform.position.y, "time", 6f, "oncomplete", "MoveReset", "oncompletetarget", base.gameObject));
								// Grows the marker to double size over 1.5 s; ExpansionEnd, set as
								// the finish callback, shrinks it back.
								tweenScale = TweenScale.Begin(base.gameObject, 1.5f, new Vector3(2f, 2f, 1f));
								tweenScale.style = UITweener.Style.Once;
								tweenScale.ignoreTimeScale = false;
								EventDelegate.Set(tweenScale.onFinished, ExpansionEnd);
							}
						}
						else if (status == 1 || status == 2 || main.GameStatus == BattleMainScene.GameState.CONTINUE || status == 7 || main.GameStatus == BattleMainScene.GameState.ENEMY_SORTIE)
						{
							// Snaps to the scene's CurrentPosition, not to this enemy's own stored
							// position, clamped to the end of the bar.
							float value = mMinPosition + moveRange * main.CurrentPosition;
							if (mMaxPosition < value)
							{
								value = mMaxPosition;
							}
							base.transform.position = new Vector3(value, base.transform.position.y);
						}
						// Recorded after both branches so that the next frame compares against
						// this frame's status.
						prevStatus = enemy.Status;
					}
				}
				else
				{
					// Markers that are not first follow their own enemy's stored position every
					// frame, with no clamp.
					float x = mMinPosition + moveRange * main.EnemyStatusList[mEnemyId].CurrentPosition;
					base.transform.position = new Vector3(x, base.transform.position.y);
					if (sprite.alpha < 1f && (main.FieldEnemy != null || main.GameStatus != BattleMainScene.GameState.WAIT))
					{
						sprite.alpha = 1f;
					}
				}
			});
			// Adding it to mEventResources ties its disposal to OnDestroy.
			return disposable.AddTo(mEventResources);
		}

		/// <summary>
		/// Jumps instantly (time 0) to the middle of the bar.
		/// </summary>
		public void SetCenterPosition()
		{
			float center = (mMinPosition + mMaxPosition) / 2f;
			iTween.MoveTo(base.gameObject, iTween.Hash("x", center, "y", base.transform.position.y, "time", 0f, "oncomplete", "MoveReset", "oncompletetarget", base.gameObject));
		}

		public override void OnDestroy()
		{
			UnityEngine.Object.Destroy(base.gameObject);
			mEventResources.Dispose();
		}

		/// <summary>
		/// Named as iTween's oncomplete target; it does nothing.
		/// </summary>
		protected void MoveReset()
		{
		}

		/// <summary>
		/// Runs when the expansion tween finishes and scales the marker back to 1 over 1.5 s.
		/// </summary>
		public void ExpansionEnd()
		{
			tweenScale = TweenScale.Begin(base.gameObject, 1.5f, new Vector3(1f, 1f, 1f));
			tweenScale.style = UITweener.Style.Once;
			tweenScale.ignoreTimeScale = false;
		}
	}
}
