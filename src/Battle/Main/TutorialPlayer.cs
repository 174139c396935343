/*
 * Runs scripted battle tutorials as Unity coroutines and mirrors an enemy's move points into a
 * gauge. TutorialPlayer's quest coroutines repeat one cycle against the shared BattleMainScene
 * instance: freeze Time.timeScale, show navigation dialogs, highlight targets with a balloon
 * sprite and pulsing red frames, then set MaskUI and MaskFunction bitmasks, restore time and poll
 * scene state until the player performs the guided action. OnClickSkipArea is the only writer that
 * sets mIsSkip or zeroes mSkippableWaitTime, and the coroutines poll both to end waits early, then
 * clear the flag. ChargeGauge is independent: once StartListening is called, it copies the front
 * enemy's MovePoint into its Gauge on every frame that the game is running or continuing.
 */
using Cute;
using Gree.Unity.Amf;
using GreeSerialize.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UnityEngine;

namespace Battle.Main
{
	public class TutorialPlayer : MonoBehaviour
	{
		/// <summary>
		/// One shared balloon sprite. DrawBallown moves it and swaps its sprite, and setting alpha
		/// to 0 hides it.
		/// </summary>
		[SerializeField] protected UISprite Ballown;
		/// <summary>
		/// RedFrame1 serves most highlights. RedFrame2 is needed only where two regions are framed
		/// at once, in the attribute step of BattleQuest2.
		/// </summary>
		[SerializeField] protected UISprite RedFrame1;
		[SerializeField] protected UISprite RedFrame2;
		[SerializeField] protected GameObject BasePosition;
		[SerializeField] protected GameObject WayPosition;
		[SerializeField] protected GameObject AttrPosition;
		[SerializeField] protected GameObject RestGaugePosition;
		[SerializeField] protected UIButton SkipButton;
		[SerializeField] protected GameObject PowerPosition;
		[SerializeField] protected GameObject MoveGauge;

		/// <summary>
		/// Set by OnClickSkipArea and polled by the waits. Each script resets it after a wait, so a
		/// stale tap cannot end the next wait as well.
		/// </summary>
		protected bool mIsSkip = false;
		/// <summary>
		/// Countdown in seconds, reduced by the scaled Time.deltaTime. It only advances while
		/// Time.timeScale is above zero, which is why every countdown runs after time has been
		/// restored. OnClickSkipArea zeroes it to end the countdown at once.
		/// </summary>
		protected float mSkippableWaitTime = 0;

