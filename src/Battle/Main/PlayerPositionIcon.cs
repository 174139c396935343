/*
 * Places the player marker on the same header bar, mapping the scene's CurrentPosition onto the
 * span between "StartPosition" and "EndPosition" plus a 0.035 offset. StartListening polls every
 * frame. While IsMoveForward is set, it starts one tween forward by DecreasedMoveDistance. While
 * IsMoveReverse is set, it starts one tween back to CurrentPosition. Otherwise it follows
 * CurrentPosition when the field enemy's status is 1 or 2, or 7 during CONTINUE. Clearing both
 * flags lets the tweens start again.
 */
using System;
using UniRx;
using UnityEngine;

namespace Battle.Main
{
	public class PlayerPositionIcon : BattleMainListener
	{
		protected float mMinPosition;

		protected float mMaxPosition;

		protected bool mIsMoveForward;

		protected bool mIsMoveReverse;

		protected float mMoveRange;

		protected CompositeDisposable mEventResources = new CompositeDisposable();

		public bool IsMoveForward
		{
			get
			{
				return mIsMoveForward;
			}
			set
			{
				mIsMoveForward = value;
			}
		}

		public bool IsMoveReverse
		{
			get
			{
				return mIsMoveReverse;
			}
			set
			{
				mIsMoveReverse = value;
			}
		}

		public IDisposable StartListening()
		{
			BattleMainScene main = BattleMainScene.Instance;
			mMinPosition = GameObject.Find("StartPosition").gameObject.transform.position.x;
			mMaxPosition = GameObject.Find("EndPosition").gameObject.transform.position.x;
			// Kept in a field so that SetCenterPosition can reuse it.
			mMoveRange = (mMaxPosition - mMinPosition) / main.WayLength;
			base.transform.position = new Vector2(mMinPosition + main.CurrentPosition * mMoveRange + 0.035f, base.transform.position.y);
			UISprite sprite = GetComponent<UISprite>();
			sprite.MakePixelPerfect();
			sprite.depth = 150;
			// Depth ends at 151, one above the enemy markers' base of 150, so the player marker
			// draws over them.
			sprite.depth++;
			// Shared by the forward and reverse branches, so only one tween starts until both
			// flags are cleared.
			bool prevMoveFlag = false;
			IDisposable disposable = Observable.EveryUpdate().Select((long _) => main.FieldEnemy).Subscribe(delegate(EnemyStatus enemy)
			{
				if (enemy != null)
				{
					int status = enemy.Status;
					if (mIsMoveForward)
					{
						if (!prevMoveFlag)
						{
							prevMoveFlag = true;
							Vector3 position = base.transform.position;
							// A clamped forward step from the current x: with a range of 0.02 and
							// a DecreasedMoveDistance of 10, the marker moves 0.2 to the right.
							float value = position.x + mMoveRange * main.DecreasedMoveDistance;
							if (mMaxPosition < value)
							{
								value = mMaxPosition;
							}
							iTween.MoveTo(base.gameObject, iTween.Hash("x", value, "y", base.transform.position.y, "time", 5.25f, "oncomplete", "MoveReset", "oncompletetarget", base.gameObject));
						}
					}
					else if (status == 1 || status == 2 || (status == 7 && main.GameStatus == BattleMainScene.GameState.CONTINUE))
					{
						float value = mMinPosition + main.CurrentPosition * mMoveRange + 0.035f;
						if (mMaxPosition < value)
						{
							value = mMaxPosition;
						}
						base.transform.position = new Vector3(value, base.transform.position.y);
					}
				}
				// This runs even when there is no field enemy; its target is CurrentPosition plus
				// the offset, with no clamp.
				if (mIsMoveReverse && !prevMoveFlag)
				{
					prevMoveFlag = true;
					float x = mMinPosition + 0.035f + main.CurrentPosition * mMoveRange;
					iTween.MoveTo(base.gameObject, iTween.Hash("x", x, "y", base.transform.position.y, "time", 5.25f, "oncomplete", "MoveReset", "oncompletetarget", base.gameObject));
				}
				if (!mIsMoveForward && !mIsMoveReverse)
				{
					prevMoveFlag = false;
				}
			});
			return disposable.AddTo(mEventResources);
		}

		public void SetCenterPosition()
		{
			BattleMainScene main = BattleMainScene.Instance;
			float center = (mMinPosition + mMaxPosition) / 2f;
			// Moves instantly to the middle of the bar, shifted right by CharacterLowestDistance
			// way units.
			iTween.MoveTo(base.gameObject, iTween.Hash("x", center + main.CharacterLowestDistance * mMoveRange, "y", base.transform.position.y, "time", 0f, "oncomplete", "MoveReset", "oncompletetarget", base.gameObject));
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
	}
}
