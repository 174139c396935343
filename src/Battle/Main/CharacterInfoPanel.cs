/*
 * Drives one character's button panel on the battle screen. It shows strengthening, HP, re-sortie
 * and cost values, colours the panel by attribute, and plays the sortie and availability fades.
 * Awake takes the id from the leading digit of the object name, and SetDepth and StartListening
 * both index by that id, so Awake must run first. StartListening finds the matching PlayerStatus
 * in BattleMainScene and caches its list index for OnClick and OnPress. It then registers one
 * callback whose closure keeps the last shown values, while the fade flags live on this component.
 * A click strengthens the character or fires its special skill, and a press hides the highlight
 * until release.
 */
using System;
using UnityEngine;
using UniRx;

namespace Battle.Main
{
	/// <summary>
	/// キャラクター情報パネルを管理するクラス
	/// </summary>
	public class CharacterInfoPanel : BattleMainListener
	{
		/// <summary>Battle-Mainシーン内での、キャラクター情報パネルのゲームオブジェクト名。</summary>
		public const string INFO_PANEL_NAME = "InfoPanel";
		
		#region SerializeField
		/// <summary>キャラクターの強化段階を表示するゲージ</summary>
		[SerializeField]
		public Gauge StrengtheningGauge = null;
		/// <summary>キャラクターの体力を表示するゲージ</summary>
		[SerializeField]
		public Gauge HpGauge = null;
		/// <summary>キャラクターの再出撃カウントを表示するゲージ</summary>
		[SerializeField]
		public Gauge ReturnGauge = null;
		/// <summary>キャラクターの出撃時コストを表示するラベル</summary>
		[SerializeField]
		public Numerics CostLabel = null;
		/// <summary>キャラクターのパネル画像</summary>
		[SerializeField]
		public UITexture CharacterImage = null;
		/// <summary>パネルスプライト</summary>
		[SerializeField]
		public UISprite PanelBaseOff = null;
		/// <summary>パネルスプライト (フィールドにいる場合)</summary>
		[SerializeField]
		public UISprite PanelBaseOn = null;
		/// <summary>パネルスプライト (上部)</summary>
		[SerializeField]
		public GameObject PanelBaseTopEdge = null;
		/// <summary>パネルスプライト (左部)</summary>
		[SerializeField]
		public GameObject PanelBaseLeftEdge = null;
		/// <summary>パネルスプライト (右部)</summary>
		[SerializeField]
		public GameObject PanelBaseRightEdge = null;
		/// <summary>ベストポジション挿絵</summary>
		[SerializeField]
		public GameObject BestPosition;
		/// <summary>ベストポジションアイコンの絵柄</summary>
		[SerializeField]
		public UISprite[] BestPlaceIcons = new UISprite[6];
		/// <summary>ベストポジションアイコンのアニメーション</summary>
		[SerializeField]
		public TweenAlpha[] NowPlaceIcons = new TweenAlpha[6];
		/// <summary>パネルのフレーム部分</summary>
		[SerializeField]
		public UISprite PanelFrame = null;
		/// <summary>フィールドにいる時のSDキャラクターゲームオブジェクト</summary>
		[SerializeField]
		public GameObject SDCharacterParentPanel = null;
		/// <summary>召喚で出撃可能なキャラクター時につくエフェクトスプライト</summary>
		[SerializeField]
		public UISprite SortieArrow = null;
		/// <summary>召喚で出撃可能なキャラクター時に表示されるラベル</summary>
		[SerializeField]
		public UISprite SortieLabel = null;
		/// <summary>召喚で出撃可能なキャラクター時のラベル用裏フレーム</summary>
		[SerializeField]
		public TweenAlpha TweenAlpha = null;
		/// <summary>必殺ゲージがたまったときにあらわれるフレーム</summary>
		[SerializeField]
		public UISprite CanSpecialSkillFrame = null;
		/// <summary>SDのアニメーター</summary>
		public Animator SDCharacterAnimator = null;
		/// <summary>通常用マテリアル</summary>
		[SerializeField]
		public Material NormalMaterial = null;
		/// <summary>非出撃時用マテリアル</summary>
		[SerializeField]
		public Material GrayScaleMaterial = null;
		/// <summary>必殺ゲージが貯まったときに表示されるハイライト</summary>
		[SerializeField]
		public UISprite Hilight = null;
		#endregion

