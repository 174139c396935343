/*
 * Starts the game from the title screen: each button picks an account observable, and
 * GameStartRoutine awaits it and then the startup data, one step after another. Only after the
 * routine completes does GameStart choose the next scene from mHasTmpBattle and the tutorial
 * state. The subscription sends errors to SceneManager.ErrorHandler.
 */
using System.Collections;
using UniRx;
using UnityEngine;

/// <summary>
/// タイトルシーン
/// タップでログイン(初回はユーザー作成、引き継ぎコードがあれば引き継ぎ)、マスターデータとプレイヤーデータを取得してゲームを始める
/// </summary>
public class TitleScene : MonoBehaviour
{
	public UIButton StartButton;

	/// <summary>
	/// 引き継ぎ
	/// </summary>
	public UIInput TransferPlayerID;
	public UIInput TransferCode;
	public UIButton TransferButton;

	/// <summary>
	/// 途中で終わったバトルがサーバーにある
	/// </summary>
	bool mHasTmpBattle;

	void Awake()
	{
		EventDelegate.Add(StartButton.onClick, OnTapStart);
		EventDelegate.Add(TransferButton.onClick, OnTapTransfer);
	}

	void OnTapStart()
	{
		// 初回はユーザー作成、以降はログイン
		GameStart(PlayerDataManager.DataExists() ? PlayerDataManager.Login() : PlayerDataManager.CreateUser());
	}

	void OnTapTransfer()
	{
		GameStart(PlayerDataManager.ExecTransfer(TransferPlayerID.value, TransferCode.value));
	}

	void GameStart(UniRx.IObservable<Unit> account)
	{
		Observable.FromCoroutine(() => GameStartRoutine(account))
			.Subscribe(_ =>
			{
				// 途中で終わったバトルがあれば、そのバトルから再開する
				if (mHasTmpBattle)
				{
					// true shows the long-loading indicator for this change.
					SceneManager.ChangeScene("BattleMainScene", new BattleMainSceneContext(), true);
				}
				else if (!TutorialController.IsFinished(TutorialFlag.EndComment))
				{
					// チュートリアルの途中なら、その続きから
					TutorialController.SendToInProgressScene();
				}
				else
				{
					// Reached only when there is no suspended battle and EndComment is finished.
					SceneManager.ChangeScene("MypageScene", new MypageSceneContext());
				}
			}, SceneManager.ErrorHandler);
	}

	IEnumerator GameStartRoutine(UniRx.IObservable<Unit> account)
	{
		using (CommonUI.ShowLoadingIndicator())
		{
			// Reset comes first, before any step below writes into PlayerData.
			PlayerData.Reset();
			// The account observable created on the tap is awaited here, after the reset.
			yield return account.ToYieldInstruction();
			yield return MasterDataManager.Init().ToYieldInstruction();
			// 購入処理の再開、付与されたストーンは次のプレイヤー情報に入る
			yield return IAPManager.InitAndResumeTransaction().SelectMany(x => IAPManager.FixTransaction(x)).ToYieldInstruction();
			yield return PlayerDataManager.GetInfo(PlayerDataManager.InfoKey.Player, PlayerDataManager.InfoKey.Card, PlayerDataManager.InfoKey.Party, PlayerDataManager.InfoKey.Item).ToYieldInstruction();
			yield return PlayerDataManager.GetDefenseSchedule().ToYieldInstruction();
			yield return CardSpecialForce.Init().ToYieldInstruction();
			var tmpBattle = new WebAPI.Gen.CheckTmpBattle();
			tmpBattle.Call();
			// Waits on the call through ToObservable; mHasTmpBattle is read only after the whole
			// routine completes.
			yield return tmpBattle.ToObservable().ToYieldInstruction();
			mHasTmpBattle = tmpBattle.result.exist;
		}
	}
}
