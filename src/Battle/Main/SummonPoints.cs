/*
 * Shows the scene's current and maximum summon points as text, refreshed by the callback passed to
 * the base StartListening. Awake blanks both labels until the first refresh, and OnDestroy
 * disposes the subscription.
 */
using System;
using UniRx;
using UnityEngine;

namespace Battle.Main
{
	public class SummonPoints : BattleMainListener
	{
		[SerializeField]
		public Numerics CurrentLabel;

		[SerializeField]
		public Numerics MaxLabel;

		protected CompositeDisposable mEventResources = new CompositeDisposable();

		public override void Awake()
		{
			CurrentLabel.Text = string.Empty;
			MaxLabel.Text = string.Empty;
		}

		public IDisposable StartListening()
		{
			IDisposable disposable = StartListening(delegate(BattleMainScene main)
			{
				CurrentLabel.Text = main.SummonPoints.ToString();
				MaxLabel.Text = main.MaxSummonPoints.ToString();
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
