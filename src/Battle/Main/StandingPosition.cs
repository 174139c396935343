/*
 * A drop slot for a character, whose id is the digit that starts its GameObject's name.
 * OnDropedPanelItem creates the dropped player's prefab under OriginObject, links its animation
 * events to the scene and starts it with this id. Update fades the slot sprite toward TargetAlpha
 * and drives two tweens. One is the slot's own alpha, hidden while a character is dragged. The
 * other is MatchEffect's alpha, lit when the occupying or dragged player's MatchPosition entry for
 * this id is 1. During a jump, a reverse move or any state other than ON_GAME, the match effect is
 * hidden.
 */
using System;
using UniRx;
using UnityEngine;

namespace Battle.Main
{
	public class StandingPosition : MonoBehaviour
	{
		[SerializeField]
		public GameObject OriginObject;

		[SerializeField]
		public GameObject MatchEffect;

		protected int mId;

		protected PlayerObject mCharacterObject;

		protected float mTargetAlpha;

		protected UISprite mSprite;

		protected UISprite matchEffectSprite;

		protected UISprite mCanSortieSprite;

		protected TweenAlpha mMatchTweenAlpha;

		protected TweenAlpha mSortieTweenAlpha;

		protected Action<CharacterInfoPanel> mOnDropDelegate;

		public int Id
		{
			get
			{
				return mId;
			}
		}

		public float TargetAlpha
		{
			set
			{
				mTargetAlpha = value;
			}
		}

		public Action<CharacterInfoPanel> OnDrop
		{
			get
			{
				return mOnDropDelegate;
			}
			set
			{
				mOnDropDelegate = value;
			}
		}

		public void Awake()
		{
			mSprite = base.transform.GetComponent<UISprite>();
			// Only the first character of the name is parsed, so ids run from 0 to 9, and a name
			// that does not start with a digit throws.
			mId = int.Parse(base.transform.name.Substring(0, 1));
			GetComponent<Collider>().enabled = false;
			matchEffectSprite = MatchEffect.GetComponent<UISprite>();
		}

		public void OnDropedPanelItem(CharacterInfoPanel infoPanel)
		{
			BattleMainScene main = BattleMainScene.Instance;
			int playerListId = infoPanel.PlayerListId;
			int id = mId;
			PlayerStatus playerStatus = BattleMainScene.Instance.PlayerStatusList[playerListId];
			// NGUITools.AddChild parents the new instance under OriginObject; zeroing the local
			// position puts it on the slot.
			GameObject original = NGUITools.AddChild(OriginObject, playerStatus.SDCharPrefab);
			mCharacterObject = original.AddComponent<PlayerObject>();
			original.transform.localPosition = Vector3.zero;
			NGUITools.SetChildLayer(original.transform, LayerMask.NameToLayer("BattleMiddle"));
			AnimationEventDispather component = original.GetComponent<AnimationEventDispather>();
			if (null != component)
			{
				component.SetCallback(main.gameObject, main.PlayerAnimationEvent);
			}
			// Starts the character with its player list index, 0, this slot's id and the new
			// component itself.
			mCharacterObject.StartListening(playerListId, 0, id, mCharacterObject);
			// The drop callback runs only after the character exists.
			if (mOnDropDelegate != null)
			{
				mOnDropDelegate(infoPanel);
			}
		}

		/// <summary>
		/// Same setup for a support character, but the object is not stored in mCharacterObject, so
		/// OnWithdrawal and Update ignore it.
		/// </summary>
		public void AppearSupportCharacter(int positionId, SupporterStatus supporterInfo)
		{
			BattleMainScene main = BattleMainScene.Instance;
			SupporterStatus supporterStatus = supporterInfo;
			GameObject original = NGUITools.AddChild(OriginObject, supporterStatus.SDCharPrefab);
			original.transform.localPosition = Vector3.zero;
			NGUITools.SetChildLayer(original.transform, LayerMask.NameToLayer("BattleMiddle"));
			AnimationEventDispather component = original.GetComponent<AnimationEventDispather>();
			if (null != component)
			{
				component.SetCallback(main.gameObject, main.PlayerAnimationEvent);
			}
			SuppoterObject suppoterObject = original.AddComponent<SuppoterObject>();
			suppoterObject.StartListening(0, positionId, suppoterObject);
		}

		public void OnWithdrawal(CharacterInfoPanel infoPanel)
		{
			// Only the tracked player object is destroyed; the panel argument is not used.
			if (null != mCharacterObject)
			{
				UnityEngine.Object.Destroy(mCharacterObject.gameObject);
				mCharacterObject = null;
			}
		}