		#region メンバ変数

		/// <summary>キャラクターの ID</summary>
		protected int mId;
		/// <summary>最終ドラッグのドラッグモード</summary>
		protected CharacterInfoDragDropItem.DragMode mLastDragMode;
		/// <summary>ドラッグ・ドロップのアイテム</summary>
		protected CharacterInfoDragDropItem mDragDropItem;
		/// <summary>プレイヤーリストのIDのキャッシュ</summary>
		protected int mPlayerListId;
		/// <summary>子要素のSpriteたち</summary>
		protected UISprite[] mSprites;
		/// <summary>子要素のTextureたち</summary>
		protected UITexture[] mTextures;
		/// <summary>子要素のLabelたち</summary>
		protected UILabel[] mLabels;
		/// <summary>情報パネルのテクスチャ</summary>
		protected UITexture mInfoPanelTexture;
		/// <summary>ベースパネルをフェードインしていくかどうか</summary>
		protected bool mDoFadeInBasePanel;
		/// <summary>ベースパネルをフェードアウトしていくかどうか</summary>
		protected bool mDoFadeOutBasePanel;
		/// <summary>キャラクター絵をフェードインしていくかどうか</summary>
		protected bool mDoFadeInCharacterImage;
		/// <summary>キャラクター絵をフェードアウトしていくかどうか</summary>
		protected bool mDoFadeOutCharacterImage;
		/// <summary>Dragの時に親パネルの下のほうに移動する時のスライド量</summary>
		protected float mTotalSlideY;
		/// <summary>現在タップ中かどうか</summary>
		protected bool mIsTapping;
		/// <summary>パネルの色(属性)ごとのフレーム部分のスプライト名</summary>
		public readonly string[] FRAME_NAME = 
			new []{
				"battle_button_red_frame",
				"battle_button_blue_frame",
				"battle_button_green_frame",
				"battle_button_yellow_frame",
				"battle_button_violet_frame",
				"battle_button_gray_frame"
			};
		
		/// <summary>属性ごとの非出撃時のパネル画像</summary>
		public readonly string[] PANEL_BASE_OFF_NAME =
			new []{
				"battle_button_red",
				"battle_button_blue_bg",
				"battle_button_green",
				"battle_button_yellow",
				"battle_button_violet",
				"battle_button_gray_bg"
			};
		
		/// <summary>属性ごとの出撃時のパネル画像</summary>
		public readonly string[] PANEL_BASE_ON_NAME =
			new []{
				"battle_button_red_on",
				"battle_button_blue_bg_on",
				"battle_button_green_on",
				"battle_button_yellow_on",
				"battle_button_violet_on",
				"battle_button_gray_bg"
			};
		
		/// <summary>属性ごとの宙に浮いた矢印画像</summary>
		public readonly string[] SORTIE_ARROW_NAME =
			new []{
				"battle_arrow_red",
				"battle_arrow_blue",
				"battle_arrow_green",
				"battle_arrow_yellow",
				"battle_arrow_violet"
			};
		
		/// <summary>属性ごとの待機のロゴ画像</summary>
		public readonly string[] SORTIE_LABEL_NAME =
			new []{
				"battle_taiki_red",
				"battle_taika_blue",
				"battle_taiki_green",
				"battle_taiki_yellow",
				"battle_taiki_violet"
			};
		
		/// <summary>属性ごとの必殺技使用可能時のフレームの画像</summary>
		public readonly string[] SKILL_FRAME_NAME =
			new []{
				"battle_button_red_frame_skill",
				"battle_button_blue_frame_skill",
				"battle_button_green_frame_skill",
				"battle_button_yellow_frame_skill",
				"battle_button_violet_frame_skill"
			};
		