		public IEnumerator BattleQuest1()
		{
			var main = BattleMainScene.Instance;
			// Saved scale, written back after every dialog pause. Because of this, later steps run
			// at whatever speed the battle had when the tutorial began.
			var time = Time.timeScale;

			SkipButton.isEnabled = false;
			main.IsBlockSpecialSkillEffect = true;

			// Everything is masked before the battle starts, so no input gets through before the
			// explanations.
			MaskAll(main);

			main.IsTutorialLock = true;
			// The lock is held while waiting for ON_GAME. It is then released for half a second of
			// play and taken again just before time is frozen for the dialog sequence.
			yield return Observable.EveryUpdate()
				.Where(_ => BattleMainScene.GameState.ON_GAME == main.GameStatus)
				.Take(1).ToLazyTask().Start();
			main.IsTutorialLock = false;

			yield return new WaitForSeconds(0.5f);

			main.IsTutorialLock = true;
			// With timeScale at zero, WaitForSeconds would never finish here, so only dialog tasks
			// are awaited until time is restored.
			Time.timeScale = 0;

			// ②バトルの概要　（バトル開始シーンの説明）
			yield return TutorialNavi.TutorialPhase02_Battle01_Intro.Show().ToLazyTask().Start();
			// ③バトルの概要　（ミッション条件の説明）
			yield return TutorialNavi.TutorialPhase02_Battle02_Conditions.Show().ToLazyTask().Start();
			// ④バトル基本説明(ゲージ)
			DrawBallown(RestGaugePosition, "tutorial_hukidasi_1-3-1", 0, -80);
			// Offsets are added to the target's position in the frame's local space. Here the
			// frame is 730 by 100 and sits 16 to the right of and 10 above the gauge anchor.
			DrawRedFrame(RedFrame1, RestGaugePosition, 16, 10, 730, 100);
			yield return TutorialNavi.TutorialPhase02_Battle03_ProgressBar01_Intro.Show().ToLazyTask().Start();
			// ⑤バトル基本説明(拠点)
			DrawBallown(BasePosition, "tutorial_hukidasi_15-4_right", -9, -70);
			DrawRedFrame(RedFrame1, BasePosition, 2, 5, 80, 80);
			yield return TutorialNavi.TutorialPhase02_Battle03_ProgressBar02_Base.Show().ToLazyTask().Start();
			// ⑥バトル基本説明(プレイヤー)
			DrawBallown(main.PlayerPositionIconObject, "tutorial_hukidasi_15-4_left", 39, -70);
			DrawRedFrame(RedFrame1, main.PlayerPositionIconObject, 0, 18, 80, 80);
			yield return TutorialNavi.TutorialPhase02_Battle03_ProgressBar03_Player.Show().ToLazyTask().Start();
			// ⑦バトル基本説明(エネミー)
			DrawBallown(main.FrontEnemyPositionIconObject, "tutorial_hukidasi_15-5_left", 18, -70);
			DrawRedFrame(RedFrame1, main.FrontEnemyPositionIconObject, 0, 18, 80, 80);
			yield return TutorialNavi.TutorialPhase02_Battle03_ProgressBar04_Enemy.Show().ToLazyTask().Start();
			// ⑧バトル基本説明(ゲージ中の距離)
			DrawBallown(WayPosition, "tutorial_hukidasi_15-5_right", -76, -83);
			DrawRedFrame(RedFrame1, WayPosition, 16, 0, 110, 80);
			yield return TutorialNavi.TutorialPhase02_Battle03_ProgressBar05_Distance.Show().ToLazyTask().Start();
			// ⑨出撃
			Ballown.alpha = 0;
			RedFrame1.alpha = 0;
			// Setting the tween's from to 0 as well makes the ping-pong tween started by
			// DrawRedFrame oscillate between 0 and 0, so the frame stays hidden instead of fading
			// back in.
			RedFrame1.GetComponent<TweenAlpha>().from = 0;
			yield return TutorialNavi.TutorialPhase02_Battle04_Sortie01_Intro.Show().ToLazyTask().Start();
			yield return TutorialNavi.TutorialPhase02_Battle04_Sortie02.Show().ToLazyTask().Start();

			// ◇移動操作の解説

			main.MaskUI = 0xff01;
			Time.timeScale = time;

			// The guide is disposed when the using block exits. The loop counts non-null entries
			// and ends as soon as the first character has been placed.
			using (TutorialController.ShowGuideMove(new Vector3(-199, -250, 0), new Vector3(-235, 174, 0)))
			{
				while (main.FieldPlayers.Where(p => p != null).Count() == 0) yield return null;
			}

			// ◇最初の攻撃

			MaskAll(main);

			main.IsTutorialLock = false;
			SkipButton.isEnabled = true;

			// Attacks fire the "OnAttack" trigger. OnClickSkipArea also invokes OnAttack, so a
			// skip tap completes whichever attack wait is pending.
			main.OnAttack = delegate { TutorialController.Trigger("OnAttack"); };
			yield return TutorialController.WaitFor("OnAttack").ToLazyTask().Start();

			// The script waits for a second attack and then a 1.5 s countdown. A tap during the
			// second wait fires the trigger and sets mIsSkip, so the countdown is bypassed as
			// well.
			if (mIsSkip == false)
			{
				yield return TutorialController.WaitFor("OnAttack").ToLazyTask().Start();

				if (mIsSkip == false)
				{
					mSkippableWaitTime = 1.5f;
					while (0 < mSkippableWaitTime)
					{
						mSkippableWaitTime -= Time.deltaTime;
						yield return null;
					}
				}
			}

			// Clearing the callback stops later attacks, and skip taps, from firing the trigger.
			main.OnAttack = null;
			SkipButton.isEnabled = false;
			mIsSkip = false;
			main.IsTutorialLock = true;
			Time.timeScale = 0;

			// ◇オート
			yield return TutorialNavi.TutorialPhase02_Battle05_AutoAttack.Show().ToLazyTask().Start();

			// ◇強さ
			yield return TutorialNavi.TutorialPhase02_Battle06_Strength01_Intro.Show().ToLazyTask().Start();
			// ⑮☆強さコスト獲得（ボタンを押すと強さアップ）
			yield return TutorialNavi.TutorialPhase02_Battle06_Strength02.Show().ToLazyTask().Start();
			DrawBallown(PowerPosition, "tutorial_hukidasi_1-6-3", -40, 83);
			DrawRedFrame(RedFrame1, PowerPosition, 0, 0, 110, 90);
			// The skip area acts as a "next" button. The loop spins until a tap sets mIsSkip.
			SkipButton.isEnabled = true;
			while (!mIsSkip) yield return null;
			mIsSkip = false;
			SkipButton.isEnabled = false;
			Ballown.alpha = 0;
			RedFrame1.alpha = 0;
			RedFrame1.GetComponent<TweenAlpha>().from = 0;
			// ◇☆ステップ（ダメージをもっとを与えろと言われるのでリトライ）

			yield return TutorialNavi.TutorialPhase02_Battle06_Strength03_Step.Show().ToLazyTask().Start();
			Time.timeScale = time;
			main.MaskUI = 0xff7f;
			// Fast summon points stay on through the strength and cost steps and are turned off
			// only at the end of the quest.
			main.IsSummonPointFastMode = true;
			using(TutorialController.ShowGuideAllow(new Vector3(-235, -135, 0)))
			{
				// Captures the first player status once. PlayerStatusList needs at least one
				// entry, and the loop ends when StrengthLevel reaches 4.
				var charcter = main.PlayerStatusList[0];
				while(charcter.StrengthLevel < 4) yield return null;
				MaskAll(main);
				// Runs at the restored timeScale, so the 3 s pause is in scaled battle time.
				yield return new WaitForSeconds(3.0f);
			}

			// Frozen again for the three cost dialogs. Time is restored only after them, so
			// SummonPoints can fill.
			Time.timeScale = 0;

			// ◇コスト欄の説明

			yield return TutorialNavi.TutorialPhase02_Battle07_Cost01_Intro.Show().ToLazyTask().Start();
			// ◇☆コスト獲得（コストを消費してゲージを回復させよう）
			yield return TutorialNavi.TutorialPhase02_Battle07_Cost02.Show().ToLazyTask().Start();
			// ◇☆☆コスト回復（コスト回復したので次は強さアップ）
			yield return TutorialNavi.TutorialPhase02_Battle07_Cost03_Recovery.Show().ToLazyTask().Start();
			Time.timeScale = time;

			while(main.SummonPoints < main.MaxSummonPoints) yield return null;

			yield return new WaitForSeconds(0.5f);
			Time.timeScale = 0;

			// ◇☆☆☆コスト回復（コスト満タンになると文字が黄色くなる）
			yield return TutorialNavi.TutorialPhase02_Battle08_Cost04_Intro.Show().ToLazyTask().Start();
			// ◇☆☆☆コストレベル（レベルアップでコストの最大値が増える）
			yield return TutorialNavi.TutorialPhase02_Battle08_Cost05_LvUp.Show().ToLazyTask().Start();
			Time.timeScale = time;
			main.MaskUI = 0xefff;
			// Waits until the summon level has been raised at least once, to 2.
			using(TutorialController.ShowGuideAllow(new Vector3(232, -430, 0)))
			{
				while(main.SummonLevel < 2) yield return null;
				MaskAll(main);
				yield return new WaitForSeconds(1.0f);
			}

			Time.timeScale = 0;

			// ◇☆☆☆コストメリット（コストが増えると、使い所が増える）

			yield return TutorialNavi.TutorialPhase02_Battle08_Cost06_Merit.Show().ToLazyTask().Start();
			Time.timeScale = time;

			// ◇☆強さアップ（ボタンを押すと強さアップ）

			main.IsTutorialLock = false;
			main.MaskUI = 0xff7f;
			using(TutorialController.ShowGuideAllow(new Vector3(-235, -135, 0)))
			{
				var charcter = main.PlayerStatusList[0];
				while(charcter.StrengthLevel < 5) yield return null;
				MaskAll(main);
				yield return new WaitForSeconds(1.0f);
			}

			// Only one attack is awaited this time, followed by the same skippable 1.5 s
			// countdown.
			SkipButton.isEnabled = true;
			main.OnAttack = delegate { TutorialController.Trigger("OnAttack"); };
			yield return TutorialController.WaitFor("OnAttack").ToLazyTask().Start();
			if (mIsSkip == false)
			{
				mSkippableWaitTime = 1.5f;
				while (0 < mSkippableWaitTime)
				{
					mSkippableWaitTime -= Time.deltaTime;
					yield return null;
				}
			}

			main.OnAttack = null;
			SkipButton.isEnabled = false;
			mIsSkip = false;
			Time.timeScale = 0;

			// ◇最後説明（説明は以上です。他にも知りたい場合はヘルプから）

			yield return TutorialNavi.TutorialPhase02_Battle09_Summary.Show().ToLazyTask().Start();
			Time.timeScale = time;

			// The final masks stay partial, so the rest of the battle runs with these values
			// rather than with the MaskAll ones.
			main.MaskUI = 0xe001;
			main.MaskFunction = 0x37e;
			main.IsSummonPointFastMode = false;
			main.IsTutorialLock = false;
		}

