/*
 * Shows the end-of-quest result screen: player level, experience, party cost and AP, plus one
 * panel per party card, comparing the snapshot taken before the battle with the current player
 * data. Open fills the labels, builds the card panels, then chains two coroutines so the player
 * experience gauge animates first and the card panels animate after it. Both coroutines read
 * fields that Open sets, so Open must run before them. Pressing OK disposes the subscription,
 * which ends any animation still running.
 */
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using System;
using UniRx;
using static WebAPI.Gen.EndBattle;

namespace Battle.Main
{
	public class QuestResultScreen : PauseScreen
	{
		[SerializeField] public GameObject LevelUpContentsObject;
		/// <summary>
		/// When the player levels up, the fields ending in 1 keep the pre-battle values and the
		/// fields ending in 2 receive the animated ones; otherwise only the fields ending in 1 are
		/// updated.
		/// </summary>
		[SerializeField] public UILabel PlayerLevel1;
		[SerializeField] public UILabel PlayerLevel2;
		[SerializeField] public UILabel PlayerGainExpLabel;
		[SerializeField] public UILabel PlayerToNextLevelLabel;
		[SerializeField] public Gauge PlayerExpGauge;
		[SerializeField] public UILabel PartyCost1;
		[SerializeField] public UILabel PartyCost2;
		[SerializeField] public UILabel Ap1;
		[SerializeField] public UILabel Ap2;
		[SerializeField] public UILabel CardExp1;
		[SerializeField] public UILabel CardExp2;
		[SerializeField] public GameObject MemberPrefab;
		[SerializeField] public GameObject PartyListContainer;

		/// <summary>
		/// Holds the chained animation subscription so OnClickOkButton can cut it short.
		/// </summary>
		protected CompositeDisposable mEventResources = new CompositeDisposable();
		protected List<PartyMemberPanel> mPanelList = new List<PartyMemberPanel>();
		protected EndBattleResponse.ResultPlayerInfo mPlayerInfo;
		protected BattleMainScene.TmpPlayerData mPrevPlayerData;
		protected bool mIsPlayerLevelUp;
		/// <summary>
		/// Level cap read from the PLAYER_LIMIT_LEVEL setting; levels above it are clamped and it
		/// has no next level.
		/// </summary>
		protected int mMaxLevel;
		
		protected override void Awake()
		{
			base.Awake();
			if (null != MemberPrefab)
			{
				// The prefab serves as a hidden template; each clone is activated on its own in
				// Open.
				MemberPrefab.SetActive(false);
			}
		}
		
		public void Open(BattleMainScene.TmpPlayerData prevPlayerData)
		{
			Open ();

			var result = BattleMainScene.Instance.Context.EndBattleResult;
			var level_up_animate_coroutine = Observable.FromCoroutine(this.PlayerExpAnimations);
			var card_exp_animate_coroutine = Observable.FromCoroutine(this.CardsExpAnimations);
			
			// The animations later read mPlayerInfo and mPrevPlayerData, so both are set before
			// the subscription is made.
			EndBattleResponse.ResultPlayerInfo prPlayerInfo = mPlayerInfo = result.result_player_info;
			mPrevPlayerData = prevPlayerData;
			mMaxLevel = Int32.Parse(MasterData.Get<Data.Gen.MstSettingParams>("PLAYER_LIMIT_LEVEL").sp_value);
			
			this.mIsPlayerLevelUp = (null != prPlayerInfo.level_up_info);
			LevelUpContentsObject.SetActive(mIsPlayerLevelUp);
			if (mIsPlayerLevelUp)
			{
				var status = prevPlayerData.Status;
				PlayerLevel1.text = status.Level.ToString();
				PartyCost1.text = status.PartyCost.ToString();
				Ap1.text = status.MaxAP.ToString();
			}
			
			// Empty party slots are dropped before Select, so index counts only the filled slots
			// and the columns stay contiguous.
			var members = PlayerData.Status.GetMainParty().GetMembers().Where (m => null != m);
			mPanelList.Clear ();
			foreach (var pair in members.Select((value, index) => new{index, value})) {
				int index = pair.index;
				Data.Player.Card m = pair.value;
				
				var col = NGUITools.AddChild (PartyListContainer, MemberPrefab);
				var panel = col.GetComponent<PartyMemberPanel>();
				NGUITools.SetChildLayer (col.transform, LayerMask.NameToLayer ("BattlePopup"));
				panel.SetInfo(index, prPlayerInfo.card_exp, m, mPrevPlayerData.Card[m.Id]);
				mPanelList.Add(panel);
				
				col.name = string.Format ("Column_{0}", index);
				col.SetActive (true);
			}
			PartyListContainer.GetComponent<UIGrid>().Reposition();
			CardExp1.text = mPrevPlayerData.Status.CardExp.ToString();
			CardExp2.text = PlayerData.Status.CardExp.ToString();			    
			
			// SelectMany starts the card animation only after the player animation finishes.
			level_up_animate_coroutine
				.SelectMany(_ => card_exp_animate_coroutine)
				.Subscribe()
				.AddTo(mEventResources);
		}
		
		public void OnClickOkButton()
		{
			mEventResources.Dispose();
			IsDone = true;
		}
		
