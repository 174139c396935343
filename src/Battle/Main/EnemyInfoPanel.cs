/*
 * Shows the current field enemy's name, face and HP in a window that fades in when an enemy
 * appears and fades out when none remains. Awake hides the window and clears the name.
 * StartListening registers a callback that compares the field enemy with the one it saw last, arms
 * a fade on change and steps the window alpha on each run.
 */
using System;
using UnityEngine;
using UniRx;

namespace Battle.Main
{
	/// <summary>
	/// 敵情報パネルを管理するクラス
	/// </summary>
	public class EnemyInfoPanel : BattleMainListener
	{
		#region SerializeField
		/// <summary>キャラクターの現在の体力を表示するゲージ</summary>
		[SerializeField]
		public Gauge HpGauge = null;
		/// <summary>敵の名前を表示するラベル</summary>
		[SerializeField]
		public UILabel NameLabel = null;
		/// <summary>敵の顔アイコン</summary>
		[SerializeField]
		public UITexture Icon = null;
		#endregion
	
		#region メンバ変数
		/// <summary>ウィンドウのテクスチャ</summary>
		protected UITexture mTexture;
		/// <summary>フェードインを実行するかどうか</summary>
		protected bool mDoFadeIn;
		/// <summary>フェードアウトを実行するかどうか</summary>
		protected bool mDoFadeOut;

		/// <summary>Rx の破棄用変数</summary>
		protected CompositeDisposable mEventResources = new CompositeDisposable();
		#endregion
		
		#region メソッド
		/// <summary>
		/// 初期化
		/// </summary>
		public override void Awake()
		{
			NameLabel.text = string.Empty;
			mTexture = transform.GetComponent<UITexture>();
			var col = mTexture.color;
			col.a = 0;
			mTexture.color = col;
		}
	
		/// <summary>
		/// 更新
		/// </summary>
	    public IDisposable StartListening()
	    {
			// prevEnemy lives in the callback's closure, so each StartListening call tracks
			// changes on its own.
			EnemyStatus prevEnemy = null;
			return StartListening(
				(main) =>
				{
					EnemyStatus enemy = main.FieldEnemy;
					if (prevEnemy != enemy)
					{
						if (null != enemy)
						{
							Color c = mTexture.color;
							if (c.a < 1)
							{
								mDoFadeIn = true;
								mDoFadeOut = false;
							}
				
							// NameLabel を更新
							NameLabel.text = enemy.Name;
							// 現在の HP を更新
							HpGauge.Current = enemy.Hp;
							// Name, max HP and icon are written only when the enemy changes; HP is
							// refreshed on every callback below.
							HpGauge.Max = enemy.MaxHp;
							Icon.mainTexture = enemy.FaceIcon;
						}
						else if (0 < mTexture.color.a)
						{
							mDoFadeIn = false;
							mDoFadeOut = true;
						}
					}
					
					if (mDoFadeIn)
					{
						Color col = mTexture.color;
						// 毎秒 4 の速さでα値を上げていく
						col.a += 4f * Time.deltaTime;

						// At 4 units per second, a full fade from 0 to 1 takes 0.25 seconds, and
						// the clamp ends the fade.
						if (1 <= col.a)
						{
							col.a = 1;
							mDoFadeIn = false;
						}
						mTexture.color = col;
					}
					if (mDoFadeOut)
					{
						Color col = mTexture.color;
						col.a -= 4f * Time.deltaTime;

						if (col.a <= 0)
						{
							col.a = 0;
							mDoFadeOut = false;
						}
						mTexture.color = col;
					}

					// 現在の HP を更新
					if(null != enemy)
					{
						HpGauge.Current = enemy.Hp;
					}
					prevEnemy = main.FieldEnemy;
				}).AddTo(mEventResources);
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
