/*
 * Base behaviour for objects placed on the battle field. Awake records each child sprite's
 * starting depth, so UpdateDepth can shift all of them by one offset. StartListening runs an
 * action every frame until StopListening or OnDestroy disposes it. Initialize binds a CommonStatus
 * to this object and queues the first state. ChangeState only records the next state, and
 * FourceChangeState also sets mCanChangeStatus. The motion key helpers fill in templates from the
 * key name list.
 */
using System;
using System.Linq;
using UnityEngine;
using DataTable;
using Battle.Main;
using UniRx;

namespace Battle.Main
{
	/// <summary>
	/// EnemyやCharacterなどバトル場に配置されるオブジェクトの
	/// 共通動作を定義する
	/// </summary>
	public class BattleObject : MonoBehaviour
	{
		protected int mId;
		protected int mNextStatus;
		protected int mStatus;
		protected bool mCanChangeStatus;
		protected bool mIsFourceChangeStatus;
		protected Animator mAnimator;
		protected float mAnimStartTime;
		protected CommonStatus mCharacterStatus;
		protected string[] mKeyNameList;

		/// <summary>
		/// StopListening disposes this container and then replaces it, so listening can start again
		/// afterwards. UniRx disposes anything added to an already disposed CompositeDisposable at
		/// once.
		/// </summary>
		protected CompositeDisposable mEventResources = new CompositeDisposable();

		protected UISprite[] mSprites;
		/// <summary>
		/// Holds each sprite's depth from Awake, at the same index as mSprites.
		/// </summary>
		protected int[] mBaseDepthValues;

		//状態毎に呼ぶデリゲート;
		protected Action<BattleMainScene, bool>[] mStateDelegateList;

		/// <summary>
		/// キャラクターのステータス
		/// </summary>
		public CommonStatus CharacterStatus 
		{
			get { return mCharacterStatus; }
		}

		protected void Awake()
		{
			var sprites = mSprites = GetComponentsInChildren<UISprite>();
			var num = sprites.Length;
			var values = new int[num];
			for(int i = 0;i < num;i++)
			{
				values[i] = sprites[i].depth;
			}
			mBaseDepthValues = values;
		}

		public void StartListening(Action<BattleMainScene> action)
		{
			Observable.EveryUpdate()
				.Select(_ => BattleMainScene.Instance)
				.Where(i=>!i.IsMenuOpen)
				.Subscribe(i =>action(i))
				.AddTo(mEventResources);
		}

		public void StopListening()
		{
			mEventResources.Dispose();
			mEventResources = new CompositeDisposable();
		}

		//状態変更
		public void ChangeState(int status)
		{
			mNextStatus = status;
		}

		public void FourceChangeState(int status)
		{
			mNextStatus = status;
			mCanChangeStatus = true;
		}

		public void UpdateDepth(int depth)
		{
			var sprites = mSprites;
			var num = sprites.Length;
			var values = mBaseDepthValues;
			for (int i = 0; i < num; i++)
			{
				// Each call offsets from the saved depth, not the current one, so calls do not add
				// up. Example: saved depths 3 and 5 with UpdateDepth(150) give 153 and 155 every
				// time.
				sprites[i].depth = values[i] + depth;
			}
		}

		public virtual void OnDestroy()
		{
			StopListening();
			if (mCharacterStatus != null)
			{
				mCharacterStatus.Controller = null;
			}
		}

		//初期化
		protected virtual void Initialize(int initStatus,CommonStatus status,BattleObject controller)
		{
			status.LastAttackTime = Time.time;
			status.Controller = controller;
			status.IsOnField = true;
			status.Status = -1;
			mAnimator = transform.GetComponent<Animator>();
			mAnimator.updateMode = AnimatorUpdateMode.Normal;
			mCharacterStatus = status;
			mCanChangeStatus = true;
			ChangeState(initStatus);
			// This runs after ChangeState, so the current state (-1) differs from the queued
			// initStatus.
			mStatus = -1;
		}

		//タイムライン用のタグに対応した状態名を黒板から読み込む処理に使うキー名リストを追加
		protected void SetMotionKeyNameList(string[] list)
		{
			mKeyNameList = list;
		}

		protected void SetStateDelegateList(System.Action<BattleMainScene, bool>[] list)
		{
			mStateDelegateList = list;
		}

		//重要：戦闘中にタグ変更する場合に再度取得する必要がある
		protected string GetMotionKeyName(string name, int param0 = 0)
		{
			if (name.IndexOf("{0}") != -1)
			{
				name = string.Format(name, param0);
			}

			// Trailing whitespace and every CR/LF are removed, whether or not the name was
			// formatted.
			return name.TrimEnd().Replace("\r", string.Empty).Replace("\n", string.Empty);
		}

		//敵Characterで使う。
		//状態の指定でキーの分岐を行う
		protected string GetMotionKeyName(int state, int param0 = 0, int param1 = 0)
		{
			string name = mKeyNameList[state];

			if (name.IndexOf("{0}") != -1)
			{
				name = string.Format(name, param0, param1);
			}

			// Catches templates that contain only {1}. A template with {0} already had both
			// placeholders filled above, since both arguments are passed.
			if (name.IndexOf("{1}") != -1)
			{
				name = string.Format(name, param0, param1);
			}

			return name;
		}
	}
}