		protected IEnumerator PlayerExpAnimations()
		{
			var preStatus = mPrevPlayerData.Status;
			var curStatus = PlayerData.Status;
			int gainExp = mPlayerInfo.exp;
			
			bool isUpdateState = false;
			
			int exp = preStatus.Exp;
			int addedExp = 0;
			// Finds the level the old experience falls in, searching between the old level and one
			// above the new level.
			var level = GetLevel(preStatus.Level, curStatus.Level + 1, exp);
			var curLevelInfo = MasterData.Get<Data.Gen.MstPlayerLevel>(level.ToString());
			var nextLevelInfo = mMaxLevel != level ? MasterData.Get<Data.Gen.MstPlayerLevel>((level + 1).ToString()) : null;
			// maxExp is the width of the current level's band, for example 1500 − 900 = 600; at
			// the level cap it is the cap level's own threshold.
			int maxExp = (int)(null == nextLevelInfo ? curLevelInfo.mpl_exp : nextLevelInfo.mpl_exp - curLevelInfo.mpl_exp);

			UpdatePlayerInfos(level, exp, maxExp, gainExp, curLevelInfo, nextLevelInfo);
			if (gainExp <= 0)
			{
				yield break;
			}
			yield return null;
			
			// Adds about maxExp × deltaTime per frame, so each level's band fills in roughly one
			// second; at 0.016 s per frame and 600 experience that is round(9.6) = 10.
			int addValue = Math.Max(1, (int)Math.Round(maxExp * Time.deltaTime));
			while (gainExp >= addValue)
			{
				if (isUpdateState)
				{
					level = GetLevel(preStatus.Level, curStatus.Level + 1, exp);
					curLevelInfo = MasterData.Get<Data.Gen.MstPlayerLevel>(level.ToString());
					nextLevelInfo = mMaxLevel != level ? MasterData.Get<Data.Gen.MstPlayerLevel>((level + 1).ToString()) : null;
					maxExp = (int)(null == nextLevelInfo ? curLevelInfo.mpl_exp : nextLevelInfo.mpl_exp - curLevelInfo.mpl_exp);
					isUpdateState = false;
				}
				
				gainExp -= addValue;
				exp += addValue;
				addedExp += addValue;

				// On crossing the next threshold, exp is clamped to that threshold and the surplus
				// goes back into gainExp, so the next pass can recompute the level and band before
				// adding more.
				if (null != nextLevelInfo && exp >= nextLevelInfo.mpl_exp)
				{
					int surplus = exp - (int)nextLevelInfo.mpl_exp;
					gainExp += surplus;
					exp -= surplus;
					addedExp -= surplus;
					isUpdateState = true;
				}

				UpdatePlayerInfos(level, exp, maxExp, gainExp, curLevelInfo, nextLevelInfo);
				
				addValue = Math.Max(1, (int)Math.Round(maxExp * Time.deltaTime));
				yield return null;
			}
			// A remainder smaller than one step is never animated; the final frame jumps straight
			// to the server's level and total experience.
			level = curStatus.Level;
			curLevelInfo = MasterData.Get<Data.Gen.MstPlayerLevel>(level.ToString());
			nextLevelInfo = mMaxLevel != level ? MasterData.Get<Data.Gen.MstPlayerLevel>((level + 1).ToString()) : null;
			maxExp = (int)(null == nextLevelInfo ? curLevelInfo.mpl_exp : nextLevelInfo.mpl_exp - curLevelInfo.mpl_exp);
			exp = mPlayerInfo.total_exp;
			UpdatePlayerInfos(level, exp, maxExp, mPlayerInfo.exp, curLevelInfo, nextLevelInfo);

			yield return new WaitForSeconds(1.0f);
		}
		
		protected void UpdatePlayerInfos(int level, int exp, int maxExp, int gainExp, Data.Gen.MstPlayerLevel curLevelInfo, Data.Gen.MstPlayerLevel nextLevelInfo)
		{
			// The gauge shows experience within the current band, but absolute experience at the
			// level cap.
			long curExp = null == nextLevelInfo ? exp : exp - curLevelInfo.mpl_exp;
			
			PlayerExpGauge.SetValue(curExp, maxExp);

			UILabel levelLabel = false == mIsPlayerLevelUp ? PlayerLevel1 : PlayerLevel2;
			UILabel partyCostLabel = false == mIsPlayerLevelUp ? PartyCost1 : PartyCost2;
			UILabel apLabel = false == mIsPlayerLevelUp ? Ap1 : Ap2;

			levelLabel.text = level.ToString();
			partyCostLabel.text = curLevelInfo.mpl_cost.ToString();
			apLabel.text = curLevelInfo.mpl_ap.ToString();
			
			PlayerToNextLevelLabel.text = (maxExp - curExp).ToString();
			PlayerGainExpLabel.text = string.Format("+{0}", gainExp);
		}
		
		/// <summary>
		/// Scans downward and returns the highest level whose threshold is at most exp, clamped to
		/// mMaxLevel; if no level in the range matches, it returns −1.
		/// </summary>
		protected int GetLevel(int from, int to, int exp)
		{
			int level = -1;
			for (int i = to; i >= from; --i)
			{
				var info = MasterData.Get<Data.Gen.MstPlayerLevel>(i.ToString());
				if (info.mpl_exp <= exp)
				{
					level = i;
					break;
				}
			}
			return mMaxLevel >= level ? level : mMaxLevel;
		}
		
		protected IEnumerator CardsExpAnimations()
		{
			foreach (var panel in mPanelList)
			{
				panel.StartAnimation();
			}
			
			// Polls once per frame until every panel reports done, then holds the result on screen
			// for one second before stopping the panels.
			while (false == mPanelList.All(p => p.IsDone))
			{
				yield return null;
			}
			yield return new WaitForSeconds(1.0f);
			
			foreach (var panel in mPanelList)
			{
				panel.StopAnimation();
			}
		}
	}
}