		/// <summary>
		/// Freezes time around the result dialog and then puts back the previous scale.
		/// </summary>
		public IEnumerator BattleQuest1BattleReward()
		{
			var time = Time.timeScale;
			Time.timeScale = 0;
			yield return TutorialNavi.TutorialPhase02_Battle10_Result.Show().ToLazyTask().Start();
			Time.timeScale = time;
		}

		/// <summary>
		/// Uses the same startup handshake as BattleQuest1 but leaves IsBlockSpecialSkillEffect
		/// untouched. Fast summon points stay on for the whole quest.
		/// </summary>
		public IEnumerator BattleQuest2()
		{
			var main = BattleMainScene.Instance;
			var time = Time.timeScale;

			SkipButton.isEnabled = false;

			MaskAll(main);

			main.IsTutorialLock = true;
			yield return Observable.EveryUpdate()
				.Where(_ => BattleMainScene.GameState.ON_GAME == main.GameStatus)
				.Take(1).ToLazyTask().Start();
			main.IsTutorialLock = false;

			yield return new WaitForSeconds(0.5f);

			main.IsTutorialLock = true;
			Time.timeScale = 0;

			yield return TutorialNavi.TutorialPhase04_Battle01_Intro.Show().ToLazyTask().Start();
			yield return TutorialNavi.TutorialPhase04_Battle02_Review.Show().ToLazyTask().Start();

			main.IsSummonPointFastMode = true;

			main.MaskUI = 0xff01;
			Time.timeScale = time;

			using (TutorialController.ShowGuideMove(new Vector3(-199, -250, 0), new Vector3(-235, 174, 0)))
			{
				while (main.FieldPlayers.Where(p => p != null).Count() == 0) yield return null;
			}

			main.MaskUI = 0xefff;
			// Each step writes MaskUI directly, so nothing is masked between placement, summon
			// level and strength.
			using(TutorialController.ShowGuideAllow(new Vector3(232, -430, 0)))
			{
				while(main.SummonLevel < 2) yield return null;
			}

			main.MaskUI = 0xff7f;
			using(TutorialController.ShowGuideAllow(new Vector3(-235, -135, 0)))
			{
				var charcter = main.PlayerStatusList[0];
				while(charcter.StrengthLevel < 5) yield return null;
				MaskAll(main);
				// A 2 s countdown that the player can skip. mIsSkip is cleared afterwards so the
				// tap does not carry over.
				mSkippableWaitTime = 2.0f;
				SkipButton.isEnabled = true;
				while (0 < mSkippableWaitTime)
				{
					mSkippableWaitTime -= Time.deltaTime;
					yield return null;
				}
			}

			SkipButton.isEnabled = false;
			mIsSkip = false;
			Time.timeScale = 0;

			yield return TutorialNavi.TutorialPhase04_Battle03_Special01_Intro.Show().ToLazyTask().Start();
			Time.timeScale = time;

			main.MaskUI = 0xff7f;
			main.MaskFunction = 0x1df;

			using(TutorialController.ShowGuideAllow(new Vector3(-235, -135, 0)))
			{
				// The callback is set inside the using block so the guide stays visible until the
				// special skill fires, and it is cleared right after.
				main.OnSpecialSkill = delegate { TutorialController.Trigger("OnSpecialSkill"); };
				yield return TutorialController.WaitFor("OnSpecialSkill").ToLazyTask().Start();
				main.OnSpecialSkill = null;
			}

			while(main.IsLockAction) yield return null;

			MaskAll(main);
			mSkippableWaitTime = 1.0f;
			SkipButton.isEnabled = true;
			while (0 < mSkippableWaitTime)
			{
				mSkippableWaitTime -= Time.deltaTime;
				yield return null;
			}

			SkipButton.isEnabled = false;
			mIsSkip = false;
			Time.timeScale = 0;

			yield return TutorialNavi.TutorialPhase04_Battle03_Special02.Show().ToLazyTask().Start();

			yield return TutorialNavi.TutorialPhase04_Battle04_Supporters.Show().ToLazyTask().Start();
			Time.timeScale = time;

			main.MaskUI = 0xbfff;
			main.MaskFunction = 0x1df;

			// Same trigger pattern as the special-skill step, with another guide position.
			using(TutorialController.ShowGuideAllow(new Vector3(-270, -488, 0)))
			{
				main.OnSpecialSkill = delegate { TutorialController.Trigger("OnSpecialSkill"); };
				yield return TutorialController.WaitFor("OnSpecialSkill").ToLazyTask().Start();
				main.OnSpecialSkill = null;
			}

			while(main.IsLockAction) yield return null;
			yield return new WaitForSeconds(1.0f);
			MaskAll(main);
			Time.timeScale = 0;

			yield return TutorialNavi.TutorialPhase04_Battle05_Attribute01_Intro.Show().ToLazyTask().Start();
			yield return TutorialNavi.TutorialPhase04_Battle05_Attribute02_Overview.Show().ToLazyTask().Start();
			yield return TutorialNavi.TutorialPhase04_Battle05_Attribute03_Display.Show().ToLazyTask().Start();
			DrawRedFrame(RedFrame1, main.FxAttributeEffectRoot, 0, 40, 220, 250);
			// Highlights two regions together. CharacterInfoPanelList must hold at least two
			// panels.
			DrawRedFrame(RedFrame2, main.CharacterInfoPanelList[1].gameObject, 0, 0, 280, 200);
			SkipButton.isEnabled = true;
			while (!mIsSkip) yield return null;
			mIsSkip = false;
			SkipButton.isEnabled = false;
			RedFrame1.alpha = 0;
			RedFrame1.GetComponent<TweenAlpha>().from = 0;
			RedFrame2.alpha = 0;
			RedFrame2.GetComponent<TweenAlpha>().from = 0;
			DrawRedFrame(RedFrame1, AttrPosition, 0, 0, 100, 140);
			yield return TutorialNavi.TutorialPhase04_Battle05_Attribute04_Correlation.Show().ToLazyTask().Start();
			RedFrame1.alpha = 0;
			RedFrame1.GetComponent<TweenAlpha>().from = 0;

			yield return TutorialNavi.TutorialPhase04_Battle06_Move01_Intro.Show().ToLazyTask().Start();
			Time.timeScale = time;

			// The four masks differ only in which of bits 8 to 11 is cleared, while each loop
			// waits for the non-null count to reach 2, 3, 4 and then 5.
			main.MaskUI = 0xfe81;

			using(TutorialController.ShowGuideMove(new Vector3(36, -250, 0), new Vector3(36, -70, 0)))
			{
				while (main.FieldPlayers.Where(p => p != null).Count() < 2) yield return null;
			}

			main.MaskUI = 0xfd81;

			using(TutorialController.ShowGuideMove(new Vector3(271, -250, 0), new Vector3(271, -70, 0)))
			{
				while (main.FieldPlayers.Where(p => p != null).Count() < 3) yield return null;
			}

			main.MaskUI = 0xfb81;

			using(TutorialController.ShowGuideMove(new Vector3(-199, -410, 0), new Vector3(-199, -230, 0)))
			{
				while (main.FieldPlayers.Where(p => p != null).Count() < 4) yield return null;
			}

			main.MaskUI = 0xf781;
			using(TutorialController.ShowGuideMove(new Vector3(36, -410, 0), new Vector3(36, -230, 0)))
			{
				while (main.FieldPlayers.Where(p => p != null).Count() < 5) yield return null;
			}

			yield return null;
			yield return null;

			yield return new WaitForSeconds(1);

			Time.timeScale = 0;
			DrawBallown(MoveGauge, "tutorial_hukidasi_2-6-3", -20, -79);
			DrawRedFrame(RedFrame1, MoveGauge, -28, 0, 260, 70);
			yield return TutorialNavi.TutorialPhase04_Battle06_Move02_Gauge.Show().ToLazyTask().Start();
			Ballown.alpha = 0;
			RedFrame1.alpha = 0;
			RedFrame1.GetComponent<TweenAlpha>().from = 0;
			Time.timeScale = time;

			main.IsTutorialLock = false;
			// Move-gauge fast mode lasts until the enemy moves, then the script waits out
			// IsJumpingEnemy before pausing.
			main.IsMoveGaugeFastMode = true;
			main.MaskFunction = 503;

			main.OnEnemyMove = delegate { TutorialController.Trigger("OnEnemyMove"); };
			yield return TutorialController.WaitFor("OnEnemyMove").ToLazyTask().Start();
			main.OnEnemyMove = null;

			while (main.IsJumpingEnemy) yield return null;

			// ◇移動

			main.IsTutorialLock = true;
			main.IsMoveGaugeFastMode = false;
			Time.timeScale = 0;
			MaskAll(main);

			yield return TutorialNavi.TutorialPhase04_Battle06_Move03_Overview.Show().ToLazyTask().Start();

			// ◇配置

			yield return TutorialNavi.TutorialPhase04_Battle06_Place01_Intro.Show().ToLazyTask().Start();
			// Frames the BestPosition object of the first info panel, then waits for a tap.
			DrawRedFrame(RedFrame1, main.CharacterInfoPanelList[0].BestPosition, 0, 0, 150, 100);
			SkipButton.isEnabled = true;
			while (!mIsSkip) yield return null;
			mIsSkip = false;
			SkipButton.isEnabled = false;
			RedFrame1.alpha = 0;
			RedFrame1.GetComponent<TweenAlpha>().from = 0;

			yield return TutorialNavi.TutorialPhase04_Battle06_Place02_Overview.Show().ToLazyTask().Start();

			yield return TutorialNavi.TutorialPhase04_Battle07_AllAttack01_Intro.Show().ToLazyTask().Start();

			// Unison fast mode and guaranteed chain attack are both switched back off once the
			// attack has finished.
			main.IsUnisonPointFastMode = true;
			Time.timeScale = time;
			main.MaskUI = 0xdfff;
			main.IsChainAttackCertainty = true;

			using(TutorialController.ShowGuideAllow(new Vector3(-41, -472, 0)))
			{
				// A two-phase wait. First the points fill to max (this phase is skipped if they
				// are already full), then the loop runs until they drop below max, meaning the
				// player has spent them.
				if (main.UnisonPoints != main.MaxUnisonPoints)
				{
					while(main.UnisonPoints != main.MaxUnisonPoints) yield return null;
				}
				while(main.UnisonPoints == main.MaxUnisonPoints) yield return null;
			}
			while(main.IsLockAction) yield return null;
			yield return new WaitForSeconds(1.5f);

			Time.timeScale = 0;
			MaskAll(main);
			main.IsChainAttackCertainty = false;
			main.IsUnisonPointFastMode = false;

			yield return TutorialNavi.TutorialPhase04_Battle07_AllAttack02_Break.Show().ToLazyTask().Start();

			// ◇「つじぎり」

			yield return TutorialNavi.TutorialPhase04_Battle08_Save01_Intro.Show().ToLazyTask().Start();
			Time.timeScale = time;

			main.MaskUI = 0xff7f;
			main.MaskFunction = 0x1fd;
			// Unlike the earlier loops, this compares the list's raw Count, so it ends when the
			// list size changes from 5.
			using(TutorialController.ShowGuideMove(new Vector3(-230, -190, 0), new Vector3(-230, -325, 0)))
			{
				while (main.FieldPlayers.Count == 5) yield return null;
			}

			MaskAll(main);

			yield return new WaitForSeconds(0.4f);

			Time.timeScale = 0;
			yield return TutorialNavi.TutorialPhase04_Battle08_Save02.Show().ToLazyTask().Start();
			yield return TutorialNavi.TutorialPhase04_Battle09_PlaceChange01_Intro.Show().ToLazyTask().Start();
			yield return TutorialNavi.TutorialPhase04_Battle09_PlaceChange02_Flick.Show().ToLazyTask().Start();
			main.MaskUI = 0x7fff;
			// Resumes at main.TimeScale here instead of the saved value.
			Time.timeScale = main.TimeScale;
			// First waits for a rotation to start, then masks input and waits for the rotation to
			// finish.
			using(TutorialController.ShowGuideFlickSide(new Vector3(0, 0, -35)))
			{
				while (!main.IsRotating) yield return null;
			}

			MaskAll(main);
			while(main.IsRotating) yield return null;

			Time.timeScale = 0;

			// ◇まとめ

			yield return TutorialNavi.TutorialPhase04_Battle09_Summary.Show().ToLazyTask().Start();
			Time.timeScale = time;
			// Leaves the battle with partial masks and fast summon mode off.
			main.MaskUI = 0x1;
			main.MaskFunction = 0x35c;
			main.IsSummonPointFastMode = false;
			main.IsTutorialLock = false;
		}