		/// <summary>Depth に生かす定数</summary>
		protected readonly int[] INFOPANEL_DEPTH_BASE = new []{210, 160, 110, 60, 10};
		
		/// <summary>Rx 用イベントリソース</summary>
		protected global::UniRx.CompositeDisposable mEventResources = new global::UniRx.CompositeDisposable();
		
		#endregion
	
		#region プロパティ

		/// <summary>キャラクターのカードID</summary>
		public int Id
		{
			get
			{
				return mId;
			}
		}
		
		/// <summary>ドラッグ・ドロップのアイテム</summary>
		public CharacterInfoDragDropItem DragDropItem
		{
			get
			{
				return mDragDropItem;
			}
		}
		
		/// <summary> ワールド空間での座標 </summary>
		public Vector3 Position { get { return transform.position; } }
		
		/// <summary>プレイヤーリストのインデックスIDのキャッシュ</summary>
		public int PlayerListId
		{
			get
			{
				return mPlayerListId;
			}
		}
		
		/// <summary>最終ドラッグのドラッグモード</summary>
		public CharacterInfoDragDropItem.DragMode LastDragMode
		{
			get
			{
				return mLastDragMode;
			}
			set
			{
				mLastDragMode = value;
			}
		}
		
		#endregion

		#region メソッド

		/// <summary>
		/// 初期化
		/// </summary>
		public override void Awake()
		{
			// Only the first character of the object name is parsed, so a name beginning with '3'
			// gives id 3. A name that does not start with a digit makes int.Parse throw. The id is
			// later used both to find the PlayerStatus and to index INFOPANEL_DEPTH_BASE.
			mId = int.Parse(gameObject.name.Substring(0, 1));

			mDragDropItem = transform.GetComponent<CharacterInfoDragDropItem>();
			// The child named INFO_PANEL_NAME must exist, since its transform is used directly
			// without a check.
			mInfoPanelTexture = transform.Find(INFO_PANEL_NAME).transform.GetComponent<UITexture>();
			
			// Five strengthening steps match the level-5 checks for the special skill in the
			// update callback and OnClick. The return gauge starts with a max of 1 until
			// StartListening or the callback writes real values.
			StrengtheningGauge.Max = 5;
			ReturnGauge.Max = 1;
		}
		
		/// <summary>
		/// デプスの設定
		/// </summary>
		public void SetDepth()
		{
			// 子オブジェクトの SpriteRenderer を取得
			mSprites = GetComponentsInChildren<UISprite>(true);
			// The true argument also collects inactive children, so widgets that are hidden now
			// still get shifted.
			mTextures = GetComponentsInChildren<UITexture>(true);
			mLabels = GetComponentsInChildren<UILabel>(true);

			// 重ならないようにレイヤーを再設定
			foreach (var sprite in mSprites)
			{
				// The offset is added to each widget's existing depth by id: id 1 adds 160 and id
				// 2 adds 110, so lower ids draw above higher ones in separate bands. Ids outside 0
				// to 4 fall outside the array.
				sprite.depth += INFOPANEL_DEPTH_BASE[Id];
			}
			foreach (var texture in mTextures)
			{
				texture.depth += INFOPANEL_DEPTH_BASE[Id];
			}
			foreach (var label in mLabels)
			{
				label.depth += INFOPANEL_DEPTH_BASE[Id];
			}
		}
		
