/*
 * Drives NGUI drag-and-drop of a battle character info panel in two modes. For a character off the
 * field, the panel follows the pointer while a copy stays in its slot, and a drop on a standing
 * position sorties the character. For a character on the field, the panel slides down in its
 * frame, and a long enough slide withdraws it. OnDragDropStart picks the mode, saves and widens
 * MaskUI and MaskFunction, and sets timeScale to 0; OnDragDropRelease, releasePanel and Update
 * restore them, and iTween calls MoveReset when the return tween ends. The static mIsDragDrop
 * allows one drag across every panel.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using UniRx;

namespace Battle.Main
{
	/// <summary>キャラクター情報パネルドラッグイベントクラス</summary>
	public class CharacterInfoDragDropItem : UIDragDropItem
	{
		//--------------------------------------------------
		// const定義
		//--------------------------------------------------
		public const string INFO_PANEL_NAME = "InfoPanel";
		public const string CHARACTER_PANEL_NAME = "CharacterPanel";
	    /// <summary>
	    /// OnDragDropMove keeps the accumulated slide between this and 0, so the panel moves at
	    /// most 30 units down.
	    /// </summary>
	    protected const float MAX_SLIDE_AMOUNT = -30f;			// パネル上スワイプ可能量最大値
	    /// <summary>
	    /// OnDragDropRelease withdraws the character only when the slide ends below this, that is,
	    /// pulled down more than 10 units.
	    /// </summary>
	    protected const float ACCEPT_SLIDE_AMOUNT = -10f;		// パネル上スワイプ受理量最大値 
	    /// <summary>
	    /// The slide is also held at the limit once the pointer is more than 15 screen pixels below
	    /// mBeforeDragPosY.
	    /// </summary>
	    protected const float MAX_MOUSE_SLIDE_AMOUNT = 15f;		// パネル上スワイプ可能量最大値(マウス用)

	    protected const float TWEEN_TIME = 0.2f;				// ドラッグ終了時のTween戻りタイム

        protected UnityEngine.Vector2 mTagetPos = UnityEngine.Vector2.zero;

	    //--------------------------------------------------
	    // メンバ変数定義
	    //--------------------------------------------------
	    protected GameObject 					mClone;				// ドラッグ先に生成するクローンオブジェクト
	    protected CharacterInfoPanel 			mCharacterInfoPanel;// 親となるキャラクター情報パネル本体
	    protected UITexture						mInfoPanelTexture;	// 親となるキャラクター情報パネルの「情報パネル」側
	    protected UITexture						mCharacterPanelTexture; //親となるキャラクター情報パネルの「キャラクター画像」側
	    protected static bool					mIsDragDrop;		// 他のドラッグ中は動かないようにするためのstatic変数
		protected DragMode 						mDragMode;			// パネル操作に止らず、場に出したキャラクターを再配置する処理も含めて処理モードとして設定
	    protected float 						mTotalSlideAmount;	// パネルの場合は上下スライドができるため、総スライド量を保存※上を+としている
	    protected float							mPanelTopY;			// パネルの上のy座標
	    protected float							mPanelLeftX;		// パネルの左のx座標
	    protected float							mPanelRightX;		// パネルの右のx座標
	    protected List<GameObject>				mStandingPositionList;	// 立ち位置リストリスト
	    /// <summary>
	    /// MaskUI and MaskFunction as they were before OnDragDropStart added bits, written back on
	    /// each path that ends the drag.
	    /// </summary>
	    protected uint                          mBehindMaskUI;            // 直前のUIマスク情報
	    protected uint                          mBehindMaskFunction;      // 直前のUIマスク情報
	    protected float                         mBeforeDragPosY;    // ドラッグ開始時の場所保持
	   
        /// <summary>
        /// Counts up in Update while mouse button 0 is up but mDragging is still set; past 0.01 the
        /// drag is force-ended.
        /// </summary>
        protected float timer = 0.0f;

		//--------------------------------------------------
		// プロパティ定義
		//--------------------------------------------------
		public static bool IsDragDrop{get{return mIsDragDrop;}}
		public int GetDragMode{ get{ return (int)mDragMode;}}
        public bool Dragging { get { return mDragging; } }

	    //--------------------------------------------------
	    // 初期化
	    //--------------------------------------------------
	    protected void Awake() {
	    	mDragMode = DragMode.NONE;
	    	// Sorted by name; the list is used only to switch all their colliders off after a
	    	// drag.
	    	GameObject[] sp = GameObject.FindGameObjectsWithTag("StandingPosition");
	    	sp = sp.OrderBy(s=>s.name).ToArray();
	    	mStandingPositionList = sp.ToList();

	    	mCharacterInfoPanel = this.transform.GetComponent<CharacterInfoPanel>();
	    	mInfoPanelTexture = this.transform.Find(INFO_PANEL_NAME).transform.GetComponent<UITexture>();
	    	mCharacterPanelTexture = this.transform.Find(CHARACTER_PANEL_NAME).transform.GetComponent<UITexture>();
	    	this.EnebleInfoPanel();
	    }

		//--------------------------------------------------
		// ドラッグスタート
		//--------------------------------------------------
		protected override void OnDragDropStart() {
			var main = BattleMainScene.Instance;

			// With touches, the pointer id is the first touch's fingerId; without touches it is 0
			// unless mouse buttons 0 and 1 are both held, which leaves -1.
			int touchCount = Input.touches.Count();                       
			int fingerId = -1;
			if (0 < touchCount) {
				Touch touch = Input.touches[0];
				fingerId = touch.fingerId;
			} else {
				bool isTouchCount0 = Input.GetMouseButton(0) && Input.GetMouseButton(1) ? true : false;

				if (!isTouchCount0) {
					fingerId = 0;
				}
			}

		// A drag starts only with no other drag running and pointer id 0. The check below also
		// needs no enemy jump, the ON_GAME state, no UI block, this panel's mode at NONE and no
		// sortie lock.
		var isValid = !IsDragDrop && (fingerId == 0);
		if (isValid) {	// ドラッグがなかったら許可

			//キャラクターが移動中じゃなくてゲーム中でUI処理もしてなくてダブルタッチしてない状態
			if (!main.IsJumpingEnemy && (main.GameStatus == BattleMainScene.GameState.ON_GAME) && !main.IsBlockUI && (int)mDragMode == (int)DragMode.NONE && (!main.IsLockSortie) ) {

				// 召喚ポイントが足りているかチェックする
				PlayerStatus playerStatus = main.PlayerStatusList[mCharacterInfoPanel.PlayerListId];
				// The summon-point price checked on the off-field branch below: that drag starts
				// only if the character can sortie and the points cover this cost.
				int cost = playerStatus.SortieCost;

                // 確認
                this.mBehindMaskUI = main.MaskUI;
                this.mBehindMaskFunction = main.MaskFunction;
                // やっていい事だけのマスク有効
                main.MaskUI = main.MaskUI | 1u | 128u | 256u | 512u | 1024u |
                    2048u | 4096u | 8192u | 16384u | 32768u;
                // The bits added to both masks stay until a drag-ending path writes back the
                // values saved just above.
                main.MaskFunction = main.MaskFunction | 256u;

                // A character already on the field can only be slid back toward its panel, and
                // only while bit 2 of MaskFunction is clear; otherwise the masks and block flag
                // are undone and no drag starts.
                if(main.PlayerStatusList[mCharacterInfoPanel.PlayerListId].IsOnField ) {
                    // 設置無効
                    main.IsBlockUI = true;
                    if ( (main.MaskFunction & 2u) == 0 ) {
                        // パネルへドラッグ
                        this.mCharacterInfoPanel.LastDragMode = DragMode.TO_PANEL;
				        this.mDragMode = DragMode.TO_PANEL;
				        mIsDragDrop = true;
				        mTotalSlideAmount = 0f;
						// Start position, pointer y and panel frame edges, which OnDragDropMove
						// uses to clamp the slide and detect leaving the panel.
						mTagetPos = transform.position;
						mBeforeDragPosY = Input.mousePosition.y;
						mPanelTopY = mCharacterInfoPanel.PanelBaseTopEdge.transform.position.y;
						mPanelLeftX = mCharacterInfoPanel.PanelBaseLeftEdge.transform.position.x;
						mPanelRightX = mCharacterInfoPanel.PanelBaseRightEdge.transform.position.x;

				        UnityEngine.Time.timeScale = 0.0f;
				        base.OnDragDropStart();

                    } else {
                    // マスクを外す
                    main.MaskUI = this.mBehindMaskUI;
                    main.MaskFunction = this.mBehindMaskFunction;
                    main.IsBlockUI = false;
                    this.mDragging = false;
                }
			} 
			else if( main.PlayerStatusList[mCharacterInfoPanel.PlayerListId].CanSortie && (main.SummonPoints >= cost) ) {

				// 設置無効
				this.mCharacterInfoPanel.LastDragMode = DragMode.TO_FIELD;
				this.mDragMode = DragMode.TO_FIELD;
				main.IsBlockUI = true;

				// BODYを押下不可能にする
				main.BodyObject.GetComponent<Collider>().enabled = false;
				main.IsDraggingCharacter = true;
				main.DraggingCharacterId = mCharacterInfoPanel.PlayerListId;

				mIsDragDrop = true;
				main.EnebleCircleUiMask();

				// ドラッグ可能(クローン生成)
				mTrans = this.transform;
				// The copy goes under the same parent with this object's local transform, so it
				// stays in the slot while this original is what follows the pointer.
				var newGO = NGUITools.AddChild(transform.parent.gameObject, gameObject);
				var newTrans = newGO.transform;
				var cip = newGO.GetComponent<CharacterInfoPanel>();

				// レイヤーをセット
				NGUITools.SetChildLayer(newGO.transform, LayerMask.NameToLayer("BattleFront"));

				// transformをセット(自身の親に配置するので自身のtransform情報で上書き)
				newTrans.localPosition = mTrans.localPosition;
				newTrans.localRotation = mTrans.localRotation;
				newTrans.localScale = mTrans.localScale;

				// 名前をセット
				newGO.name = transform.gameObject.name;

				// コライダを無効にする（外部からの干渉を防止するため）
				newGO.GetComponent<BoxCollider>().enabled = false;

				// クローン側裏の周辺アニメをオン(半透明にしたり)
				cip.StartListening();
				cip.SDCharacterAnimator.SetTrigger("Wait0");

				// ドラッグ元にUIパネルを追加して描画順を設定
				var p = gameObject.AddComponent<UIPanel>();
				p.depth = 10;
				// 実際にドラッグさせる処理
				var hit = UICamera.lastHit;
				var pos = hit.point;
				mTrans.position = pos;

				// ドラッグ元画像にキャラクター画像セット
				this.EnebleCharacterPanel();

				// The copy, whose collider stays off until MoveReset or the post-sortie frame
				// enables it, is kept for the release handlers.
				mClone = newGO;	//どのクローンかを保持しておく
				UnityEngine.Time.timeScale = 0.0f;
				base.OnDragDropStart();
		     }
             else {
                 // マスクを外す
                main.MaskUI = this.mBehindMaskUI;
                main.MaskFunction = this.mBehindMaskFunction;

                mDragging = false;     // ドラッグを許容しない
             }
			} 
			else {
				mDragging = false;     // ドラッグを許容しない
			}
		} 
		else {
				mDragging = false;     // ドラッグを許容しない
		}}

	    //--------------------------------------------------
	    // ドラッグ中
	    //--------------------------------------------------
	    protected override void OnDragDropMove(Vector2 delta) {
	    	var main = BattleMainScene.Instance;	    

	    	Vector3 pos;
			Vector2 inputPos;
			int pointerId = -1;
			if (0 < Input.touches.Count()) {	// タッチ判定
				Touch touch = Input.touches[0];
				inputPos = touch.position;
				pointerId = touch.fingerId;
			} else {
				inputPos = Input.mousePosition;
				pointerId = 0;
			}

	    	// ドラッグ中かつ自分がドラッグ対象
			if (IsDragDrop && (pointerId == 0)){
				if (mDragMode == DragMode.TO_PANEL) {
					// ドラッグ処理
					pos = main.MainCamera.ScreenToWorldPoint(new Vector3(inputPos.x,inputPos.y, 0f));
					// Slides are vertical only; delta.y is then trimmed to keep the accumulated
					// slide within its range.
					delta.x = 0f;

					mTotalSlideAmount += delta.y;
					// Going above the start snaps back to 0: a total of -5 plus delta 8 gives 3,
					// so delta becomes 8 - 3 = 5 and the total is 0.
					if (0f < mTotalSlideAmount || inputPos.y > mBeforeDragPosY) {
						delta.y = delta.y - mTotalSlideAmount;
						mTotalSlideAmount = 0f;
					} else if (mTotalSlideAmount < MAX_SLIDE_AMOUNT || mBeforeDragPosY - MAX_MOUSE_SLIDE_AMOUNT > inputPos.y) {
						// Past the lower limit the excess is cut: a total of -25 plus delta -10
						// gives -35, so delta becomes -10 + 5 = -5 and the total is held at -30.
						delta.y = delta.y - (mTotalSlideAmount - MAX_SLIDE_AMOUNT);
						mTotalSlideAmount = MAX_SLIDE_AMOUNT;
					}
					
					// Leaving the frame sideways or above its top cancels the slide through
					// releasePanel, which clears mIsDragDrop so later moves stop here.
					if( (pos.x < mPanelLeftX || mPanelRightX < pos.x || mPanelTopY < pos.y) ) {
						releasePanel();
					}
					base.OnDragDropMove(delta);
				} else {
					// Field drags place the original at the pointer, 45 screen pixels higher.
					pos = main.MainCamera.ScreenToWorldPoint(new Vector3(inputPos.x, inputPos.y + 45f,0f));
					mTrans.position = pos;
				}
			}
	    }

	    //--------------------------------------------------
	    // ドラッグ終了
	    //--------------------------------------------------
	    protected override void OnDragDropRelease(GameObject surface) {
			var main = BattleMainScene.Instance;

			bool isSortied = false;
			Vector2 pos = Vector2.zero;
			float seconds = Time.time;

			// BODYを押下可能にする
			main.BodyObject.GetComponent<Collider>().enabled = true;
			main.IsDraggingCharacter = false;
			main.DraggingCharacterId = -1;

			bool isSortieMove = !main.IsJumpingEnemy;

            // マスクを外す
            main.MaskUI = this.mBehindMaskUI;
            main.MaskFunction = this.mBehindMaskFunction;

			// Already false when releasePanel or Update ended this drag first.
			if (mIsDragDrop) {
				mIsDragDrop = false;
				if (mDragMode == DragMode.TO_FIELD) {
						//配置
						Vector3 clonePos = mClone.transform.position;
						// Defaults to the copy left in the slot, so a failed field drop tweens the
						// original back onto it.
						pos = clonePos;	// 最終的に手から放した位置を設定しておいて		
						if (isSortieMove && main.GameStatus == BattleMainScene.GameState.ON_GAME) {
							// 召喚出来るかチェックする
							PlayerStatus playerStatus = main.PlayerStatusList[mCharacterInfoPanel.PlayerListId];
							int cost = playerStatus.SortieCost;
				        	// Needs a drop on an enabled StandingPosition collider with enough
				        	// points; the position's Id is cast to PositionName, and success means
				        	// SortiePlayer returned non-null.
				        	if((null != surface) && ("StandingPosition" == surface.tag) && (main.SummonPoints >= cost) && surface.GetComponent<Collider>().enabled) {
				            	isSortied = null != main.SortiePlayer( mCharacterInfoPanel.PlayerListId, (BattleMainScene.PositionName)surface.GetComponent<StandingPosition>().Id);
	            			}
						}
				} else if (!isSortieMove || ( main.GameStatus != BattleMainScene.GameState.ON_GAME ) || main.PlayerStatusList[mCharacterInfoPanel.PlayerListId].Status == ( int ) BattleMainScene.CharacterState.PERMANENT_DEATH
						|| main.PlayerStatusList[mCharacterInfoPanel.PlayerListId].Status == ( int ) BattleMainScene.CharacterState.ESCAPE || main.IsLockSortie) {
					// キャンセル処理
					this.mDragMode = DragMode.TO_PANEL_CANCEL;
					main.IsBlockUI = false;
					pos = mTagetPos;

					iTween.MoveTo(gameObject, iTween.Hash("x", pos.x, "y", pos.y, "time", TWEEN_TIME,
						"oncomplete", "MoveReset", "oncompletetarget", gameObject));
				} else {
							pos = mTagetPos;
							this.mDragMode = DragMode.TO_PANEL_RELEASE;

							if (mTotalSlideAmount < ACCEPT_SLIDE_AMOUNT) {
								PlayerStatus status;
		                        if( ( main.MaskFunction & 2u ) == 0 ) {
		                            status = main.PlayerStatusList[mCharacterInfoPanel.PlayerListId];
									PlayerObject playerObj = (PlayerObject) status.Controller;
									main.PlayVoice( status.VoiceEscapeClip );
									playerObj.MoveToPanel(this.gameObject);

									// Checks each frame until MoveToPanel reports the move ended,
									// then once clears the mode and withdraws the character with
									// the short remain time.
									Observable.EveryUpdate()
										.Where(_ => playerObj.GetMoveEnd() == true)
										.Take(1)
										.Subscribe(_ => {
											this.mDragMode = DragMode.NONE;
											main.WithdrawalPlayer(mCharacterInfoPanel.PlayerListId, Const.SORTIE_REMAIN_TIME_SHORT);
										});
								}
							} else {
								main.IsBlockUI = false;
								this.mDragMode = DragMode.NONE;
							}
				}
				// On a sortie the original is destroyed and the copy takes its place. The
				// follow-up skips the current frame, by which point Destroy has taken effect,
				// before refreshing panels and enabling the copy.
				if (isSortied) {
					GameObject clone = mClone;
					Destroy(gameObject);

					Observable.EveryUpdate()
						.Skip(1)
						.Take(1)
						.Subscribe(_ => {
							main.UpdateCharacterInfoPanel();
							main.IsBlockUI = false;
							clone.GetComponent<BoxCollider>().enabled = true;
							if (!main.IsMenuOpen) {
								UnityEngine.Time.timeScale = main.TimeScale;
							}
						});
				} else {
					if (!main.IsMenuOpen) {
						UnityEngine.Time.timeScale = main.TimeScale;
					}

					iTween.MoveTo(gameObject, iTween.Hash("x", pos.x, "y", pos.y, "time", TWEEN_TIME,
						"oncomplete", "MoveReset", "oncompletetarget", gameObject));
				}
			} else {
                // 他のドラッグと競合した時
                if (mDragMode == DragMode.TO_PANEL) {
						// Reached when the drag already ended elsewhere: a panel still in TO_PANEL
						// is tweened back to its start, then the mode is reset.
						pos = mTagetPos;
						
						iTween.MoveTo(gameObject, iTween.Hash("x", pos.x, "y", pos.y, "time", TWEEN_TIME,
						"oncomplete", "MoveReset", "oncompletetarget", gameObject));
				}
				this.mDragMode = DragMode.NONE;
			}

		    // Every release path switches off all standing position colliders collected in Awake.
		    mStandingPositionList.ForEach(p=>p.GetComponent<Collider>().enabled = false);
		    base.OnDragDropRelease(surface);
	    }

		//--------------------------------------------------
		// ドラッグしてパネルから離れていたら、元に戻す処理
		//--------------------------------------------------
		protected void releasePanel() {
			// Cancels a slide from inside OnDragDropMove, undoing what OnDragDropStart set. The
			// time scale is restored without checking IsMenuOpen, and TO_PANEL_CANCEL lets
			// MoveReset reset the mode after the tween.
			var main = BattleMainScene.Instance;

			Vector2 pos = Vector2.zero;
			float seconds = Time.time;

			// BODYを押下可能にする
			main.BodyObject.GetComponent<Collider>().enabled = true;
			main.IsDraggingCharacter = false;
			main.DraggingCharacterId = -1;
			main.IsBlockUI = false;

			main.MaskUI = this.mBehindMaskUI;
			main.MaskFunction = this.mBehindMaskFunction;

			UnityEngine.Time.timeScale = main.TimeScale;

			mIsDragDrop = false;
			pos = mTagetPos;

			this.mDragMode = DragMode.TO_PANEL_CANCEL;
			
			iTween.MoveTo(gameObject, iTween.Hash("x", pos.x, "y", pos.y, "time", TWEEN_TIME,
				"oncomplete", "MoveReset", "oncompletetarget", gameObject));

			mStandingPositionList.ForEach(p=>p.GetComponent<Collider>().enabled = false);
		}

		//--------------------------------------------------
		// 強制処理終了
		//--------------------------------------------------
		protected void MoveReset() {

			// Invoked by name from iTween's oncomplete; modes other than TO_FIELD and
			// TO_PANEL_CANCEL are left unchanged.
			var main = BattleMainScene.Instance;
			switch(mDragMode) {
				case DragMode.TO_FIELD:
				// フィールドへの移動時
					// クローンを有効にして自身のドラッグオブジェクトを破棄
					mClone.GetComponent<BoxCollider>().enabled = true;
					Destroy(gameObject);

					Observable.EveryUpdate()
                        .Skip(1)
                        .Take(1)
						.Subscribe(_ => {
							main.IsBlockUI = false;
							// キャラクター情報を召喚不可能に
							main.UpdateCharacterInfoPanel();
						});
					break;
				case DragMode.TO_PANEL_CANCEL:
				// パネルから離れてて戻すとき
					this.mDragMode = DragMode.NONE;
					break;
			}
		}

		//--------------------------------------------------
		// キャラクター画像付きの方を表示する処理
		//--------------------------------------------------
		protected void EnebleCharacterPanel() {
			SetAlpha(mInfoPanelTexture,	0f);					
			SetAlpha(mCharacterPanelTexture,	1f);			
		}

		//--------------------------------------------------
		// キャラクター情報付きの方を表示する処理
		//--------------------------------------------------
		protected void EnebleInfoPanel() {
			SetAlpha(mInfoPanelTexture,	1f);					
			SetAlpha(mCharacterPanelTexture,	0f);			
		}


		//--------------------------------------------------
		// テクスチャにアルファをセットする処理
		//--------------------------------------------------
		protected void SetAlpha(UITexture tex, float alpha) {
			if (null != tex) {
				Color targetAlphaColor = tex.color;
				targetAlphaColor.a = alpha;
				tex.color = targetAlphaColor;
			}
		}

        //--------------------------------------------------
        // 汎用Update
        //--------------------------------------------------
        protected override void Update() {

						// Ends a drag whose release NGUI did not report. fixedDeltaTime keeps its
						// value while timeScale is 0, so with a 0.02 step one such frame already
						// passes 0.01.
						if (!Input.GetMouseButton(0) && mDragging) {
                timer += Time.fixedDeltaTime;
            } else {
                timer = 0.0f;
            }

						if(0.01f < timer) {
                BattleMainScene main = BattleMainScene.Instance;
                // マスクを外す
                main.MaskUI = this.mBehindMaskUI;
                main.MaskFunction = this.mBehindMaskFunction;

                main.BodyObject.GetComponent<Collider>().enabled = true;
                main.IsDraggingCharacter = false;
                main.DraggingCharacterId = -1;

                main.MaskUI = this.mBehindMaskUI;
                main.MaskFunction = this.mBehindMaskFunction;

                if (mIsDragDrop) {
                    mIsDragDrop = false;
                }
                if (mDragging) {
                    mDragging = false;
                }

                Vector2 pos = Vector2.zero;
                // LastDragMode picks the return target: the copy's position for a field drag, the
                // start position for a slide. For any other mode, pos stays zero and mDragMode is
                // unchanged.
                if (this.mCharacterInfoPanel.LastDragMode == DragMode.TO_FIELD) {
                    // 配置
                    Vector3 clonePos = mClone.transform.position;
                    pos = clonePos;	// 移動先を戻す時に使用
                    this.mDragMode = DragMode.TO_FIELD;

            	} else if (this.mCharacterInfoPanel.LastDragMode == DragMode.TO_PANEL) {
                   // キャンセル処理
                    pos = mTagetPos;
                    this.mDragMode = DragMode.TO_PANEL_CANCEL;

                    main.IsBlockUI = false;
                }

                ResetTouchId();

                iTween.MoveTo(gameObject, iTween.Hash("x", pos.x, "y", pos.y, "time", TWEEN_TIME,
                    "oncomplete", "MoveReset", "oncompletetarget", gameObject));

                if (!main.IsMenuOpen) {
                    UnityEngine.Time.timeScale = main.TimeScale;
                }
            }
        }

		//--------------------------------------------------
		// ドラッグ処理モード
		//--------------------------------------------------
		public enum DragMode {
			NONE = 0,
			TO_FIELD = 1,
			TO_PANEL = 2,
			/// <summary>
			/// Set on a slide release until the withdrawal callback or the short-slide path sets
			/// NONE; TO_PANEL_CANCEL marks a return tween that MoveReset resets.
			/// </summary>
			TO_PANEL_RELEASE = 3,
			TO_PANEL_CANCEL = 4,
		}
	}
}
