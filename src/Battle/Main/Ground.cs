/*
 * Plays the ground scroll animation at a speed set from outside. Awake pauses the Animator.
 * StartListening hooks the animation event dispatcher to BattleMainScene and subscribes to every
 * frame. It pushes the speed and parameter name to the Animator only when either has changed, and
 * only in ON_GAME, ENEMY_SORTIE, ROUND_START or while the lose screen is shown. SetScrollSpeed
 * only records the new values, so they take effect on the next qualifying frame.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;


namespace Battle.Main
{
	/// <summary>
	/// 大地アニメーション用クラス
	/// </summary>
	public class Ground : MonoBehaviour
	{
		#region メンバ変数
		/// <summary>Unityアニメーター</summary>
		protected Animator mAnimator;

		/// <summary>スクロールスピード</summary>
		protected float mScrollSpeed = 0;

		/// <summary>アニメーション名</summary>
		protected string mAnimationName;
		#endregion
	
		#region プロパティ
	
		/// <summary>アニメーター</summary>
		public Animator Animator
		{
			get
			{
				return mAnimator;
			}
		}
		#endregion
	
		#region メソッド
		/// <summary>
		/// 初期化
		/// </summary>
		protected void Awake ()
		{
			mAnimator = gameObject.GetComponent<Animator>();
			// 最初は停止して待機しておく
			mAnimator.speed = 0;
			// スクロールスピードもゼロで初期化
			mScrollSpeed = 0;
			
			// アニメーション名を入れておく
			mAnimationName = "Speed";
		}
	    
		/// <summary>
		/// 更新
		/// </summary>
		public IDisposable StartListening()
		{
	        var battleMain = BattleMainScene.Instance;
	        // The previous values start equal to the current ones, so nothing is pushed to the
	        // Animator until SetScrollSpeed changes something.
	        float prevScrollSpeed = mScrollSpeed;
	        string prevAnimationName = mAnimationName;
			
			// Animation Event (or Message) Dispather を取得して登録
			var dispather = GetComponent<AnimationEventDispather>();
			if (null != dispather)
			{
				dispather.SetCallback(battleMain.gameObject, battleMain.GroundAnimationEvent);
			}
			
	        // The subscription is returned rather than kept, so the caller must dispose it.
	        return Observable.EveryUpdate()
		    	.Select(_ => {return battleMain;})
				.Where((main) =>
				{
					return ((BattleMainScene.GameState.ON_GAME == main.GameStatus) || (BattleMainScene.GameState.ENEMY_SORTIE == main.GameStatus) ||
							(BattleMainScene.GameState.ROUND_START == main.GameStatus) || main.SaveInfos.IsLoseScreen);
				}).Subscribe(
				(main) =>
				{
			        if ((prevScrollSpeed != mScrollSpeed) || (prevAnimationName != mAnimationName))
			        {
			            mAnimator.SetFloat(mAnimationName, mScrollSpeed);
			            mAnimator.speed = mScrollSpeed;
			            prevScrollSpeed = mScrollSpeed;
			            prevAnimationName = mAnimationName;
			        }
		    	});
		}

		/// <summary>
		/// スクロールスピードとスクロールの方向をセットする
		/// </summary>
		/// <param name='scrollSpeed'>
		/// スクロールスピード
		/// </param>
		/// <param name='isForward'>
		/// スクロールの方向
		/// </param>
		public void SetScrollSpeed(float scrollSpeed, bool isForward)
		{
			// isForward = true の時前進のアニメーション、falseならば後退のアニメーションを使う
			if (isForward)
			{
				mAnimationName = "Speed";
				// The unused direction's parameter is zeroed at once. For example,
				// SetScrollSpeed(2, false) zeroes Speed now, and on the next update sets
				// ReverseSpeed to 2 and Animator.speed to 2.
				mAnimator.SetFloat("ReverseSpeed", 0);
			}
			else
			{
				mAnimationName = "ReverseSpeed";
				mAnimator.SetFloat("Speed", 0);
			}

			mScrollSpeed = scrollSpeed;
		}
		#endregion
	}
}