		/// <summary>
		/// 更新処理登録
		/// </summary>
		public void StartListening()
		{
			// このCharacter情報を持ったPlayerを取得
			PlayerStatus player = null;
			// The linear search stops at the first entry whose Id equals this panel's id. Its
			// ListId is cached so OnClick and OnPress can index PlayerStatusList directly.
			var playerList = BattleMainScene.Instance.PlayerStatusList;
			for (int i = 0; i < playerList.Count; i++)
			{
				if (playerList[i].Id == mId)
				{
					player = playerList[i];
					mPlayerListId = player.ListId;
					break;
				}
			}
			
			// Registration happens only while no subscription is held. A second StartListening
			// call therefore refreshes mPlayerListId but adds no second callback.
			if (mEventResources.Count == 0)
			{	
				if (null != player)
				{
					// 属性による背景とフレームの色の切替
					int arrt = player.Attribute;
					// The attribute picks the colour variant of each sprite. The six-entry arrays
					// end with a gray variant, while the arrow, label and skill-frame arrays have
					// five entries.
					PanelBaseOff.spriteName = PANEL_BASE_OFF_NAME[arrt];
					PanelBaseOn.spriteName = PANEL_BASE_ON_NAME[arrt];
					PanelFrame.spriteName = FRAME_NAME[arrt];
					SortieArrow.spriteName = SORTIE_ARROW_NAME[arrt];
					SortieLabel.spriteName = SORTIE_LABEL_NAME[arrt];
					CanSpecialSkillFrame.spriteName = SKILL_FRAME_NAME[arrt];

					//アイコン画像の決定
					CharacterImage.mainTexture = player.PanelIcon;
					
					// These locals and the -1 values below are captured by the callback, so the
					// per-character state they hold lives as long as the subscription.
					var basePanelOnSprite = PanelBaseOn;
					var characterTexture = CharacterImage.GetComponent<UITexture>();
					var sortieLabelTweenAlpha = SortieLabel.GetComponent<TweenAlpha>();
					
					// Starting at -1 makes the first callback see a difference and write every
					// gauge and label once.
					int strength = -1;
					int hpMax = -1;
					int hp = -1;
					int cost = -1;

					int i;
					for (i = 0; i < player.MatchPosition.Length; ++i)
					{
						// A best-position icon is fully shown for each slot whose MatchPosition
						// entry is non-zero, and hidden otherwise.
						BestPlaceIcons[i].alpha = player.MatchPosition[i] != 0 ? 1 : 0;
					}
					
					if(!player.CanSortie && !player.IsOnField)
					{
						// A character that can neither sortie nor is on the field starts with the
						// return gauge filled by elapsed time. For example, interval 10 with
						// ReturnCount 4 shows 6 of 10.
						ReturnGauge.SetValue(player.CanSortieInterval - player.ReturnCount, player.CanSortieInterval);
					}
					
					StartListening(
						(main) =>
						{
							// 体力の更新
							int tmpHpMax = player.MaxHp;
							if (tmpHpMax != hpMax)
							{
								HpGauge.Max = tmpHpMax;
								hpMax = tmpHpMax;
							}

							// HP is truncated to int before comparison, so changes of less than
							// one point do not update the gauge.
							int tmpHp = (int) player.Hp;
							if (tmpHp != hp)
							{
								HpGauge.Current = tmpHp;
								hp = tmpHp;
							}

							//残り体力による演出変更
							if( 0.5f <= (float) hp / (float) hpMax )
							{
								// The bar colour is chosen from the HP ratio on every callback:
								// 0.5 and above keeps the normal bar, 0.2 up to 0.5 uses yellow,
								// and anything lower uses red. For example, 30 of 100 gives 0.3
								// and the yellow sprite.
								HpGauge.BarSprite.spriteName = "battle_gauge_hp_bar";
							}
							//黄色
							else if( 0.2f <= (float) hp / (float) hpMax )
							{
								HpGauge.BarSprite.spriteName = "battle_gauge_hp_bar_yellow";
							}
							//赤色
							else
							{
								HpGauge.BarSprite.spriteName = "battle_gauge_hp_bar_red";
							}
				
							// 強化レベルの更新
							int tmpStrength;
							tmpStrength = player.StrengthLevel;
							if (tmpStrength != strength)
							{
								StrengtheningGauge.Current = tmpStrength;
								strength = tmpStrength;
							}

							// 消費コストの計算
							int tmpCost;
							if(player.IsOnField)
							{
								// On the field the label shows the cost of the next strengthening
								// at the current level; off the field it shows the sortie cost.
								tmpCost = player.GetStrengtheningCost(player.StrengthLevel);
							}
							else
							{
								tmpCost = player.SortieCost;
							}
							if (tmpCost != cost)
							{
								CostLabel.Text = tmpCost.ToString();
								cost = tmpCost;
							}

							// 強化段階が最大でコストが足りている場合にフレームを表示する
							if ((5 == player.StrengthLevel && player.IsOnField && tmpCost < main.SummonPoints) &&
								(!main.IsLockSortie) && (!main.IsJumpingEnemy) && (!main.IsBlockSpecialSkillEffect))
							{
								// This is the serialized TweenAlpha on the label back frame, and
								// only its target value is set here. It targets 1 only at level 5,
								// on the field, with points strictly above the cost and with no
								// sortie lock, jumping enemy or skill-effect block.
								TweenAlpha.to = 1;
							}
							else
							{
								TweenAlpha.to = 0;
							}
							// 敵の有無を判定する
							var enemy = main.FieldEnemy;

							bool enemies = false;

							// UI処理が止められていない場合
							if(!main.IsBlockUI)
							{
								//通常敵がいなかったら
								if (null == enemy)
								{
									// enemies ends up true when the UI is not blocked and either
									// no field enemy exists or the enemy is not jumping. It gates
									// the sortie effects below.
									enemies = true;
								}
								else
								{
									// ジャンプ中の敵でない場合
									if (!main.IsJumpingEnemy)
									{
										enemies = true;
									}
								}
							}

							// 出撃不可で、ジャンプ中の敵でなく、ロックアクションでなく、敵がいてゲーム中ならば再出撃カウントを進める
							if (!player.CanSortie && !main.IsJumpingEnemy && !main.IsLockAction && (main.FieldEnemy != null) && (main.GameStatus == BattleMainScene.GameState.ON_GAME))
							{
								// The countdown runs only while a non-jumping enemy is present,
								// actions are unlocked and the game is in ON_GAME. Each run drains
								// ReturnCount by Time.deltaTime and redraws elapsed time against
								// the interval.
								player.ReturnCount -= Time.deltaTime;
								ReturnGauge.SetValue(player.CanSortieInterval - player.ReturnCount, player.CanSortieInterval);
							}
							if (player.ReturnCount <= 0 && ReturnGauge.Current != 0)
							{
								// Once the countdown is spent, the gauge is emptied by setting
								// both Max and Current to 0. The Current check keeps this from
								// repeating on every callback.
								ReturnGauge.Max = ReturnGauge.Current = 0;
							}

							int j;
							for (j = 0; j < 6; ++j)
							{
								var nowPlaceIcons = NowPlaceIcons[j];

								// The tween's to value serves as the state. An idle icon for the
								// character's current field slot starts pulsing toward 1 in
								// PingPong. A pulsing icon fades once to 0 when the character
								// leaves the field or moves to another slot.
								if (nowPlaceIcons.to == 0 && player.IsOnField && player.PositionId == j)
								{
									nowPlaceIcons = TweenAlpha.Begin(nowPlaceIcons.gameObject, nowPlaceIcons.duration, 1.0f);
									nowPlaceIcons.style = UITweener.Style.PingPong;
								}
								else if (nowPlaceIcons.to == 1)
								{
									if (!player.IsOnField || player.PositionId != j)
									{
										nowPlaceIcons = TweenAlpha.Begin(nowPlaceIcons.gameObject, nowPlaceIcons.duration, 0.0f);
										nowPlaceIcons.style = UITweener.Style.Once;
									}
								}
							}

							// コストが持っているポイント以下で、
							// 出撃可能で、
							// 敵の状態が出撃を許し、
							// ゲーム中でかつ
							// ボタンの出撃がロックされていない場合
							if ((tmpCost <= main.SummonPoints) && player.CanSortie && enemies &&
							    (BattleMainScene.GameState.ON_GAME == main.GameStatus) && !main.IsLockSortie)
							{
								// フィールドにいない場合
								if (!player.IsOnField)
								{
									// 召喚に関する演出が表示されていない場合
									if (SortieArrow.gameObject.activeSelf == false)
									{
										// 召喚に関する演出を表示する
										SortieArrow.gameObject.SetActive(true);
										// The returned tweener replaces the cached reference, so
										// later fades reuse its duration.
										sortieLabelTweenAlpha = TweenAlpha.Begin(SortieLabel.gameObject, sortieLabelTweenAlpha.duration, 1.0f);
									}
								}
								else
								{
									// 召喚に関する演出が表示されている場合
									if (SortieArrow.gameObject.activeSelf)
									{
										// 召喚に関する演出を削除する
										SortieArrow.gameObject.SetActive(false);
										sortieLabelTweenAlpha = TweenAlpha.Begin(SortieLabel.gameObject, sortieLabelTweenAlpha.duration, 0.0f);
									}
								}
								// キャラクター絵がフェードインしていない場合
								if (characterTexture.alpha < 1 )
								{
									// When eligible, the image and panel are marked to fade in if
									// they are not fully opaque yet. The alpha itself changes in
									// the fade blocks after this branch.
									mDoFadeInCharacterImage = true;
									mDoFadeOutCharacterImage = false;
								}

								// ベースパネルがフェードインしていない場合
								if (basePanelOnSprite.alpha < 1)
								{
									mDoFadeInBasePanel = true;
									mDoFadeOutBasePanel = false;
									// The attribute sprites and normal material are restored here
									// because a finished panel fade-out switches them to the gray
									// variant and grayscale material.
									PanelBaseOff.spriteName = PANEL_BASE_OFF_NAME[arrt];
									PanelBaseOn.spriteName = PANEL_BASE_ON_NAME[arrt];
									PanelFrame.spriteName = FRAME_NAME[arrt];
									characterTexture.material = NormalMaterial;
								}
							}
							else
							{
								// 召喚に関する演出が表示されている場合
								if (SortieArrow.gameObject.activeSelf)
								{
									// 召喚に関する演出を削除する
									SortieArrow.gameObject.SetActive(false);
									sortieLabelTweenAlpha = TweenAlpha.Begin(SortieLabel.gameObject, sortieLabelTweenAlpha.duration, 0.0f);
								}
								// キャラクター絵がフェードインしている場合
								if (0f < characterTexture.alpha)
								{
									// While ineligible, the image is re-armed to fade out on each
									// callback and the clamp below holds it at 0.33, so it stays
									// dimmed rather than vanishing.
									mDoFadeInCharacterImage = false;
									mDoFadeOutCharacterImage = true;
								}
								// ベースパネルがフェードインしている場合
								if (basePanelOnSprite.alpha > 0)
								{
									mDoFadeInBasePanel = false;
									mDoFadeOutBasePanel = true;
								}
							}

							// フェードイン中であれば
							if (mDoFadeInCharacterImage)
							{
								// 絵の透過度を上げていく
								characterTexture.alpha += 12f * Time.deltaTime;
								// At 12 alpha units per second, fading in from 0.33 to 1 takes
								// about 0.056 seconds. The clamp then stops the fade and clears
								// its flag.
								if (1f <= characterTexture.alpha)
								{
									characterTexture.alpha = 1f;
									mDoFadeInCharacterImage = false;
								}
							}
							// フェードアウト中であれば
							if (mDoFadeOutCharacterImage)
							{
								// 絵の透過度を下げていく
								characterTexture.alpha -= 12f * Time.deltaTime;
								if (characterTexture.alpha <= 0.33f)
								{
									characterTexture.alpha = 0.33f;
									mDoFadeOutCharacterImage = false;
								}
							}
							// ベースパネルのフェードイン中であれば
							if (mDoFadeInBasePanel)
							{
								basePanelOnSprite.alpha += 12f * Time.deltaTime;
								if (1f <= basePanelOnSprite.alpha)
								{
									basePanelOnSprite.alpha = 1f;
									mDoFadeInBasePanel = false;
								}
							}
							// ベースパネルのフェードアウト中であれば
							if (mDoFadeOutBasePanel)
							{
								basePanelOnSprite.alpha -= 12f * Time.deltaTime;
								if (basePanelOnSprite.alpha <= 0)
								{
									basePanelOnSprite.alpha = 0f;
									// When the panel fade-out completes, index 5 switches the
									// base, on-panel and frame sprites to their gray variants, and
									// the image switches to grayscale.
									PanelBaseOff.spriteName = PANEL_BASE_OFF_NAME[5];
									PanelBaseOn.spriteName = PANEL_BASE_ON_NAME[5];
									PanelFrame.spriteName = FRAME_NAME[5];
									characterTexture.material = GrayScaleMaterial;
									mDoFadeOutBasePanel = false;
								}
							}
						}).AddTo(mEventResources);
				}
				else
				{
					// A panel with no matching player removes its own game object.
					Destroy(this.gameObject);
				}
			}
		}
		
