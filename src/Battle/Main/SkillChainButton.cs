/*
 * Shows unison points against their maximum and signals when the special-skill chain is ready.
 * Start clears the labels, enables the button, hides the attack label and stops the full effect.
 * StartListening registers a callback that decides readiness, plays or stops the particle effect,
 * refreshes the labels and gauge, and fades the attack label by a fixed step each run. OnClick
 * only forwards to BattleMainScene.RequestSkillChain.
 */
using System;
using UnityEngine;
using UniRx;


namespace Battle.Main
{
	/// <summary>
	/// 必殺技ボタンを制御するクラス
	/// </summary>
	public class SkillChainButton : BattleMainListener
	{
		#region SerializeField
		/// <summary>ユニゾン現在数を表示するラベル</summary>
	    [SerializeField]
	    public UILabel CurrentLabel = null;

	    /// <summary>ユニゾン上限数を表示するラベル</summary>
	    [SerializeField]
	    public UILabel MaxLabel = null;
	
		/// <summary>ユニゾンゲージ</summary>
	    [SerializeField]
	    public Gauge Gauge = null;

	    /// <summary>ユニゾンゲージ溜まったときのエフェクト</summary>
	    [SerializeField]
	    public ParticleSystem FxSkillChainFull = null;
	
		/// <summary>必殺技の文字の部分</summary>
	    [SerializeField]
	    public UISprite AttackLabel = null;
		
		#endregion
	
		#region メンバ変数
		/// <summary>UIボタン</summary>
		protected UIButton mButton;

		/// <summary>ボタンが押せるかのフラグ</summary>
		protected bool mButtonFlag;

		/// <summary>RX解放用</summary>
		protected CompositeDisposable mEventResources = new CompositeDisposable();
		#endregion
	    
		#region メソッド
	    /// <summary>
	    /// 初期化
	    /// </summary>
		public override void Start ()
		{
			// 一応空の文字列にしておく。更新時に正しい値にする
			CurrentLabel.text = string.Empty;
			MaxLabel.text = string.Empty;
			
			mButton = transform.GetComponent<UIButton>();
			mButton.isEnabled = true;
			
			var attackColor = AttackLabel.color;
			attackColor.a = 0;
			AttackLabel.color = attackColor;
			
			mButtonFlag = false;
			
			FxSkillChainFull.Stop();
		}
		
		/// <summary>
		/// 更新
		/// </summary>
	    public IDisposable StartListening()
		{
			return StartListening(
				(main) =>
				{
	    	        int unisonPoint = main.UnisonPoints;
	    	        int maxUnisonPoint = main.MaxUnisonPoints;

	    	        // ユニゾンポイントが上限点以上で、ジャンプ中の敵ではない場合
					if ((unisonPoint >= maxUnisonPoint) && !main.IsJumpingEnemy && 
						(BattleMainScene.GameState.ON_GAME == main.GameStatus) && !main.IsLockAction && !main.IsBlockUI)
					{
	    	    	    // ユニゾンボタンフラグをたてる
	    	    	    mButtonFlag = true;

	    	    	    // ユニゾンボタンをマスク
	    	        	main.EnebleSkillChainButtonMask();

						// パーティクルが再生されていない場合
	    	    	    if (FxSkillChainFull.isStopped)
	    	    	    {
	    	    	        // Ready requires points at or above the maximum, the game in ON_GAME,
	    	    	        // and no jumping enemy, action lock or UI block. While ready, the
	    	    	        // scene mask is enabled on every callback and the effect is started
	    	    	        // only if it is stopped.
	    	    	        FxSkillChainFull.Play();
	    	    	    }
	    	        }
	    	        else
	    	        {
						// ユニゾンボタンフラグをおろす
	    	    	    mButtonFlag = false;
						// パーティクルが再生されている場合
	    	        	if (FxSkillChainFull.isPlaying)
	    	        	{
	    	            	FxSkillChainFull.Stop();
	    	        	}
	    	        }

	    	        CurrentLabel.text = unisonPoint.ToString();
	    	        MaxLabel.text = maxUnisonPoint.ToString();
	    	        Gauge.Current = unisonPoint;
	    	        Gauge.Max = maxUnisonPoint;

	    	        // 不透明度の調整
	    	        var attackColor = AttackLabel.color;

	    	        if (mButtonFlag)
	    	        {
				    	//18160必殺ボタンの文字切り替えタイミング
	    	        	if (attackColor.a < 1)
	    	        	{
	    	        		// Alpha moves 0.1 per callback rather than per second, so a full fade
	    	        		// takes about ten callbacks regardless of frame time.
	    	        		attackColor.a += 0.1f;
	    	        		AttackLabel.color = attackColor;
	    	        	}
	    	        }
	    	        else
	    	        {
				    	//18160必殺ボタンの文字切り替えタイミング
						if (0 < attackColor.a)
	    	        	{
	    	        		attackColor.a -= 0.1f;
	    	        		AttackLabel.color = attackColor;
	    	        	}
	    	        }
	    	    }).AddTo(mEventResources);
		}
		
		/// <summary>
		/// ユニゾンボタンが押された時発動
		/// </summary>
		public void OnClick()
		{
	    	BattleMainScene battleMain = BattleMainScene.Instance;
	    	// Readiness is not checked here; the scene call decides what happens.
	    	battleMain.RequestSkillChain();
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
