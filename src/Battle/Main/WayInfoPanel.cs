/*
 * Header panel showing way progress on a gauge, the enemy count, the remaining distance, and
 * dropped gold and items counting upward. StartListening sets the fixed values once and shows any
 * gold bonus from the leader skill. Each callback after that eases the gold figure, raises the
 * item figure by one and fires an alert when an enemy jump ends.
 */
using System;
using UniLinq;
using UniRx;
using UnityEngine;

namespace Battle.Main
{
	public class WayInfoPanel : BattleMainListener
	{
		[SerializeField]
		public RestGauge RestGauge;

		[SerializeField]
		public Numerics CurrentEnemyLabel;

		[SerializeField]
		public Numerics MaxEnemyLabel;

		[SerializeField]
		public Numerics RestDistanceLabel;

		[SerializeField]
		public Numerics GetGoldLabel;

		[SerializeField]
		public Numerics GetItemLabel;

		[SerializeField]
		public Numerics GoldUpValue;

		[SerializeField]
		public Animator MoveAlert;

		[SerializeField]
		public UILabel MoveAlertLabel;

		protected float mCurrentDrawItemNum;

		protected float mCurrentDrawGoldNum;

		protected float mIncreaseGoldNum;

		protected int mMaxEnemyCount;

		protected bool mIsJumpingEnemyBefore;

		protected CompositeDisposable mEventResources = new CompositeDisposable();

		public IDisposable StartListening()
		{
			BattleMainScene scene = BattleMainScene.Instance;
			mMaxEnemyCount = scene.EnemyStatusList.Count;
			MaxEnemyLabel.IsZeroFix = true;
			MaxEnemyLabel.Text = mMaxEnemyCount.ToString();
			RestGauge.Max = scene.WayLength;
			mCurrentDrawGoldNum = 0f;
			GetGoldLabel.Text = 0.ToString();
			GetItemLabel.Text = 0.ToString();
			LeaderSkill leaderSkill = scene.Context.StageInfo.LeaderSkill;
			System.Collections.Generic.List<PlayerStatus> list = scene.PlayerStatusList;
			// Checks every leader skill effect coded 8 that affects at least one player
			// (IsAffectedLeaderSkill at that index) and shows its parameter to one decimal, so 1.5
			// shows as "1.5".
			for (int i = 0; i < leaderSkill.Effect.Length; i++)
			{
				if (leaderSkill.Effect[i] != 8)
				{
					continue;
				}
				// Count() runs at once, so the lambda sees this iteration's i.
				int affectedCount = list.Where((PlayerStatus p) => p.IsAffectedLeaderSkill[i]).Count();
				if (affectedCount > 0)
				{
					GoldUpValue.gameObject.SetActive(true);
					GoldUpValue.Prefix = "coin_up_number_";
					GoldUpValue.Text = leaderSkill.EffectParam[i].ToString("F1");
				}
			}
			IDisposable disposable = StartListening(delegate(BattleMainScene main)
			{
				if (main.DropGold != mCurrentDrawGoldNum)
				{
					if (mIncreaseGoldNum == 0f)
					{
						// The step is fixed on the first frame of a gain as the gap times that
						// frame's delta time: a gap of 300 at 1/60 s adds 5 per frame until the
						// target is reached and the step resets to 0.
						mIncreaseGoldNum = (main.DropGold - mCurrentDrawGoldNum) * Time.deltaTime;
					}
					mCurrentDrawGoldNum += mIncreaseGoldNum;
					if (main.DropGold <= mCurrentDrawGoldNum)
					{
						mCurrentDrawGoldNum = main.DropGold;
						mIncreaseGoldNum = 0f;
					}
					GetGoldLabel.Text = ((int)mCurrentDrawGoldNum).ToString();
				}
				int dropItemNum = UniLinq.Enumerable.Sum(main.DropItem);
				if (dropItemNum != mCurrentDrawItemNum)
				{
					// Items go up by one per callback until they reach the summed drop count.
					mCurrentDrawItemNum++;
					if (dropItemNum <= mCurrentDrawItemNum)
					{
						mCurrentDrawItemNum = dropItemNum;
					}
					GetItemLabel.Text = ((int)mCurrentDrawItemNum).ToString();
				}
				RestGauge.Current = main.CurrentPosition;
				// Shows a 1-based index while enemies remain; past the last one it shows the raw
				// index, so with 5 enemies the label stays at 5.
				if (main.CurrentEnemyIndex < mMaxEnemyCount)
				{
					CurrentEnemyLabel.IsZeroFix = true;
					CurrentEnemyLabel.Text = (main.CurrentEnemyIndex + 1).ToString();
				}
				else
				{
					CurrentEnemyLabel.IsZeroFix = true;
					CurrentEnemyLabel.Text = main.CurrentEnemyIndex.ToString();
				}
				RestDistanceLabel.Text = ((int)Math.Round((double)main.RestDistance)).ToString();
				// Fires on the frame IsJumpingEnemy changes from true to false.
				if (!main.IsJumpingEnemy && mIsJumpingEnemyBefore)
				{
					MoveAlert.SetTrigger("Alert");
					MoveAlertLabel.text = main.DecreasedMoveDistance.ToString();
				}
				mIsJumpingEnemyBefore = main.IsJumpingEnemy;
			});
			return disposable.AddTo(mEventResources);
		}

		public override void OnDestroy()
		{
			mEventResources.Dispose();
			mEventResources.Clear();
		}
	}
}