		/// <summary>
		/// The maximum values the scripts use for MaskUI and MaskFunction, applied between steps to
		/// block input.
		/// </summary>
		public void MaskAll(BattleMainScene main)
		{
			main.MaskUI = 0xffff;

			main.MaskFunction = 0x3ff;
		}
		/// <summary>
		/// Moves to the target's world position, then adds the offset in local space and sets z to
		/// 0. For example, the player step uses 39 and -70. MakePixelPerfect is then applied to the
		/// new sprite.
		/// </summary>
		public void DrawBallown(GameObject target, string spriteName, float xPos, float yPos)
		{
			Ballown.alpha = 1;
			Ballown.gameObject.transform.position = target.transform.position;
			Ballown.gameObject.transform.localPosition = new Vector3(Ballown.gameObject.transform.localPosition.x + xPos, Ballown.gameObject.transform.localPosition.y + yPos);
			Ballown.spriteName = spriteName;
			Ballown.MakePixelPerfect();
		}

		/// <summary>
		/// Places the frame with the same offset rule as DrawBallown, then sizes it.
		/// </summary>
		public void DrawRedFrame(UISprite frame, GameObject target, float xPos, float yPos, int width, int height)
		{
			frame.alpha = 1;
			frame.gameObject.transform.position = target.transform.position;
			frame.gameObject.transform.localPosition = new Vector3(frame.gameObject.transform.localPosition.x + xPos, frame.gameObject.transform.localPosition.y + yPos);
			frame.width = width;
			frame.height = height;
			frame.MakePixelPerfect();

			TweenAlpha TA = frame.GetComponent<TweenAlpha>();
			// TweenAlpha.Begin fades toward 0 over 0.5 s, and PingPong makes it repeat back and
			// forth, which produces the pulsing frame. The hide code works against this tween.
			TA = TweenAlpha.Begin(frame.gameObject, 0.5f, 0f);
			TA.style = UITweener.Style.PingPong;
		}