		/// <summary>
		/// 更新処理破棄 (処理なし)
		/// </summary>
		public void StopListening()
		{
		}
		
		
		/// <summary>
		/// 更新処理破棄
		/// </summary>
		public override void OnDestroy()
		{
		    // Disposing the composite ends the registered callback; Dispose below does the same
		    // work.
		    mEventResources.Dispose();
	        mEventResources.Clear();
		}
		
		/// <summary>
		/// CompositeDisposable の破棄
		/// </summary>
		public void Dispose()
		{
		    mEventResources.Dispose();
	        mEventResources.Clear();
		}
	
		/// <summary>
		/// ボタンがクリックされたときの処理
		/// </summary>
		protected void OnClick()
		{
			// This uses the list index cached by StartListening, so StartListening must have found
			// a player before a click arrives.
			int playerListId = mPlayerListId;
			
			// BattleMainSceneで管理してるプレイヤーリストを取得
			var battleMainScene = BattleMainScene.Instance;
			var player = battleMainScene.PlayerStatusList[playerListId];
			
			// 出撃済みであれば、強化段階が最大未満なら強化、最大なら必殺
			if (player.IsOnField)
			{
				// A character on the field is strengthened until level 5, after which clicks
				// request its special skill. Clicks on a character off the field do nothing here.
				if (player.StrengthLevel < 5)
				{
					battleMainScene.LevelUpStrength(playerListId);
				}
				else
				{
					battleMainScene.RequestSpecialSkill(playerListId);
				}
			}
		}
		
