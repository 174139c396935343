/*
 * Controls the support character's skill button, greying it and showing inoperable masks whenever
 * the skill cannot be used. StartListening resets the masks, copies the used state from
 * BattleMainScene and sets either the face or the unselected display. It then registers a callback
 * that, for a configured and unused supporter, clears or shows the masks depending on game state
 * and points. Setting IsPushedButton to true greys the button, and from then on the callback
 * leaves it unchanged.
 */
using System;
using UnityEngine;
using UniRx;

namespace Battle.Main
{
	/// <summary>
	/// サポートキャラクターのボタンを制御するクラス
	/// </summary>
	public class SupportButton : BattleMainListener
	{
		#region SerializeField
		/// <summary>ボタンを押せなくするボタンマスク</summary>
		[SerializeField]
		public UISprite InoperablePanel = null;
		
		/// <summary>スキルコストの値</summary>
		[SerializeField]
		public UISprite CostSprite = null;
		/// <summary>
		/// サポートスキルコストを表示するラベル
		/// </summary>
		[SerializeField]
		public Numerics CostLabel = null;
	
		/// <summary>サポートキャラクターの顔アイコン</summary>
		[SerializeField]
		public UITexture FaceIcon = null;
		/// <summary>キャラクター未設定時の表示</summary>
		[SerializeField]
		public UISprite UnSelection = null;
	
		/// <summary>ボタンが使えない時に表示するテキスト</summary>
		[SerializeField]
		public UISprite InoperableText = null;
		
		/// <summary>ボタン押下済フラグ</summary>
		protected bool mIsPushedButton;
	
		/// <summary>通常用マテリアル</summary>
		[SerializeField]
		public Material NormalMaterial = null;
		/// <summary>使用不可時用マテリアル</summary>
		[SerializeField]
		public Material GrayScaleMaterial = null;
		#endregion
		
		#region メンバ変数
		
		/// <summary>ボタンコンポーネント</summary>
		protected UIButton mButton;

		/// <summary>Rx の破棄用変数</summary>
		protected CompositeDisposable mEventResources = new CompositeDisposable();
		#endregion
		
		#region プロパティ
		/// <summary>ボタン押下済フラグ</summary>
		public bool IsPushedButton
		{
			get
			{
				return mIsPushedButton;
			}
			set
			{
				// Only true changes the display, showing both masks and the grayscale material;
				// false just stores the flag.
				if (value)
				{
					// 押下済みならボタンを使用不可の表示にする
					InoperablePanel.gameObject.SetActive(value);
					InoperableText.gameObject.SetActive(value);
					FaceIcon.material = value ? GrayScaleMaterial : NormalMaterial;
				}
			    
				mIsPushedButton = value;
			}
		}
		#endregion

		#region メソッド
		/// <summary>
		/// 初期化
		/// </summary>
		public override void Awake()
		{
			mButton = transform.GetComponent<UIButton>();
		}

		/// <summary>
		/// 更新
		/// </summary>
	    public IDisposable StartListening(SupporterStatus supporterInfo)
	    {
			InoperablePanel.gameObject.SetActive(false);
			InoperableText.gameObject.SetActive(false);
			// The masks are reset first, then the setter reapplies them if the scene says the
			// support skill was already used.
			IsPushedButton = BattleMainScene.Instance.IsUsedSupportSkill;
			if(null != supporterInfo)
			{
				FaceIcon.mainTexture = supporterInfo.FaceIcon;
				// The face starts grayscale, and the callback switches it to the normal material
				// once use is possible.
				FaceIcon.material = GrayScaleMaterial;
			}
			else
			{
				// With no supporter, the unselected graphic and both masks are shown and the cost
				// display is hidden. The callback then does nothing, since it requires a
				// supporter.
				UnSelection.gameObject.SetActive(true);
				CostSprite.gameObject.SetActive(false);
				CostLabel.gameObject.SetActive(false);
				mButton.isEnabled = true;
				InoperablePanel.gameObject.SetActive(true);
				InoperableText.gameObject.SetActive(true);
			}
			
			return StartListening(
				(main) =>
				{
					// 何かしらのサポートキャラクター設定済、サポートスキル未使用でれば
			       	if (null != supporterInfo && !IsPushedButton)
			       	{
						// ボタンの更新条件が満たされていれば
						bool isCond = !main.IsJumpingEnemy && 
							(BattleMainScene.GameState.ON_GAME == main.GameStatus) && 
							!main.IsLockAction;
						// Outside ON_GAME, or with a jumping enemy or action lock, both masks and
						// the grayscale material are shown. Otherwise the text mask is hidden and
						// the panel mask depends on cost.
						if (isCond)
						{
					        InoperableText.gameObject.SetActive(false);
							// コストが足りていれば
							if (supporterInfo.SkillCost <= main.SummonPoints)
							{
					        	// When SkillCost does not exceed SummonPoints (for example, cost 3
					        	// with 5 points), the panel mask goes, the face turns normal and
					        	// the scene mask is enabled on each callback. With fewer points,
					        	// the panel mask and grayscale return.
					        	InoperablePanel.gameObject.SetActive(false);
					        	FaceIcon.material = NormalMaterial;
					        
								// ボタンをマスク
								main.EnebleSupportButtonMask();
							}
							// コスト不足時
							else
							{
						        InoperablePanel.gameObject.SetActive(true);
								FaceIcon.material = GrayScaleMaterial;
							}
						}
						// ボタンの更新条件が満たされていない場合
						else
						{
					        InoperablePanel.gameObject.SetActive(true);
							InoperableText.gameObject.SetActive(true);
							FaceIcon.material = GrayScaleMaterial;
						}
			       	}
		    	}).AddTo(mEventResources);
	    }
		
		/// <summary>
		/// コストを設定する
		/// </summary>
		/// <param name='cost'>
		/// コスト
		/// </param>
		public void SetCost(int cost)
		{
			// Only the label text is set; the callback's availability check reads
			// supporterInfo.SkillCost, not this value.
			CostLabel.Text = cost.ToString();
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