		/// <summary>
		/// Invokes OnAttack first so a pending "OnAttack" wait completes, then zeroes the countdown
		/// and sets the flag that the other waits poll.
		/// </summary>
		public void OnClickSkipArea()
		{
			var main = BattleMainScene.Instance;
			if (main.OnAttack != null) main.OnAttack();

			mSkippableWaitTime = 0;
			mIsSkip = true;
		}
	}

	public class ChargeGauge : BattleMainListener
	{
		protected Gauge mGauge;

		/// <summary>
		/// The gauge's range is 0 to Const.MOVE_POINT_MAX, and it starts empty.
		/// </summary>
		public override void Awake()
		{
			mGauge = gameObject.GetComponent<Gauge>();

			mGauge.Max = Const.MOVE_POINT_MAX;
			mGauge.Current = 0;
		}

		/// <summary>
		/// The caller owns the returned subscription and must dispose it to stop the updates.
		/// During ON_GAME or CONTINUE, each frame shows FieldEnemy.MovePoint, or 0 when there is no
		/// enemy. In other states the gauge keeps its last value.
		/// </summary>
		public IDisposable StartListening()
		{
			var battleMain = BattleMainScene.Instance;

			return (
				from _ in Observable.EveryUpdate() select battleMain into main
				where main.GameStatus == BattleMainScene.GameState.ON_GAME || BattleMainScene.GameState.CONTINUE == main.GameStatus
				select main.FieldEnemy).Subscribe(enemy => {
				if (enemy != null) {
					mGauge.Current = enemy.MovePoint;
				}
				else {
					mGauge.Current = 0;
				}
			});
		}

	}
}