		/// <summary>
		/// タップ中のイベント
		/// </summary>
		protected void OnPress()
		{
			// タップ中ならば
			mIsTapping = !mIsTapping;
			// mIsTapping flips on each call, so calls are treated as alternating press and
			// release.
			if (mIsTapping)
			{
				int playerListId = mPlayerListId;
			
				// BattleMainSceneで管理してるプレイヤーリストを取得
				var battleMainScene = BattleMainScene.Instance;
				var player = battleMainScene.PlayerStatusList[playerListId];
				
				// 強化のコストか出撃コストを求める
				int cost = 0;
				if(player.IsOnField)
				{
					// The cost is worked out as in the update callback: the strengthening cost on
					// the field and the sortie cost off it.
					cost = player.GetStrengtheningCost(player.StrengthLevel);
				}
				else
				{
					cost = player.SortieCost;
				}
				
				// 操作可能でコストが足りていれば必殺ハイライトを消す
				if (! battleMainScene.IsBlockUI &&
				    battleMainScene.GameStatus == BattleMainScene.GameState.ON_GAME &&
				    player.IsOnField &&
				    ! battleMainScene.IsLockAction && 
				    ! battleMainScene.IsJumpingEnemy && 
					cost <= battleMainScene.SummonPoints &&
					! CharacterInfoDragDropItem.IsDragDrop)
				{
					// The highlight is hidden on press only when the panel could act now. That
					// means UI not blocked, game in ON_GAME, character on the field, no action
					// lock or jumping enemy, cost affordable and no drag in progress. Release
					// always shows the highlight again.
					Hilight.enabled = false;
				}
			}
			// タップ終了ならば
			else
			{
				// 必殺ハイライト出力
				Hilight.enabled = true;
			}
		}

		#endregion
	}
}
