/*
 * Shows the post-battle experience result as a pause screen. Open fills the pre-battle labels from
 * the saved previous player data and builds one panel per non-null main-party member. It then
 * chains two coroutines so the player experience count-up runs first and the card experience
 * transfer runs after it. Both coroutines read and clear the shared mIsClicked flag set by
 * OnClickOkButton, so one tap either skips the running count-up or cuts short a one-second hold.
 * Once a level-up occurs, mIsPlayerLevelUp switches UpdatePlayerInfos from the first set of labels
 * to the second.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Battle.Main
{
	public class ExpResultScreen : PauseScreen
	{
		[SerializeField]
		public GameObject LevelUpContentsObject;
		[SerializeField]
		public UILabel PlayerLevel1;
		[SerializeField]
		public UILabel PlayerLevel2;
		[SerializeField]
		public UILabel PlayerGainExpLabel;
		[SerializeField]
		public UILabel PlayerToNextLevelLabel;
		[SerializeField]
		public Gauge PlayerExpGauge;
		[SerializeField]
		public UILabel PartyCost1;
		[SerializeField]
		public UILabel PartyCost2;
		[SerializeField]
		public UILabel Ap1;
		[SerializeField]
		public UILabel Ap2;
		[SerializeField]
		public UILabel CardExp1;
		[SerializeField]
		public UILabel CardExp2;
		[SerializeField]
		public GameObject MemberPrefab;
		[SerializeField]
		public GameObject PartyListContainer;

		[SerializeField]
		public Animation FxPlayerLevelUp;
		[SerializeField]
		public GameObject ExpUpPoint;
		[SerializeField]
		public UILabel ExpUpPointLabel;

		/// <summary>
		/// Server result for the battle: exp is the player experience gained, total_exp is what a
		/// skipped count jumps to, card_exp is the card experience counted down, and total_card_exp
		/// caps the card total.
		/// </summary>
		protected WebAPI.Gen.EndBattle.EndBattleResponse.ResultPlayerInfo mPlayerInfo;
		/// <summary>
		/// Pre-battle snapshot. Its Status supplies the starting level, exp, party cost, AP and
		/// card exp, and Card is looked up by member Id for each panel.
		/// </summary>
		protected BattleMainScene.TmpPlayerData mPrevPlayerData;
		protected List<PartyMemberPanel> mPanelList = new List<PartyMemberPanel>();
		/// <summary>
		/// Once set, UpdatePlayerInfos writes to the second level, cost and AP labels instead of
		/// the first.
		/// </summary>
		protected bool mIsPlayerLevelUp;
		/// <summary>
		/// Read from the PLAYER_LIMIT_LEVEL setting. At this level no next-level row is fetched,
		/// and GetLevel clamps its result to it.
		/// </summary>
		protected int mMaxLevel;
		protected int mTotalCardExp;

		/// <summary>
		/// Set by OnClickOkButton and consumed by whichever phase is running. Each phase clears it
		/// so that a single tap does not also skip the phases after it.
		/// </summary>
		protected bool mIsClicked;
		protected UniRx.CompositeDisposable mEventResources = new UniRx.CompositeDisposable();

		protected override void Awake()
		{
			base.Awake();
			// The prefab is a template that stays in the scene. Hiding it keeps it out of sight,
			// while each clone is activated on its own in Open.
			if (null != MemberPrefab)
			{
				MemberPrefab.SetActive(false);
			}
		}

		public void Open(BattleMainScene.TmpPlayerData prevPlayerData, int totalCardExp = 0)
		{
			base.Open();

			var context = BattleMainScene.Instance;
			var info = context.Context.EndBattleResult;

			// These only wrap the coroutines. Nothing runs until the chain at the end of Open
			// subscribes, by which point the fields below are filled.
			var playerExpAnimations = UniRx.Observable.FromCoroutine(PlayerExpAnimations);
			var cardsExpAnimations = UniRx.Observable.FromCoroutine(CardsExpAnimations);

			LevelUpContentsObject.SetActive(false);

			mTotalCardExp = totalCardExp;
			var playerInfo = mPlayerInfo = info.result_player_info;
			mPrevPlayerData = prevPlayerData;

			var maxLevel = mMaxLevel = int.Parse(MasterData.Get<Data.Gen.MstSettingParams>("PLAYER_LIMIT_LEVEL").sp_value);

			var status = prevPlayerData.Status;
			// The label's existing text serves as the format pattern, and the level fills its {0}
			// placeholder.
			PlayerLevel1.text = string.Format(PlayerLevel1.text, status.Level);
			PartyCost1.text = status.PartyCost.ToString();
			Ap1.text = status.MaxAP.ToString();

			// Null slots are dropped before indexing, so panel indices and names stay dense:
			// members in slots 0 and 2 become Column_0 and Column_1.
			var members = PlayerData.Status.GetMainParty().GetMembers().Where(m => null != m);
			mPanelList.Clear();
			foreach(var data in members.Select((value, index) => new { index, value }))
			{
				var i = data.index;
				var member = data.value;

				var obj = NGUITools.AddChild(PartyListContainer, MemberPrefab);
				var panel = obj.GetComponent<PartyMemberPanel>();
				// Sets the layer on the clone and all of its children.
				NGUITools.SetChildLayer(obj.transform, LayerMask.NameToLayer("BattlePopup"));
				panel.SetInfo(i, playerInfo.card_exp, member, mPrevPlayerData.Card[member.Id]);
				mPanelList.Add(panel);
				obj.name = string.Format("Column_{0}", i);
				obj.SetActive(true);
			}
			// The grid is laid out once, after every clone has been added.
			PartyListContainer.GetComponent<UIGrid>().Reposition();

			CardExp1.text = mPlayerInfo.card_exp.ToString();
			CardExp2.text = mPrevPlayerData.Status.CardExp.ToString();

			var stage = context.Context.StageInfo;

			var leaderSkill = stage.LeaderSkill;
			var playerGroup = context.PlayerStatusList;
			var effect = SkillEffectTypes.DROPITEM_EXP_UP;
			// 演出
			for( int i = 0; i < leaderSkill.Effect.Length; i++ )
			{
				// Effect, EffectParam and IsAffectedLeaderSkill are parallel by slot index. The
				// badge shows when any player status is affected by a drop-exp-up slot. If several
				// such slots match, the last one's multiplier is the one displayed.
				if( leaderSkill.Effect[i] == (int)effect )
				{
					var count = playerGroup.Where( p => p.IsAffectedLeaderSkill[i] == true ).Count();
					if( count > 0 )
					{
						ExpUpPoint.SetActive( true );
						ExpUpPointLabel.text = string.Format("{0}倍",leaderSkill.EffectParam[i].ToString("F1"));
					}

				}
			}





			// SelectMany subscribes to the card coroutine only when the player coroutine
			// completes, so the two phases run strictly in sequence.
			playerExpAnimations
				.SelectMany(_ => cardsExpAnimations)
				.Subscribe()
				.AddTo(mEventResources);
		}

		public void OnClickOkButton()
		{
			mIsClicked = true;
		}

		protected IEnumerator PlayerExpAnimations()
		{
			var preStatus = mPrevPlayerData.Status;
			var curStatus = PlayerData.Status;

			var gainExp = mPlayerInfo.exp;

			var isUpdateState = false;
			var exp = preStatus.Exp;
			var addedExp = 0;
			// The upper bound of curStatus.Level + 1 lets the search look one row past the final
			// level. The search still starts no lower than the pre-battle level.
			var level = GetLevel(preStatus.Level, curStatus.Level + 1, exp);
			var curLevelInfo = MasterData.Get<Data.Gen.MstPlayerLevel>(level.ToString());
			var nextLevelInfo = mMaxLevel != level ? MasterData.Get<Data.Gen.MstPlayerLevel>((level + 1).ToString()) : null;
			// maxExp is the width of the current level band and serves as the gauge's full range.
			// At max level there is no next row, so the level's own cumulative mpl_exp is used
			// instead. For example, rows of 1000 and 1500 give a range of 500.
			var maxExp = (int)(null == nextLevelInfo ? curLevelInfo.mpl_exp : nextLevelInfo.mpl_exp - curLevelInfo.mpl_exp);
			UpdatePlayerInfos(level, exp, maxExp, gainExp, curLevelInfo, nextLevelInfo);
			// With nothing gained, the screen is drawn once and the coroutine ends. The card phase
			// then starts at once, without the one-second holds.
			if (0 < gainExp)
			{
				yield return null;
			}
			else
			{
				yield break;
			}

			// カウントアップ演出
			var timer = Time.time;
			// One-second hold before counting starts. A tap ends it early and is consumed here, so
			// it does not also skip the count.
			while (1f > Time.time - timer)
			{
				if (mIsClicked)
				{
					mIsClicked = false;
					break;
				}

				yield return null;
			}

			// The step size lets a full band fill in about one second at the current frame time.
			// For example, maxExp 500 at 60 fps (deltaTime about 0.0167) gives 8 per frame.
			var addValue = (int)System.Math.Round(maxExp * Time.deltaTime);
			if (0 >= addValue)
			{
				addValue = 1;
			}
			while (0 < gainExp)
			{
				if (gainExp < addValue)
				{
					addValue = gainExp;
				}
				gainExp -= addValue;
				exp += addValue;
				addedExp += addValue;

				SoundManager.Play(SoundID.SE_0053, true, 2);


				// When the next threshold is crossed, the overshoot goes back into gainExp so that
				// exp stops exactly on the threshold. For example, threshold 1500, exp 1495 and
				// step 8 give 1503; the surplus of 3 is returned and exp becomes 1500.
				if (null != nextLevelInfo && exp >= nextLevelInfo.mpl_exp)
				{
					var surplus = exp - (int)nextLevelInfo.mpl_exp;
					gainExp += surplus;
					exp -= surplus;
					addedExp -= surplus;

					FxPlayerLevelUp.Stop();
					FxPlayerLevelUp.Play();
					SoundManager.Play(SoundID.SE_0054, false, 2);

					isUpdateState = true;

					mIsPlayerLevelUp = true;
					LevelUpContentsObject.SetActive(true);
				}

				if (isUpdateState)
				{
					// The level is re-read from the new exp, and the band and gauge range are
					// rebuilt from that level's rows.
					level = GetLevel(preStatus.Level, curStatus.Level + 1, exp);
					curLevelInfo = MasterData.Get<Data.Gen.MstPlayerLevel>(level.ToString());
					nextLevelInfo = mMaxLevel != level ? MasterData.Get<Data.Gen.MstPlayerLevel>((level + 1).ToString()) : null;
					maxExp = (int)(null == nextLevelInfo ? curLevelInfo.mpl_exp : nextLevelInfo.mpl_exp - curLevelInfo.mpl_exp);
					isUpdateState = false;
				}

				UpdatePlayerInfos(level, exp, maxExp, gainExp, curLevelInfo, nextLevelInfo);
				// The step is recomputed from the new level's range after every tick, with a
				// floor of 1 so the count always advances.
				addValue = System.Math.Max(1, (int)System.Math.Round(maxExp * Time.deltaTime));

				if (mIsClicked)
				{
					// On a tap, the count jumps to the server's final level and total_exp, with
					// remaining gain shown as 0. The level-up effect plays here if the level
					// reached so far differs from the final level.
					if (level != curStatus.Level)
					{
						FxPlayerLevelUp.Stop();
						FxPlayerLevelUp.Play();

						mIsPlayerLevelUp = true;
						LevelUpContentsObject.SetActive(true);
					}

					level = curStatus.Level;
					curLevelInfo = MasterData.Get<Data.Gen.MstPlayerLevel>(level.ToString());
					nextLevelInfo = mMaxLevel != level ? MasterData.Get<Data.Gen.MstPlayerLevel>((level + 1).ToString()) : null;
					maxExp = (int)(null == nextLevelInfo ? curLevelInfo.mpl_exp : nextLevelInfo.mpl_exp - curLevelInfo.mpl_exp);
					exp = mPlayerInfo.total_exp;
					UpdatePlayerInfos(level, exp, maxExp, 0, curLevelInfo, nextLevelInfo);

					break;
				}

				yield return null;
			}

			// Holds for one second after counting. mIsClicked is cleared afterwards whether or not
			// a tap ended the hold.
			timer = Time.time;
			while (1f > Time.time - timer)
			{
				if (mIsClicked)
				{
					break;
				}

				yield return null;
			}
			mIsClicked = false;
		}

		protected void UpdatePlayerInfos(int level, int exp, int maxExp, int gainExp, Data.Gen.MstPlayerLevel curLevelInfo, Data.Gen.MstPlayerLevel nextLevelInfo)
		{
			// Converts cumulative exp into progress within the band. For example, exp 1200 with a
			// level start of 1000 gives 200 of 500 on the gauge and 300 to the next level. At max
			// level, cumulative exp is shown as is.
			var currentExp = (null == nextLevelInfo
						   	? exp
						   	: exp - curLevelInfo.mpl_exp);
			PlayerExpGauge.SetValue(currentExp, maxExp);
			var targetLevel = (!mIsPlayerLevelUp) ? PlayerLevel1 : PlayerLevel2;
			var targetPartyCost = (!mIsPlayerLevelUp) ? PartyCost1 : PartyCost2;
			var targetAp = (!mIsPlayerLevelUp) ? Ap1 : Ap2;
			targetLevel.text = string.Format("Rank.{0}", level);
			targetPartyCost.text = curLevelInfo.mpl_cost.ToString();
			targetAp.text = curLevelInfo.mpl_ap.ToString();
			PlayerToNextLevelLabel.text = (maxExp - currentExp).ToString();
			PlayerGainExpLabel.text = string.Format("+{0}", gainExp);

			// After a level-up, the post-level cost and AP labels turn yellow if they differ from
			// the pre-battle values.
			if (mIsPlayerLevelUp)
			{
				var color = new Color(1, 1, 0);
				var status = mPrevPlayerData.Status;
				if (status.PartyCost != curLevelInfo.mpl_cost)
				{
					PartyCost2.color = color;
				}
				if (status.MaxAP != curLevelInfo.mpl_ap)
				{
					Ap2.color = color;
				}
			}
		}

		/// <summary>
		/// Scans from `to` down to `from` and returns the highest level whose cumulative mpl_exp is
		/// at or below exp. If no level qualifies, it returns `from`, and the result is capped at
		/// mMaxLevel. For example, from 5 to 7 with rows 1000, 1500 and 2100, exp 1600 yields 6.
		/// </summary>
		protected int GetLevel(int from, int to, int exp)
		{
			var result = from;

			for (int i = to; from <= i; --i)
			{
				var level = MasterData.Get<Data.Gen.MstPlayerLevel>(i.ToString());
				if (level.mpl_exp <= exp)
				{
					result = i;
					break;
				}
			}

			return (mMaxLevel >= result) ? result : mMaxLevel;
		}

		protected IEnumerator CardsExpAnimations()
		{
			foreach (var panel in mPanelList)
			{
				panel.StartAnimation();
			}

			// Waits until every panel reports IsDone. A tap marks every panel to skip, and the
			// flag is left set for the hold that follows.
			while (!mPanelList.All(p => p.IsDone))
			{
				if (mIsClicked)
				{
					foreach (var panel in mPanelList)
					{
						panel.IsSkip = true;
					}
				}

				yield return null;
			}

			var timer = Time.time;
			while (1f > Time.time - timer)
			{
				if (mIsClicked)
				{
					break;
				}

				yield return null;
			}
			mIsClicked = false;

			foreach (var panel in mPanelList)
			{
				panel.StopAnimation();
			}

			var prevCardExp = mPlayerInfo.card_exp;
			var curCardExp = mPrevPlayerData.Status.CardExp;

			// Sized so the count takes about three seconds at a steady frame rate. For example,
			// 900 at 60 fps gives 5 per frame. The value is truncated, with a floor of 1.
			var addExp = (int)(prevCardExp * (Time.deltaTime / 3f));
			if (0 >= addExp)
			{
				addExp = 1;
			}
			// Clamping keeps the final step from going below zero or past total_card_exp. While a
			// tap is pending the loop does not yield, so the rest of the count finishes within the
			// same frame.
			while (0 < prevCardExp)
			{
				prevCardExp -= addExp;
				curCardExp += addExp;

				if (0 > prevCardExp)
				{
					prevCardExp = 0;
				}
				if (mPlayerInfo.total_card_exp < curCardExp)
				{
					curCardExp = mPlayerInfo.total_card_exp;
				}

				CardExp1.text = prevCardExp.ToString();
				CardExp2.text = curCardExp.ToString();

				if (false == mIsClicked)
				{
					SoundManager.Play(SoundID.SE_0053, true, 2);
					yield return null;
				}
			}

			timer = Time.time;
			while (1f > Time.time - timer)
			{
				if (mIsClicked)
				{
					break;
				}

				yield return null;
			}
			mIsClicked = false;

			// After the final hold, waits for a tap. That tap disposes the subscription and sets
			// IsDone.
			while (true)
			{
				if (mIsClicked)
				{
					mIsClicked = false;
					mEventResources.Dispose();
					IsDone = true;
				}

				yield return null;
			}
		}
	}
}
