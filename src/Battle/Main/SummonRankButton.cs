/*
 * Controls the bond button: it shows the summon level and next cost, and picks the normal, pressed
 * or gray sprite. Once the level cap is reached, it replaces the cost with a max label. Awake
 * clears the labels and caches the button and sprite. StartListening registers a callback that
 * recomputes availability on each run. OnPress switches to the pressed sprite while held, and
 * ShowEffect plays the rank-up particles.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;


namespace Battle.Main
{
	/// <summary>
	/// キズナボタンを制御するクラス
	/// </summary>
	public class SummonRankButton : BattleMainListener
	{
		#region SerializeField
		/// <summary>キズナレベルを表示するラベル</summary>
		[SerializeField]
		public Numerics LvLabel = null;

		/// <summary>キズナ使用コストを表示するラベルの枠</summary>
		[SerializeField]
		public UISprite CostTextLabel = null;

		/// <summary>キズナ使用コストを表示するラベル</summary>
		[SerializeField]
		public Numerics CostLabel = null;

		/// <summary>キズナレベルMAXを表示するラベル</summary>
		[SerializeField]
		public UISprite MaxTextLabel = null;

		/// <summary>キズナ使用時・キズナレベルMAX時のエフェクト</summary>
		[SerializeField]
		public ParticleSystem[] FxSummonRankUp = null;
		#endregion

		#region メンバ変数

		/// <summary>キズナボタン</summary>
		protected UIButton mButton;

		/// <summary>タップ中かどうかのフラグ</summary>
		protected bool mIsTapping;

		/// <summary>スプライトのキャッシュ</summary>
		protected UISprite mSprite;

		/// <summary>スプライト名の一覧</summary>
		protected readonly string[] mSpriteNames = new string[]
		{
			"button_kizuna",
			"button_kizuna_on",
			"button_kizuna_gray"
		};

		/// <summary>RX解放用</summary>
		protected CompositeDisposable mEventResources = new CompositeDisposable();

		#endregion
		
		#region メソッド

		/// <summary>
		/// 初期化
		/// </summary>
		public override void Awake()
		{
			LvLabel.Text = string.Empty;
			CostLabel.Text = string.Empty;

			mButton = transform.GetComponent<UIButton>();
			mButton.isEnabled = true;
			
			mSprite = GetComponent<UISprite>();
		}
		
		/// <summary>
		/// 更新
		/// </summary>
		public IDisposable StartListening()
		{
			return StartListening(
				(main) =>
				{
					int nextSummonCost = main.NextSummonCost;
					bool isAvailable = false;

					// コスト以上のポイントがあれば
					// またはサモンレベルが上限に達していたら
					if ((nextSummonCost <= main.SummonPoints) || (main.SummonLevel == main.MaxSummonLevel))
					{
						// 操作可能な状態であれば
						if (!main.IsLockAction && (BattleMainScene.GameState.ON_GAME == main.GameStatus) && !main.IsJumpingEnemy && !main.IsBlockUI)
						{
							// タップ中でなければ
							if (!mIsTapping)
							{
								// ボタンは通常画像
								mSprite.spriteName = mSpriteNames[0];
							}

							// マスクを付ける
							main.EnebleSummonRankButtonMask();
							// The button is usable when the points cover the next cost or the
							// level is already at max, provided the game is in ON_GAME with no
							// action lock, jumping enemy or UI block. While usable, the scene mask
							// is re-enabled on each callback and the normal sprite is restored
							// unless a tap is in progress.
							isAvailable = true;
						}
					}
					
					// Any failed condition shows the gray sprite, replacing a pressed one.
					if (!isAvailable)
					{
						// ボタンが使用できないことを示す
						mSprite.spriteName = mSpriteNames[2];
					}

					LvLabel.Text = main.SummonLevel.ToString();
					if (main.SummonLevel == main.MaxSummonLevel)
					{
						// The MaxTextLabel check makes the swap from the cost display to the max
						// label happen only once.
						if (!MaxTextLabel.enabled)
						{
							// 使用コストの数字を消す
							CostLabel.Disable();
							// 使用コストの枠を非表示にする
							CostTextLabel.enabled = false;

							// 「最高レベルに達してるよ」表示
							MaxTextLabel.enabled = true;
						}
					}
					else
					{
						CostLabel.Text = nextSummonCost.ToString();
					}
				}).AddTo(mEventResources);
		}
		
		/// <summary>
		/// 演出を再生する
		/// </summary>
		public void ShowEffect()
		{
			foreach (var s in FxSummonRankUp)
			{
				s.Play();
			}
		}

		/// <summary>
		/// タップ中イベント
		/// </summary>
		protected void OnPress()
		{
			// タップ中ならば
			mIsTapping = !mIsTapping;
			// mIsTapping flips on each call, so calls alternate press and release. The pressed
			// sprite is used only when the button shows the normal one, so a gray button stays
			// gray.
			if (mIsTapping && mSprite.spriteName == mSpriteNames[0])
			{
				// ボタンは押し込んでいる画像に
				mSprite.spriteName = mSpriteNames[1];
			}
		}
		
		/// <summary>
		/// 終了処理
		/// </summary>
		public override void OnDestroy()
		{
		    mEventResources.Dispose();
	        mEventResources.Clear();
		}
		
		#endregion
	}
}