		/// <summary>
		/// Replaces or clears the tracked object without destroying the old one.
		/// </summary>
		public void RenewCharacterObject(PlayerObject obj)
		{
			if (null == obj)
			{
				mCharacterObject = null;
			}
			else
			{
				mCharacterObject = obj;
			}
		}

		public void Update()
		{
			BattleMainScene main = BattleMainScene.Instance;
			Color color = mSprite.color;
			// Fades at 12 alpha units per second, so going from 0 to 1 takes about 0.083 s; the
			// clamps stop it overshooting.
			if (color.a < mTargetAlpha)
			{
				color.a += 12f * Time.deltaTime;
				if (mTargetAlpha <= color.a)
				{
					color.a = mTargetAlpha;
				}
			}
			else if (mTargetAlpha < color.a)
			{
				color.a -= 12f * Time.deltaTime;
				if (color.a <= mTargetAlpha)
				{
					color.a = mTargetAlpha;
				}
			}
			mSprite.color = color;
			// In these states the match effect fades out, and the slot also hides while a
			// character is dragged.
			if (main.IsJumpingEnemy || main.IsMovingReverse || main.GameStatus != BattleMainScene.GameState.ON_GAME)
			{
				mMatchTweenAlpha = TweenAlpha.Begin(MatchEffect.gameObject, 0.2f, 0f);
				mMatchTweenAlpha.style = UITweener.Style.Once;
				if (main.IsDraggingCharacter && mSprite.alpha != 0f)
				{
					mSortieTweenAlpha = TweenAlpha.Begin(mSprite.gameObject, 0.1f, 0f);
					mSortieTweenAlpha.style = UITweener.Style.Once;
				}
				return;
			}
			if (null != mCharacterObject)
			{
				PlayerObject playerObject = mCharacterObject;
				if (main.IsDraggingCharacter && mSprite.alpha != 0f)
				{
					mSortieTweenAlpha = TweenAlpha.Begin(mSprite.gameObject, 0.1f, 0f);
					mSortieTweenAlpha.style = UITweener.Style.Once;
				}
				else if (!main.IsDraggingCharacter && mSprite.alpha != 1f)
				{
					mSortieTweenAlpha = TweenAlpha.Begin(mSprite.gameObject, 0.1f, 1f);
					mSortieTweenAlpha.style = UITweener.Style.Once;
				}
				// With no status yet, the slot's alpha is adjusted but the match effect is left as
				// it was.
				if (playerObject.PlayerStatus == null)
				{
					return;
				}
				// MatchPosition is indexed by slot id, and a value of 1 lights the effect.
				if (playerObject.PlayerStatus.MatchPosition[Id] == 1)
				{
					if (matchEffectSprite.alpha != 1f)
					{
						mMatchTweenAlpha = TweenAlpha.Begin(MatchEffect.gameObject, 0.2f, 1f);
						mMatchTweenAlpha.style = UITweener.Style.Once;
					}
				}
				else
				{
					mMatchTweenAlpha = TweenAlpha.Begin(MatchEffect.gameObject, 0.2f, 0f);
					mMatchTweenAlpha.style = UITweener.Style.Once;
				}
				return;
			}
			if (main.IsDraggingCharacter)
			{
				PlayerStatus playerStatus = main.PlayerStatusList[main.DraggingCharacterId];
				if (playerStatus.MatchPosition[Id] == 1)
				{
					// Restarting only when the tween is not already PingPong keeps the pulse
					// running instead of resetting it each frame; it relies on an earlier frame
					// having set mMatchTweenAlpha.
					if (mMatchTweenAlpha.style != UITweener.Style.PingPong)
					{
						mMatchTweenAlpha = TweenAlpha.Begin(MatchEffect.gameObject, 0.4f, 1f);
						mMatchTweenAlpha.style = UITweener.Style.PingPong;
					}
				}
				else
				{
					mMatchTweenAlpha = TweenAlpha.Begin(MatchEffect.gameObject, 0.4f, 0f);
					mMatchTweenAlpha.style = UITweener.Style.Once;
				}
			}
			else
			{
				mMatchTweenAlpha = TweenAlpha.Begin(MatchEffect.gameObject, 0.2f, 0f);
				mMatchTweenAlpha.style = UITweener.Style.Once;
			}
			// An empty slot is always faded in, whether or not a drag is under way.
			if (mSprite.alpha != 1f)
			{
				mSortieTweenAlpha = TweenAlpha.Begin(mSprite.gameObject, 0.1f, 1f);
				mSortieTweenAlpha.style = UITweener.Style.Once;
			}
		}
	}
}
