/*
 * Prepares everything the battle scene needs before it opens. PreLoad either starts a new battle
 * or, when built with the parameterless constructor, fetches the battle in progress. It records
 * progress in BattleMainScene's save data and turns the response into stage, supporter, player and
 * enemy statuses, which it publishes on Result. While building those statuses, the Create methods
 * append asset paths and voice keys to lists kept in the same order as the status lists, and
 * LoadAssetBundle reads them back by index to attach prefabs, textures and clips. PreLoad may
 * instead hand off to the talk scene, passing itself as the next context, so a later PreLoad
 * resumes with the stored response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
using Battle.Main;
using WebAPI.Gen;
using static WebAPI.Gen.BeginBattle;
using Data.Gen;
using Data.Player;
using UniRx;

/// <summary>
/// バトルメインシーンで遷移する際に、あらかじめ必要なデータを読み込んでおくためのコンテキスト
/// </summary>
public class BattleMainSceneContext : ISceneContext
{
	/// <summary>
	/// Format string for the stage background. CreateStageInfo fills {0} with the response's image
	/// name and cuts from the first dot, so "forest.png" becomes "Battle/BackGround/forest".
	/// </summary>
	protected const string BG_IMAGE_PATH = "Battle/BackGround/{0}";

	/// <summary>事前ロードの処理結果</summary>
	public ContextResult Result { get { return mResult; } }

	/// <summary>事前ロードの処理結果</summary>
	protected ContextResult mResult = null;

	/// <summary>クエスト情報</summary>
	protected QuestInfo mQuestInfo = null; 

	/// <summary>パーティ編成ID</summary>
	protected int mPartyId = 0;

	/// <summary>サポーター情報</summary>
	protected SupporterStatus mSupporterStatus = null;

	/// <summary>サポーターID</summary>
	protected int mSupporterId = 0;

	/// <summary>利用アイテム情報　キー：アイテムID／値：個数</summary>
	protected Dictionary<int, int> mItemIdList = null;

	/// <summary>セーブデータ</summary>
	protected SaveInfos mSaveInfos = null;

	/// <summary>Battle開始</summary>
	protected WebAPI.Gen.BeginBattle.BeginBattleResponse mBeginBattleResult = null;

	/// <summary>Battle終了</summary>
	protected WebAPI.Gen.EndBattle.EndBattleResponse mEndBattleResult = null;

	/// <summary>コンテニニューか？</summary>
	protected bool mIsRestart = false;

	/// <summary>プレイヤー情報</summary>
	protected List<PlayerStatus> mPlayerStatusList = new List<PlayerStatus>();
	
	/// <summary>エネミー情報</summary>
	protected List<EnemyStatus> mEnemyStatusList = new List<EnemyStatus>();

	/// <summary>ステージ情報</summary>
	protected StageInfo mStageInfo = null;

	/// <summary>ステージ背景</summary>
	protected string mStageBgPath = string.Empty;

	/// <summary>サポートカードSDキャラ</summary>
	protected string mSupporterSdPath = string.Empty;

	/// <summary>サポートカードイメージ</summary>
	protected string mSupporterCardPath = string.Empty;

	/// <summary>サポートカード　スペシャルスキルカットイン</summary>
	protected string mSupporterSkillCutinPath = string.Empty;

	/// <summary>
	/// Icon path of each placed card, one entry per PlayerStatus in list order; LoadAssetBundle
	/// reads it by the player's list index.
	/// </summary>
	protected List<string> mCardImgPathList = new List<string>();

	/// <summary>
	/// Skill cut-in path per player, kept parallel to mPlayerStatusList.
	/// </summary>
	protected List<string> mSkillCutinPathList = new List<string>();

	/// <summary>
	/// Unison cut-in path per player, parallel to mPlayerStatusList; empty entries are skipped when
	/// loading but still hold their index.
	/// </summary>
	protected List<string> mUnisonCutinPathList = new List<string>();

	/// <summary>
	/// All non-null player voice paths collected only for loading; it is not parallel to any status
	/// list and is never indexed.
	/// </summary>
	protected List<string> mPlayerVoicePathList = new List<string>();

	/// <summary>
	/// Battle panel image path per player, parallel to mPlayerStatusList.
	/// </summary>
	protected List<string> mPanelImgPathList = new List<string>();

	/// <summary>
	/// SD character path per player, parallel to mPlayerStatusList.
	/// </summary>
	protected List<string> mPlayerSdCharPathList = new List<string>();

	/// <summary>
	/// SD character path per enemy, parallel to mEnemyStatusList.
	/// </summary>
	protected List<string> mEnemySdCharPathList = new List<string>();
	
	/// <summary>
	/// Icon path per enemy, parallel to mEnemyStatusList.
	/// </summary>
	protected List<string> mEnemyIconPathList = new List<string>();

	/// <summary>
	/// Non-null enemy voice paths collected only for loading, filled by AddVoiceKey together with
	/// mEnemyVoiceKey.
	/// </summary>
	protected List<string> mEnemyVoicePathList = new List<string>();

	/// <summary>
	/// One "Voice/&lt;key&gt;" string or null per enemy, in enemy order; LoadAssetBundle uses it as
	/// the lookup key for the clip.
	/// </summary>
	protected List<string> mEnemyVoiceKey = new List<string>();

	/// <summary>
	/// Sortie voice key per player, "Voice/&lt;key&gt;" or null, one entry per PlayerStatus in
	/// order.
	/// </summary>
	protected List<string> mPlayerSortieVoiceKey = new List<string>();

	/// <summary>
	/// Finish voice key per player, parallel to mPlayerStatusList.
	/// </summary>
	protected List<string> mPlayerFinishVoiceKey = new List<string>();

	/// <summary>
	/// Death voice key per player, parallel to mPlayerStatusList.
	/// </summary>
	protected List<string> mPlayerDeathVoiceKey = new List<string>();

	/// <summary>
	/// Escape voice key per player, parallel to mPlayerStatusList.
	/// </summary>
	protected List<string> mPlayerEscapeVoiceKey = new List<string>();

	/// <summary>
	/// Unison voice key per player, parallel to mPlayerStatusList.
	/// </summary>
	protected List<string> mPlayerUnisonVoiceKey = new List<string>();

	/// <summary>
	/// Special skill voice key per player, parallel to mPlayerStatusList.
	/// </summary>
	protected List<string> mPlayerSpecialSkillVoiceKey = new List<string>();

	/// <summary>
	/// Supporter special skill voice path. CreateSupporterStatus assigns it the same value as the
	/// key below, because one string serves both for loading and for lookup.
	/// </summary>
	protected string mSupporterSpecialSkillVoicePath = string.Empty;

	/// <summary>
	/// Key used to fetch the supporter's clip after loading; null when the skill has no voice.
	/// </summary>
	protected string mSupporterSpecialSkillVoiceKey = string.Empty;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="questInfo">クエスト情報</param>
	/// <param name="partyId">パーティID</param>
	/// <param name="suppoterId">サポーターID</param>
	/// <param name="itemList">使用アイテムのids（キー：アイテムID、値：個数）</param>
	public BattleMainSceneContext(QuestInfo questInfo, int partyId, int suppoterId, Dictionary<int, int> itemList)
	{
		// The caller's selection for a new battle; with mIsRestart false, CreateBeginBattleApi
		// sends these values to the begin-battle API.
		mQuestInfo = questInfo;
		mPartyId = partyId;
		mSupporterId = suppoterId;
		mItemIdList = itemList;
		mIsRestart = false;

		// 新規プレイ時はセーブデータを初期化しておく
		var si = new SaveInfos();
		// PreLoad reads this record back through LoadData and, on the new-play path, fills in its
		// quest and party fields.
		BattleMainScene.SaveData(si);
	}

	/// <summary>
	/// Continue path: no quest, party or supporter is given, and PreLoad rebuilds them from the
	/// temporary-battle response and the saved record.
	/// </summary>
	public BattleMainSceneContext()
	{
		mIsRestart = true;
	}

	#region ISceneContext
	/// <summary>
	/// シーンに渡すデータを事前に用意しておくプリロードの処理
	/// </summary>
	/// <returns>IEnumerator.</returns>
	public IEnumerator PreLoad()
	{
		// 前回結果の破棄
		if (mResult == null) mResult = new ContextResult();

		// mResult is reused when PreLoad runs again after the talk scene, so the second run keeps
		// writing into the same object.
		ContextResult result = mResult;
		// Used only by the prologue and epilogue branches below.
		TalkSceneContext talkSceneContext = new TalkSceneContext();

		// Stays true unless this is a continue whose save data already has a start time, which
		// decides whether the battle-state block below resets the save.
		var saveInfo = true;
		
		// API通信未完了なら
		if (mBeginBattleResult == null)
		{
			// Cleared on every fresh API attempt so an earlier failure's code does not linger.
			result.Error = 0;
			// Loaded before the request so the continue branch can rebuild QuestInfo from the
			// fields saved at the original start.
			SaveInfos si = BattleMainScene.LoadData();

			// バトル開始
			var beginBattle = CreateBeginBattleApi();
			// The LazyTask reports failure through Exception instead of throwing, so the checks
			// below must follow the yield.
			yield return beginBattle.Start();
			if (beginBattle.Exception != null)
			{
				var exception = beginBattle.Exception as WebAPI.WebAPIException;
				if (exception != null)
				{
					// 行動ポイントが足りない時
					if(exception.ErrorCode == 90433){
						// Sets Error to 1 and returns without an exception; the rest of Result
						// stays unfilled.
						result.Error = 1;
						yield break;
					}
					// 各パラメータのエラー
					else if(exception.ErrorCode == 90428)
					{
						// Clears the saved battle record, then falls through to the rethrow below.
						BattleMainScene.DeleteData();
					}
				}
				// Any other failure propagates out of the coroutine. This covers the 90428 case
				// after its save is deleted and any non-WebAPI exception.
				throw beginBattle.Exception;
			}
			// Keeping the response in a field is what lets a later PreLoad skip this whole block.
			BeginBattleResponse beginBattleResult = mBeginBattleResult = beginBattle.Result;
			// Must run before UpdatePlayerData, which reads mStageInfo.LoseGradePoint, and before
			// CreatePlayerStatusList, which writes mStageInfo.LeaderSkill.
			StageInfo stageInfo = mStageInfo = CreateStageInfo(beginBattleResult.stage_info);
			UpdatePlayerData(beginBattleResult.player_info);

			// コンテニニューかどうかの判定
			if (mIsRestart)
			{
				// Quest and area IDs come from the server response, while difficulty, AP cost and
				// display names come from the save data written when the battle first started.
				mQuestInfo = new QuestInfo(
					beginBattleResult.quest_id,
					beginBattleResult.area_manager_id,
					beginBattleResult.area_type,
					si.DefenseStatus,
					si.Difficulty,
					si.ConsumAp,
					si.ChapterNo,
					si.AreaName,
					si.QuestName
				);
				// The party comes from the response because a continue has no caller-supplied
				// party.
				mPartyId = beginBattleResult.party_info.party_id;
				// A missing supporter block becomes ID 0.
				mSupporterId = beginBattleResult.supporter_info != null ? beginBattleResult.supporter_info.player_id : 0;

				// Marks the save as a continued battle.
				si.IsContinue = true;

				// データ保存するか（コンテニニューでかつ、２回目、３回目の場合は既にデータがあるので新規保存しない）
				if (si.StartTime != 0f) saveInfo = false;
			}
			else
			{
				// Marks the save as a fresh battle.
				si.IsContinue = false;

				// ※新規プレイ時のみ保存、コンテニニュー時は上で読み込んだクエスト情報を利用する
				QuestInfo qi = mQuestInfo;
				// Stored so that a later continue can rebuild QuestInfo from the save alone.
				si.DefenseStatus = qi.DefenseStatus;
				si.Difficulty = qi.Difficulty;
				si.ConsumAp = qi.ConsumAp;
				si.ChapterNo = qi.ChapterNo;
				si.AreaName = qi.AreaName;
				si.QuestName = qi.QuestName;
				si.PartyId = mPartyId;
				si.SupporterId = mSupporterId;
				// Read back through si.EpilogueUrl by the tutorial epilogue branch.
				si.EpilogueUrl = beginBattleResult.stage_info.epilogue_scenario_path;
				// Saved now; the block below may save again with the battle-state fields.
				BattleMainScene.SaveData(si);
			}

			// セーブデータの初期化
			if (saveInfo)
			{
				// The bonds-level record with ID "1" seeds the summon state: level 1 with that
				// level's maximum bond points.
				MstBattleBondsLevel mstSummonLevel =
					MasterData.Get<MstBattleBondsLevel>(1.ToString());

				si.PartyId = mPartyId;
				// Five slots in order: leader, then members one to four.
				si.MemberId[0] = beginBattleResult.party_info.leader_id;
				si.MemberId[1] = beginBattleResult.party_info.member_id1;
				si.MemberId[2] = beginBattleResult.party_info.member_id2;
				si.MemberId[3] = beginBattleResult.party_info.member_id3;
				si.MemberId[4] = beginBattleResult.party_info.member_id4;
				si.SummonLevel = 1;
				si.SummonPoints = mstSummonLevel.mbbl_max_bonds;

				// バトル開始画面で使用する情報。画面を抜けると消える一時データ
				si.StageCurrentPostion = stageInfo.StartPoint;
				// Battle-state fields start from the stage's start point, the first enemy and zero
				// counters.
				si.CurrentEnemyIndex = 0;
				// A non-zero StartTime is what later tells a continue that this block already ran.
				si.StartTime = Time.time;
				si.MaxDamage = 0;
				si.UseSummonPoints = 0;
				si.SkillChainCount = 0;

				BattleMainScene.SaveData(si); 
			}
			// From here on, si is the record Result exposes.
			mSaveInfos = si;

			// 使用アイテム情報
			mItemIdList = CreateUseItemInfo(beginBattleResult.use_item_info);

			// サポーターステータス
			if (mSupporterId > 0 || mSupporterId == (int.Parse(MasterData.Get<MstSettingParams>("TUTORIAL_SUPPORTER_PID").sp_value)))
			{
				// Reached when the supporter ID is positive or equals the TUTORIAL_SUPPORTER_PID
				// setting parsed as an int. For ID 0 with a different setting, mSupporterStatus
				// stays null.
				SupporterStatus supporterInfo = CreateSupporterStatus(beginBattleResult.supporter_info);
				mSupporterStatus = supporterInfo;
				// The supporter's leader skill is also placed on the stage info.
				stageInfo.SupporterSkill = supporterInfo.LeaderSkill;
			}

			// バトル用定数の読み込み
			LoadBattleParam();
				
			// Runs after the supporter status exists, so each player gets an
			// IsAffectedSupporterSkill array. It also runs after LoadBattleParam, because Recover
			// is scaled by HEAL_POINT.
			mPlayerStatusList = CreatePlayerStatusList(beginBattleResult.party_info);
			// Also fills the enemy path and voice lists that LoadAssetBundle indexes.
			mEnemyStatusList = CreateEnemyStatusList(beginBattleResult.enemy_info);

			if (mSupporterStatus != null)
			{
				// 配列作っとく
				mSupporterStatus.IsAffectedLeaderSkill = new bool[mStageInfo.LeaderSkill.Cond.Count()];
				// Flag arrays sized to the stage leader skill's condition count and to the
				// supporter leader skill's condition count.
				mSupporterStatus.IsAffectedSupporterSkill = new bool[mSupporterStatus.LeaderSkill.Cond.Count()];
			}

			// Result receives the same object references, so the statuses filled with assets later
			// are the ones the scene sees.
			result.SaveInfos = mSaveInfos;
			result.QuestInfo = mQuestInfo;
			result.PartyId = mPartyId;
			result.SupporterStatus = mSupporterStatus;
			result.ItemIdList = mItemIdList;
			result.BeginBattleResult = mBeginBattleResult;
			result.EndBattleResult = mEndBattleResult;
			result.StageInfo = mStageInfo;
			result.PlayerStatusList = mPlayerStatusList;
			result.EnemyStatusList = mEnemyStatusList;

			// プロローグを読むパターンの判定
			string prologue = beginBattleResult.stage_info.prologue_scenario_path;
			// Plays the prologue in tutorial prologue state, or after the tutorial when a prologue
			// path exists and the save does not skip it. The yield break comes before the cleanup,
			// so the stored response survives and the next PreLoad of this context goes straight
			// to asset loading.
			if (BattleMainScene.IsTutorialPrologueState() || 
				(BattleMainScene.IsPassedBattleTutorial() && !string.IsNullOrEmpty(prologue) && !mSaveInfos.IsSkipPrologue))
			{
				talkSceneContext.SetNextScene<BattleMainSceneContext>("BattleMainScene", this);
				talkSceneContext.ScriptPath = prologue;
				SceneManager.ChangeScene<TalkSceneContext>("TalkScene", talkSceneContext);
				yield break;
			}

			// エピローグを読むパターン
			if (BattleMainScene.IsTutorialEpilogueState())
			{
				// 倒したエネミーをゼロにして即終了
				var endBattle = BattleMainScene.CallEndBattle(mQuestInfo.QuestId, mQuestInfo.AreaManagedId, mQuestInfo.AreaType, result).ToLazyTask();
				// Ends the battle immediately with the current result, without loading assets.
				yield return endBattle.Start();

				// Unlike the begin-battle failure, this error goes to SceneManager.ErrorHandler
				// rather than being thrown.
				if (endBattle.Exception != null)
				{
					// The talk scene is not entered when ending the battle fails.
					SceneManager.ErrorHandler(endBattle.Exception);
					yield break;
				}

				// プレイヤーデータの更新
				BattleMainScene.UpdatePlayerStatus(endBattle.Result);

				// 終了。結果表示前にエピローグを読む
				talkSceneContext.SetNextScene<QuestSceneContext>("QuestScene", new QuestSceneContext(), false);
				// On a fresh battle this path came from this response's stage info when the save
				// was written.
				talkSceneContext.ScriptPath = si.EpilogueUrl;
				SceneManager.ChangeScene<TalkSceneContext>("TalkScene", talkSceneContext);
				yield break;
			}

		}

		// バトルの開始の場合のみの処理
		if (mBeginBattleResult.result_code == 0)
		{		
			// アセットバンドルの読み込み
			var loader = Observable.FromCoroutine(LoadAssetBundle).ToLazyTask();
			// Runs LoadAssetBundle as an observable task so its thrown errors surface in
			// Exception.
			yield return loader.Start();
			// Rethrown so the failure leaves PreLoad.
			if (loader.Exception != null)
			{
				//バトルシーンの前に行く場所がクエストシーンのため、ここでのエラーはMasterDataの読み込みに失敗してるとし
				//クエスト選択シーンに戻るようにする。
				throw loader.Exception;
			}
		}

		

		// 不要なものを解放
		mQuestInfo = null;
		// Result keeps its own references, so these assignments only drop this context's copies.
		// mPartyId, mSupporterId and mIsRestart keep their values, and with mBeginBattleResult
		// null a further PreLoad would request the battle again.
		mSupporterStatus = null;
		mItemIdList = null;
		mSaveInfos = null;
		mBeginBattleResult = null;
		mEndBattleResult = null;
		mStageInfo = null;
		mPlayerStatusList = null;
		mEnemyStatusList = null;
		mStageBgPath = null;
		mSupporterSdPath = null;
		mSupporterCardPath = null;
		mSupporterSkillCutinPath = null;
		mCardImgPathList = null;
		mSkillCutinPathList = null;
		mUnisonCutinPathList = null;
		mPlayerVoicePathList = null;
		mPanelImgPathList = null;
		mPlayerSdCharPathList = null;
		mEnemySdCharPathList = null;
		mEnemyIconPathList = null;
		mEnemyVoicePathList = null;
		mEnemyVoiceKey = null;
		mPlayerSortieVoiceKey = null;
		mPlayerFinishVoiceKey = null;
		mPlayerDeathVoiceKey = null;
		mPlayerEscapeVoiceKey = null;
		mPlayerUnisonVoiceKey = null;
		mPlayerSpecialSkillVoiceKey = null;
		mSupporterSpecialSkillVoiceKey = null;
		mSupporterSpecialSkillVoicePath = null;
	}

	/// <summary>
	/// シーンに渡していたデータの遺棄
	/// </summary>
	public void Dispose()
	{
		// Disposes the statuses and stage data held by the result; the context fields were already
		// cleared at the end of PreLoad.
		if (mResult != null)
			mResult.Dispose();
		// With mResult null, the next PreLoad creates a new ContextResult.
		mResult = null;
	}
	#endregion ISceneContext

	#region コンテナ
	// Battle begin API
	protected LazyTask<BeginBattleResponse> CreateBeginBattleApi()
	{
		// Chooses the endpoint by construction mode; the task is only created here and started by
		// PreLoad.
		LazyTask<BeginBattleResponse> response = null;
		if (mIsRestart)
		{
			// Continue: fetches the battle already in progress instead of starting one.
			response = BattleMainScene.CallGetTmpBattle().ToLazyTask();
		}
		else
		{
			QuestInfo qi = mQuestInfo;
			// New battle: sends the quest, party, supporter and chosen items.
			response = BattleMainScene.CallBeginBattle(
				qi.QuestId, 
				qi.AreaManagedId, 
				qi.AreaType, 
				qi.DefenseStatus, 
				mPartyId, 
				mSupporterId, 
				mItemIdList).ToLazyTask();
		}
		return response;
	}

	// アセットバンドルを読み込み
	protected IEnumerator LoadAssetBundle()
	{
		// The using block disposes the loader only after the load has finished, because the yield
		// is inside it.
		using (var AssetLoader = new AssetLoader())
		{
			// ステージ背景
			AssetLoader.Add(mStageBgPath);

			// サポーターアセット
			// SD画像
			if (!string.IsNullOrEmpty(mSupporterSdPath)) AssetLoader.Add(mSupporterSdPath);

			// カード画像
			if (!string.IsNullOrEmpty(mSupporterCardPath)) AssetLoader.Add(mSupporterCardPath);

			// スペシャルスキルカットイン
			if (!string.IsNullOrEmpty(mSupporterSkillCutinPath)) AssetLoader.Add(mSupporterSkillCutinPath);

			// プレイヤー配置キャラアセット
			foreach(var path in mCardImgPathList) AssetLoader.Add(path);
			// Skill cut-ins are added without an empty check, unlike unison cut-ins and voices.
			foreach(var path in mSkillCutinPathList) AssetLoader.Add(path);
			// Unison cut-ins and player voices may be empty, so only non-empty paths are queued.
			foreach(var path in mUnisonCutinPathList) if (!string.IsNullOrEmpty(path)) AssetLoader.Add(path);
			foreach(var path in mPlayerVoicePathList) if (!string.IsNullOrEmpty(path)) AssetLoader.Add(path);
			foreach(var path in mPanelImgPathList) AssetLoader.Add(path);
			foreach(var path in mPlayerSdCharPathList) AssetLoader.Add(path);
						
			// サポーター特技ボイス
			if (!string.IsNullOrEmpty(mSupporterSpecialSkillVoicePath)) AssetLoader.Add(mSupporterSpecialSkillVoicePath);

			// エネミーアセット
			foreach(var path in mEnemySdCharPathList) AssetLoader.Add(path);
			// Enemy icons are added without an empty check; enemy voices are filtered below.
			foreach(var path in mEnemyIconPathList) AssetLoader.Add(path);
			foreach(var path in mEnemyVoicePathList) if (!string.IsNullOrEmpty(path)) AssetLoader.Add(path);

			// 読み込み
			AssetLoader.Load();
			while (!AssetLoader.isDone) yield return null;
			// A load error is thrown and surfaces through the loader task in PreLoad.
			if (AssetLoader.error != null) throw AssetLoader.error;

			// 読み込んだものを各ステータスへ、パスとボイスキーのリストはステータスと同じ並び
			for (int i = 0; i < mPlayerStatusList.Count; i++)
			{
				// Index i works for every list because CreatePlayerStatusList appends exactly one
				// entry per player to each path list and each voice-key list.
				var player = mPlayerStatusList[i];
				player.SDCharPrefab = AssetLoader.Get(mPlayerSdCharPathList[i]) as GameObject;
				player.SkillCutinPrefab = AssetLoader.Get(mSkillCutinPathList[i]) as GameObject;
				player.FaceIcon = AssetLoader.Get(mCardImgPathList[i]) as Texture2D;
				player.PanelIcon = AssetLoader.Get(mPanelImgPathList[i]) as Texture2D;
				player.UnisonCutInImage = AssetLoader.Get(mUnisonCutinPathList[i]) as Texture2D;
				// Null voice keys give null clips through GetVoice.
				player.VoiceSortieClip = GetVoice(AssetLoader, mPlayerSortieVoiceKey[i]);
				player.VoiceFinishClip = GetVoice(AssetLoader, mPlayerFinishVoiceKey[i]);
				player.VoiceDeathClip = GetVoice(AssetLoader, mPlayerDeathVoiceKey[i]);
				player.VoiceEscapeClip = GetVoice(AssetLoader, mPlayerEscapeVoiceKey[i]);
				player.VoiceUnisonClip = GetVoice(AssetLoader, mPlayerUnisonVoiceKey[i]);
				player.VoiceSpecialSkillClip = GetVoice(AssetLoader, mPlayerSpecialSkillVoiceKey[i]);
			}
			for (int i = 0; i < mEnemyStatusList.Count; i++)
			{
				var enemy = mEnemyStatusList[i];
				// The enemy lists were appended once per enemy in CreateEnemyStatusList, matching
				// the status order.
				enemy.SDCharPrefab = AssetLoader.Get(mEnemySdCharPathList[i]) as GameObject;
				enemy.FaceIcon = AssetLoader.Get(mEnemyIconPathList[i]) as Texture2D;
				enemy.VoiceClip = GetVoice(AssetLoader, mEnemyVoiceKey[i]);
			}
			// Supporter assets are attached only when a supporter status was built.
			if (null != mSupporterStatus)
			{
				mSupporterStatus.SDCharPrefab = AssetLoader.Get(mSupporterSdPath) as GameObject;
				mSupporterStatus.FaceIcon = AssetLoader.Get(mSupporterCardPath) as Texture2D;
				mSupporterStatus.SkillCutinPrefab = AssetLoader.Get(mSupporterSkillCutinPath) as GameObject;
				mSupporterStatus.VoiceSpecialSkillClip = GetVoice(AssetLoader, mSupporterSpecialSkillVoiceKey);
			}
		}
	}

	/// <summary>
	/// ボイスキーのないものは null
	/// </summary>
	protected AudioClip GetVoice(AssetLoader loader, string key)
	{
		// A null key returns null without asking the loader. A non-null key is the same
		// "Voice/<key>" string queued for loading.
		return null != key ? loader.Get(key) as AudioClip : null;
	}

	/// <summary>
	/// プレイヤー情報更新
	/// </summary>
	/// <param name="info">API受信情報</param>
	protected void UpdatePlayerData(BeginBattleResponse.PlayerInfo info)
	{
		// Writes AP, recovery time and grade from the response into the shared player data.
		PlayerData.Status.AP = info.ap;
		PlayerData.Status.RecoveryTime = info.recovery_time;
		// Adds the stage's LoseGradePoint and clamps at zero: GradePoint 3 with LoseGradePoint -5
		// gives -2, which becomes 0.
		PlayerData.Status.GradePoint += mStageInfo.LoseGradePoint;
		if (PlayerData.Status.GradePoint < 0) PlayerData.Status.GradePoint = 0;
		// The grade ID is taken from the response.
		PlayerData.Status.Grade = info.grade_id;
		foreach (var card in PlayerData.Card)
		{
			// Clears the new flag on every owned card.
			card.Value.NewFlag = false; // NEWフラグの削除
		}
	}

	/// <summary>
	/// バトルで必要なパラメータをクラスに格納
	/// </summary>
	protected void LoadBattleParam()
	{
		// コンボストップパッシブ抽選間隔
		Battle.Const.STUN_TIME = int.Parse(MasterData.Get<MstBattleSettingParams>("STUN_TIME").mbsp_value);

		// 属性有利不利倍率
		Battle.Const.ATTR_BONUS_STRONG = float.Parse(MasterData.Get<MstBattleSettingParams>("ATTR_BONUS_STRONG").mbsp_value) / 100f;
		// The settings are stored as percentages and divided by 100, so a value of "150" becomes
		// 1.5. The parse throws if a value is not numeric.
		Battle.Const.ATTR_BONUS_WEAK = float.Parse(MasterData.Get<MstBattleSettingParams>("ATTR_BONUS_WEAK").mbsp_value) / 100f;

		// タブレットアイテムボーナス値
		Battle.Const.TABLET_ITEM_BONUS = float.Parse(MasterData.Get<MstBattleSettingParams>("TABLET_ITEM_BONUS").mbsp_value) / 100f;

		// コンボゲージ上限
		Battle.Const.MOVE_POINT_MAX = int.Parse(MasterData.Get<MstBattleSettingParams>("MOVE_POINT_MAX").mbsp_value);

		// 連撃倍率
		Battle.Const.CHAIN_ATTACK_RATE = float.Parse(MasterData.Get<MstBattleSettingParams>("CHAIN_ATTACK_RATE").mbsp_value) / 100f;

		// 連撃崩し倍率
		Battle.Const.CHAIN_ATTACK_BREAK_RATE = float.Parse(MasterData.Get<MstBattleSettingParams>("CHAIN_ATTACK_BREAK_RATE").mbsp_value) / 100f;

		// カード出庫時表示時間
		Battle.Const.SORTIE_REMAIN_TIME_SHORT = float.Parse(MasterData.Get<MstBattleSettingParams>("SORTIE_REMAIN_TIME_SHORT").mbsp_value);
		// The sortie display times are used as given, without scaling. These Battle.Const fields
		// are static and are overwritten on each preload.
		Battle.Const.SORTIE_REMAIN_TIME_LONG = float.Parse(MasterData.Get<MstBattleSettingParams>("SORTIE_REMAIN_TIME_LONG").mbsp_value);
		
		// ボス警告の時間
		Battle.Const.WARNING_LENGTH = int.Parse(MasterData.Get<MstBattleSettingParams>("WARNING_LENGTH").mbsp_value);

		// ユニゾンポイント上限
		Battle.Const.MAX_UNISON_POINT = int.Parse(MasterData.Get<MstBattleSettingParams>("MAX_UNISON_POINT").mbsp_value);

		// コンボゲージ減少時間
		Battle.Const.SPECIAL_ATTACK_MOVEPOINT_DECREASE_TIME = int.Parse(MasterData.Get<MstBattleSettingParams>("SPECIAL_ATTACK_MOVEPOINT_DECREASE_TIME").mbsp_value);

		// 特技一致攻撃時ダメージ倍率
		Battle.Const.SPECIAL_ATTACK_RATE = float.Parse(MasterData.Get<MstBattleSettingParams>("SPECIAL_ATTACK_RATE").mbsp_value)	/ 100;
		
		// 回復力効果比率
		Battle.Const.HEAL_POINT = float.Parse(MasterData.Get<MstBattleSettingParams>("HEAL_POINT").mbsp_value) / 100f; // パーセンテージなので100で割っておく
	}

	/// <summary>
	/// ステージ情報の生成
	/// </summary>
	/// <returns>ステージ情報</returns>
	/// <param name="info">API受信情報</param>
	protected StageInfo CreateStageInfo(BeginBattleResponse.StageInfo info)
	{
		// 背景画像
		mStageBgPath = string.Format(BG_IMAGE_PATH, info.battle_background_img);
		// IndexOf finds the first dot in the whole path; the prefix contains none, so this strips
		// the image name's extension.
		int index = mStageBgPath.IndexOf(".");
		if (index != -1)
		{
			mStageBgPath = mStageBgPath.Substring(0, index);
		}

		// Any non-zero boss_flag marks a boss stage.
		return new StageInfo
		{
			StageName = info.name,
			Way = info.way,
			StartPoint = info.start_point,
			IsBossStage = (info.boss_flag != 0 ? true : false),
			LoseGradePoint = info.lose_grade_point,
			LoseRankingPoint = info.lose_ranking_point
		};
	}

	/// <summary>
	/// サポーターステータス情報の生成
	/// </summary>
	/// <returns>サポーターステータス情報</returns>
	/// <param name="info">API受信情報</param>
	protected SupporterStatus CreateSupporterStatus(BeginBattleResponse.SupporterInfo info)
	{
		// Copies the supporter's player and card fields from the response.
		SupporterStatus ss = new SupporterStatus
		{
			CardExp = info.card_exp,
			CardId = info.leader_card_id.ToString(),
			CardLevel = info.card_level,
			CardSpecialSkillLevel = info.card_special_skill_level,
			Grade = info.player_grade,
			IsFriend = (info.friend_flag != 0),
			LastLoginDate = info.last_login_date,
			Level = info.player_level,
			Name = info.player_name,
			PlayerId = info.player_id,
			Point = info.point
		};


		// カード情報
		if (info != null)
		{
			// リーダーカード
			var leaderCard = new Card
			{
				CardId = info.leader_card_id.ToString(),
				Level = info.card_level,
				SkillLevel = info.card_special_skill_level
			};
			// Fills the supporter asset paths as a side effect; LoadAssetBundle queues and reads
			// them.
			MstCardInfo cardInfo = MasterData.Get<MstCardInfo>(leaderCard.CardId);
			mSupporterSdPath = cardInfo.GetSDCharPath();
			mSupporterCardPath = cardInfo.GetIconPath();
			mSupporterSkillCutinPath = cardInfo.GetSkillCutinPath();
							
			// The supporter is treated as player-side.
			ss.IsPlayer = true;
			ss.Id = info.player_id;
			ss.Name = info.player_name;
			ss.Level = info.player_level;
			// Fields the supporter does not supply are set to -1, StrengthLevel is fixed at 5, and
			// SkillCost uses the level-5 sortie cost.
			ss.Race = -1;
			// Master attribute IDs are one-based, so one is subtracted.
			ss.Attribute = (int)cardInfo.mci_attribute_id-1;
			ss.Attack = leaderCard.GetAttack();
			ss.Defence = leaderCard.GetDefense();
			ss.Recover = leaderCard.GetRecover();
			ss.StrengthLevel = 5;
			ss.MaxHp = -1;
			ss.Agility = -1;
			ss.MaxVitality = -1;
			ss.Unison = -1;
			ss.SkillCost = (int)cardInfo.mci_sortiecost_lv5;

			// 特技情報
			var skillIds = new int[]
			{
				(int)cardInfo.mci_specialskill1_id,
				(int)cardInfo.mci_specialskill2_id,
				(int)cardInfo.mci_specialskill3_id,
				(int)cardInfo.mci_specialskill4_id,
			}.Where(id => (0 != id)).ToArray();

			// Zero skill IDs are dropped, then the array is indexed by skill level minus one. IDs
			// {11,0,13,0} become {11,13}, so level 2 picks 13; a level of 0 or above the count
			// throws IndexOutOfRangeException.
			int skillLevel = leaderCard.SkillLevel;
			var skill = MasterData.Get<MstSpecialSkill>(skillIds[skillLevel - 1].ToString());
			var sSkill = new SpecialSkill()
			{
				Name 			= skill.mss_name,
				AttributeId		= (int)skill.mss_skill_attributeid-1,
				Level			= leaderCard.SkillLevel,
				EffectType		= (int)skill.mss_effect1-1,
				EffectValue		= skill.mss_effect1_param,
				EffectTime		= (float)skill.mss_effect2 / 1000f,
				AllowOverlap	= ((0 != skill.mss_effect2_param) ? false : true),
				EffectTarget	= (int)skill.mss_effect3,
			};
			// モーションキーは一時用のキーからカードの登録キーに変更
			ss.MotionSpecialAttack = sSkill.MotionKey = skill.mss_motion_key;
			// The motion key is stored on both the skill and the status.
			ss.SpecialSkill = sSkill;

			// An empty voice key or "0" gives null; otherwise "Voice/<key>" is both the path to
			// load and the key to look up.
			string voiceKey = skill.mss_voice_key;
			mSupporterSpecialSkillVoiceKey = mSupporterSpecialSkillVoicePath
				= (!string.IsNullOrEmpty(voiceKey) && (("0") != voiceKey))
					? string.Format("Voice/{0}", voiceKey)
					: null;

			// 行動チケット・ユニゾンアタックのモーションキー
			var motion = MasterData.Get<MstCardMotion>(cardInfo.mci_motion_id.ToString());
			// Wait and attack motions come from the card's motion record.
			ss.MotionWait = motion.mcm_wait_motion_key;
			ss.MotionAttack = motion.mcm_attack_motion_key;

			// リーダースキル情報
			var card = MasterData.Get<MstCardInfo>(leaderCard.CardId);
			// Fetches the same card record again, here to get the leader skill ID.
			var leaderSkill = MasterData.Get<MstLeaderSkill>(card.mci_leaderskill_id.ToString());
			var lSkill = new LeaderSkill()
			{
				Name			= leaderSkill.mls_name,
				Text			= leaderSkill.mls_text,
				AttributeId		= (int)leaderSkill.mls_skill_attributeid-1,
				Effect			= new int[]{
					(int)leaderSkill.mls_effect1-1,
					(int)leaderSkill.mls_effect2-1,
					(int)leaderSkill.mls_effect3-1
				}.Where(e => (e >= 0)).ToArray()
			};
			// Effect values of 0 become -1 and are dropped. Params and conditions keep the first
			// skillCount entries, so effects {3,0,0} give Effect {2} with only effect1_param/100
			// and cond1-1.
			int skillCount = lSkill.Effect.Length;
			lSkill.EffectParam 	= new float[]{
				leaderSkill.mls_effect1_param / 100f,
				leaderSkill.mls_effect2_param / 100f,
				leaderSkill.mls_effect3_param / 100f,
			}.Take(skillCount).ToArray();
			lSkill.Cond			= new int[]{
				(int)leaderSkill.mls_cond1-1,
				(int)leaderSkill.mls_cond2-1,
				(int)leaderSkill.mls_cond3-1,
			}.Take(skillCount).ToArray();
			lSkill.CondParam	= new float[]{
				leaderSkill.mls_cond1_param / 100f,
				leaderSkill.mls_cond2_param / 100f,
				leaderSkill.mls_cond3_param / 100f,
			}.Take(skillCount).ToArray();
			// Later read to size IsAffectedSupporterSkill arrays.
			ss.LeaderSkill = lSkill;

		}

		// Returned to PreLoad, which stores it and copies its leader skill to the stage.
		return ss;
	}

	/// <summary>
	/// プレイヤーステータスの生成
	/// </summary>
	/// <returns>プレイヤーステータスリスト</returns>
	/// <param name="info">API受信情報</param>
	protected List<PlayerStatus> CreatePlayerStatusList(BeginBattleResponse.PartyInfo info)
	{
		// Only cards that are present are added, so the list can be shorter than five.
		var statusList = new List<PlayerStatus>();

		// 受信したデータからデータ構造に格納
		var realParty = new Data.Player.Party
		{
			Leader = info.leader_id,
			Member1 = info.member_id1,
			Member2 = info.member_id2,
			Member3 = info.member_id3,
			Member4 = info.member_id4
		};
		// Builds card objects from the five slot IDs; empty slots come back null.
		var memberCards = realParty.GetMembers();

		// Iterates every slot, empty ones included.
		var memberCount = memberCards.Count;
		// Counts only the cards actually added.
		var pcount = 0;	// リストに登録するカードの数
		for (int i = 0; i < memberCount; i++)
		{
			// Empty slots add nothing to any list, which keeps the path and voice lists parallel
			// to statusList.
			if (null != memberCards[i])
			{
				var playerStatus = new PlayerStatus();
				var card = memberCards[i];
				var cardInfo = MasterData.Get<MstCardInfo>(card.CardId);
				var status = card.GetMaster();
				var motion = MasterData.Get<MstCardMotion>(cardInfo.mci_motion_id.ToString());
				// A voice ID of 0 means no voice record, and every voice key below becomes null.
				var voice = (cardInfo.mci_voice_id != 0) ? MasterData.Get<MstCardVoice>(cardInfo.mci_voice_id.ToString()) : null;

				playerStatus.IsPlayer = true;
				// Id is the slot index including empty slots, while ListId below is the list
				// position. Slots leader, empty, member2 give Ids 0 and 2 and ListIds 0 and 1.
				playerStatus.Id = i;		// 配置ID
				playerStatus.CardId = card.CardId;
				playerStatus.Name = cardInfo.mci_name;
				playerStatus.Level = card.Level;
				// Race, attribute and battle type are shifted to zero-based values.
				playerStatus.Race = (int)cardInfo.mci_race-1;
				playerStatus.Attribute = (int)cardInfo.mci_attribute_id-1;
				playerStatus.Type = (int)cardInfo.mci_battle_type_id-1;
				// Master agility is in thousandths.
				playerStatus.Agility = (float)status.mcs_agility / 1000f;
				playerStatus.MaxVitality = (int)status.mcs_vitality;
				// Position order runs behind2, side2, front2, front1, side1, behind1, matching the
				// 0 to 5 indices used for enemy attack directions.
				playerStatus.MatchPosition = new int[] {
					(int)cardInfo.mci_best_place_behind2,
					(int)cardInfo.mci_best_place_side2,
					(int)cardInfo.mci_best_place_flont2,
					(int)cardInfo.mci_best_place_flont1,
					(int)cardInfo.mci_best_place_side1,
					(int)cardInfo.mci_best_place_behind1};
				playerStatus.NormalResist = (int)status.mcs_normal_resist;
				playerStatus.MatchResist = (int)status.mcs_fit_resist;
				playerStatus.Attack = (float)card.GetAttack();
				playerStatus.Defence = (float)card.GetDefense();
				// Scaled by HEAL_POINT, so LoadBattleParam must already have run.
				playerStatus.Recover = (float)card.GetRecover() * Battle.Const.HEAL_POINT;
				playerStatus.MaxHp = (int)card.GetHitpoint();
				playerStatus.Unison = (int)card.GetUnison();

				// モーション
				playerStatus.MotionSortie = motion.mcm_sortie_motion_key;
				playerStatus.MotionWait = motion.mcm_wait_motion_key;
				playerStatus.MotionAttack = motion.mcm_attack_motion_key;
				playerStatus.MotionUnisonAttack = motion.mcm_unison_attack_motion_key;
				playerStatus.MotionStun = motion.mcm_down_motion_key;
				playerStatus.MotionDie = motion.mcm_death_motion_key;

				// ボイス
				AddVoiceKey(mPlayerSortieVoiceKey, mPlayerVoicePathList, voice != null ? voice.mcv_sortie_motion_key : null);
				AddVoiceKey(mPlayerFinishVoiceKey, mPlayerVoicePathList, voice != null ? voice.mcv_finish_key : null);
				AddVoiceKey(mPlayerDeathVoiceKey, mPlayerVoicePathList, voice != null ? voice.mcv_death_key : null);
				AddVoiceKey(mPlayerEscapeVoiceKey, mPlayerVoicePathList, voice != null ? voice.mcv_escape_key : null);
				AddVoiceKey(mPlayerUnisonVoiceKey, mPlayerVoicePathList, voice != null ? voice.mcv_unison_attack_key : null);

				// 行動コスト
				playerStatus.SortieCost = (int)cardInfo.mci_sortiecost_lv0;

				// 各レベル毎のコスト
				playerStatus.StrengtheningCostList = new int[]{
					(int)cardInfo.mci_sortiecost_lv1,
					(int)cardInfo.mci_sortiecost_lv2,
					(int)cardInfo.mci_sortiecost_lv3,
					(int)cardInfo.mci_sortiecost_lv4,
					(int)cardInfo.mci_sortiecost_lv5,
					(int)cardInfo.mci_sortiecost_lv5,
				};

				// 特技情報
				var skillIds = new int[]
				{
					(int)cardInfo.mci_specialskill1_id,
					(int)cardInfo.mci_specialskill2_id,
					(int)cardInfo.mci_specialskill3_id,
					(int)cardInfo.mci_specialskill4_id,
				}.Where(id => (0 != id)).ToArray();

				// Same compaction and level indexing as for the supporter's special skill.
				int skillLevel = card.SkillLevel;
				var skill = MasterData.Get<MstSpecialSkill>(skillIds[skillLevel - 1].ToString());
				var pSkill = new SpecialSkill()
				{
					Name 			= skill.mss_name,
					AttributeId		= (int)skill.mss_skill_attributeid-1,
					Level			= card.SkillLevel,
					EffectType		= (int)skill.mss_effect1-1,
					EffectValue		= skill.mss_effect1_param,
					EffectTime		= (float)skill.mss_effect2 / 1000f,
					AllowOverlap	= ((0 != skill.mss_effect2_param) ? false : true),
					EffectTarget	= (int)skill.mss_effect3,
				};
				// モーションキーは一時用のキーからカードの登録キーに変更
				playerStatus.MotionSpecialAttack = pSkill.MotionKey = skill.mss_motion_key;
				playerStatus.SpecialSkill = pSkill;
			
				// An empty key is passed as null; AddVoiceKey also turns "0" into null.
				AddVoiceKey(mPlayerSpecialSkillVoiceKey, mPlayerVoicePathList, !string.IsNullOrEmpty(skill.mss_voice_key) ? skill.mss_voice_key : null);

				// リーダースキル（計算はフロアで行う）
				if (i == 0)
				{
					// Built only for slot 0, the leader slot, and stored on the stage rather than
					// on the player.
					var leaderSkill = MasterData.Get<MstLeaderSkill>(cardInfo.mci_leaderskill_id.ToString());
					var lSkill = new LeaderSkill()
					{
						Name			= leaderSkill.mls_name,
						Text			= leaderSkill.mls_text,
						AttributeId		= (int)leaderSkill.mls_skill_attributeid-1,
						Effect			= new int[]{
							(int)leaderSkill.mls_effect1-1,
							(int)leaderSkill.mls_effect2-1,
							(int)leaderSkill.mls_effect3-1
						}.Where(e => (e >= 0)).ToArray()
					};
					int skillCount = lSkill.Effect.Length;
					lSkill.EffectParam 	= new float[]{
						leaderSkill.mls_effect1_param / 100f,
						leaderSkill.mls_effect2_param / 100f,
						leaderSkill.mls_effect3_param / 100f,
					}.Take(skillCount).ToArray();
					lSkill.Cond			= new int[]{
						(int)leaderSkill.mls_cond1-1,
						(int)leaderSkill.mls_cond2-1,
						(int)leaderSkill.mls_cond3-1,
					}.Take(skillCount).ToArray();
					lSkill.CondParam	= new float[]{
						leaderSkill.mls_cond1_param / 100f,
						leaderSkill.mls_cond2_param / 100f,
						leaderSkill.mls_cond3_param / 100f,
					}.Take(skillCount).ToArray();
					// Read right below and by PreLoad to size the flag arrays.
					mStageInfo.LeaderSkill = lSkill;
				}
				// Every player's flag array is sized to the stage leader skill's condition count.
				playerStatus.IsAffectedLeaderSkill = new bool[mStageInfo.LeaderSkill.Cond.Count()];
				if (mSupporterStatus != null)
				{
					// Built only when a supporter status already exists.
					playerStatus.IsAffectedSupporterSkill = new bool[mSupporterStatus.LeaderSkill.Cond.Count()];
				}

				// Position of this player in the returned list.
				playerStatus.ListId = pcount;
				// Each path list gets exactly one entry here per added player.
				mCardImgPathList.Add(cardInfo.GetIconPath());
				mSkillCutinPathList.Add(cardInfo.GetSkillCutinPath());
				mUnisonCutinPathList.Add(cardInfo.GetUnisonCutinPath());
				mPanelImgPathList.Add(cardInfo.GetBattlePanelImagePath());
				mPlayerSdCharPathList.Add(cardInfo.GetSDCharPath());
				statusList.Add(playerStatus);
				// Advances only for cards that were added.
				pcount++;
			}
		}

		return statusList;
	}

	/// <summary>
	/// エネミー情報の生成
	/// </summary>
	/// <returns>エネミーステータスリスト</returns>
	/// <param name="info">API受信情報</param>
	protected List<EnemyStatus> CreateEnemyStatusList(
		WebAPI.GenAPI<WebAPI.Gen.BeginBattle.BeginBattleResponse>.HashResponse<BeginBattleResponse.EnemyInfo> info)
	{
		// Enemy order follows the iteration order of the response hash, and the path and voice
		// lists are appended in that same order.
		var statusList = new List<EnemyStatus>();
		foreach (var item in info)
		{
			// Only the values are used; the hash keys are ignored.
			var einfo = item.Value;
			var enemyStatus = new EnemyStatus();
			enemyStatus.IsPlayer = false;
			enemyStatus.Id = einfo.enemy_id;
			enemyStatus.Name = einfo.name;
			// The enemy's level field is used as its move point rise speed.
			enemyStatus.MovePointUpSpeed = einfo.level;		// 行動チケット上昇スピード
			// Race and attribute are shifted to zero-based values.
			enemyStatus.Race = einfo.race-1;
			enemyStatus.Attribute = einfo.attribute-1;
			enemyStatus.Attack = einfo.attack;
			enemyStatus.Defence = einfo.defense;
			enemyStatus.Recover = einfo.recover;
			enemyStatus.MaxHp = einfo.hitpoint;
			// Agility arrives in thousandths.
			enemyStatus.Agility = einfo.agility / 1000f;
			enemyStatus.MaxVitality = einfo.vitality;
			enemyStatus.DropItemRank = einfo.drop_item_rank;
			enemyStatus.DropGold = einfo.drop_gold;
			enemyStatus.DropExp = einfo.drop_card_exp;
			enemyStatus.SortieWaitTime = einfo.sortie_wait_time;
			// Every enemy starts at position 0.
			enemyStatus.CurrentPosition = 0f;

			// モーション
			enemyStatus.MotionSortie = einfo.sortie_motion_key;
			enemyStatus.MotionWait = einfo.wait_motion_key;
			enemyStatus.MotionStun = einfo.down_motion_key;
			enemyStatus.MotionDie = einfo.death_motion_key;
			enemyStatus.MotionCharge = einfo.charge_motion_key;
			
			// ボイス
			AddVoiceKey(mEnemyVoiceKey, mEnemyVoicePathList, einfo.voice_key);
			
			// カウンター行動情報
			var moveAttack = einfo.move_attack_info;
			// Percent rate divided by 100, so 25 becomes 0.25.
			enemyStatus.MoveAttackRate = moveAttack.move_attack_rate / 100f;
			enemyStatus.MoveInterval = moveAttack.move_attack_time;
			enemyStatus.MoveDistance = moveAttack.move_attack_move_distance;

			// エネミー攻撃情報
			var enemyAttackList = new List<EnemyAttack>();
			foreach (var attackItem in einfo.attack_info)
			{
				var attackInfo = attackItem.Value;
				var attack = new EnemyAttack();
				// Weight, hit count and attribute are narrowed to short; the rates below are
				// percent values divided by 100.
				attack.Ratio = (short)attackInfo.attack_weight;					// 重み
				attack.AttackRate = attackInfo.attack_rate / 100f;				// 使用率
				attack.AttackCount = (short)attackInfo.attack_hit;				// 攻撃回数
				attack.Attribute = (short)attackInfo.attack_attribute;			// 属性
				attack.ShuffleRate = attackInfo.attack_change_rate / 100f;		// 抽選
				attack.Motion = attackInfo.attack_motion_key;					// モーション
			
				// 可能配置
				attack.Direction = new short[] {
					(short)((0 != attackInfo.attack_behind2) ? 0 : -1),		// 0:後衛2
					(short)((0 != attackInfo.attack_side2) ? 1 : -1),			// 1:側面2
					(short)((0 != attackInfo.attack_flont2) ? 2 : -1),			// 2:前衛2
					(short)((0 != attackInfo.attack_flont1) ? 3 : -1),			// 3:前衛1
					(short)((0 != attackInfo.attack_side1) ? 4 : -1),			// 4:側面1
					(short)((0 != attackInfo.attack_behind1) ? 5 : -1),		// 5:後衛1
				}.Where(e => (-1 != e)).ToArray();
			
				// スペシャルアタック情報
				attack.SpecialAttack = null;
				// Any non-zero flag marks a special attack; otherwise SpecialAttack stays null.
				attack.IsSpcialAttack = ((0 != attackInfo.attack_special_flag) ? true : false);
				if (attack.IsSpcialAttack) {
					var sinfo = attackInfo.attack_special_info;
					var spAttack = new EnemySpecialAttack();
					spAttack.Name = sinfo.special_attack_name;
					spAttack.BreakVitality = sinfo.special_attack_vitality;
					// Effect values of 0 become -1 and are dropped.
					spAttack.Effect = new int[] {
						sinfo.special_attack_effect1 - 1,
						sinfo.special_attack_effect2 - 1,
						sinfo.special_attack_effect3 - 1,
					}.Where(et => et >= 0).ToArray();
					// Params keep the first Effect.Length entries, so effects {2,0,0} keep only
					// param1/100.
					spAttack.EffectParam = new float[] {
						sinfo.special_attack_effect_param1 / 100f,
						sinfo.special_attack_effect_param2 / 100f,
						sinfo.special_attack_effect_param3 / 100f,
					}.Take(spAttack.Effect.Length).ToArray();
					// Attached only for special attacks.
					attack.SpecialAttack = spAttack;
				}

				enemyAttackList.Add(attack);
			}
			enemyStatus.EnemyAttackList = enemyAttackList;

			// 取得パスの格納
			mEnemySdCharPathList.Add(einfo.GetSDCharPath());
			// Icon path appended in the same iteration as the status, keeping the lists aligned.
			mEnemyIconPathList.Add(einfo.GetIconPath());

			// Added after its paths, so index i matches in every enemy list.
			statusList.Add(enemyStatus);
		}

		return statusList;
	}

	/// <summary>
	/// 使用アイテムの変換
	/// </summary>
	/// <returns>変換後アイテム情報</returns>
	/// <param name="info">API受信情報</param>
	protected Dictionary<int, int> CreateUseItemInfo(
		WebAPI.GenAPI<WebAPI.Gen.BeginBattle.BeginBattleResponse>.HashResponse<WebAPI.Gen.BeginBattle.BeginBattleResponse.UseItemInfo> info)
	{
		// Converts the response's string-keyed items to item ID and count.
		var dictionary = new Dictionary<int, int>();
		foreach (var item in info)
		{
			// int.Parse throws if a key is not numeric.
			dictionary.Add(int.Parse(item.Key), item.Value.use_item_count);
		}
		return dictionary;
	}


	/// <summary>
	/// ボイスキーを格納する
	/// </summary>
	/// <param name="listOrig">ボイスキーリスト（個別）</param>
	/// <param name="listTotal">ボイスキーリスト（全体）。取れていればここに追加</param>
	/// <param name="key">キー</param>
	protected void AddVoiceKey(List<string> listOrig, List<string> listTotal, string key)
	{
		// 空文字とゼロはnull化
		string value = (!string.IsNullOrEmpty(key) && (("0") != key)) ? string.Format("Voice/{0}", key) : null;
		// Every call adds exactly one entry to listOrig, null included, so it stays parallel with
		// the status list. Key "abc" gives "Voice/abc" in both lists, while "0" gives null in
		// listOrig only.
		listOrig.Add(value);
		if (value != null)
		{
			// Only real paths are queued for loading.
			listTotal.Add(value);
		}
	}
	#endregion

	/// <summary>
	/// 事前ロードの処理結果
	/// </summary>
	public class ContextResult
	{
		/// <summary>
		/// Handed to the battle scene after PreLoad; the fields point to the same objects the
		/// context built.
		/// </summary>
		public SaveInfos SaveInfos;
		public QuestInfo QuestInfo;
		public int PartyId;
		public SupporterStatus SupporterStatus;
		public Dictionary<int, int> ItemIdList;
		/// <summary>
		/// 0 after a request starts; 1 when PreLoad stops on the begin-battle error handled without
		/// throwing.
		/// </summary>
		public int Error;
		public WebAPI.Gen.BeginBattle.BeginBattleResponse BeginBattleResult;
		public WebAPI.Gen.EndBattle.EndBattleResponse EndBattleResult;
		public StageInfo StageInfo;
		public List<PlayerStatus> PlayerStatusList;
		public List<EnemyStatus> EnemyStatusList;

		/// <summary>
		/// 保持データの破棄
		/// </summary>
		public void Dispose()
		{
			if (PlayerStatusList != null)
			{
				// Disposes each player status, then drops the list.
				PlayerStatusList.ForEach(elem => elem.Dispose());
				PlayerStatusList.Clear();
				PlayerStatusList = null;
			}
			if (EnemyStatusList != null)
			{
				// Disposes each enemy status, then drops the list.
				EnemyStatusList.ForEach(elem => elem.Dispose());
				EnemyStatusList.Clear();
				EnemyStatusList = null;
			}
			if (SupporterStatus != null)
			{
				// Disposes the supporter status, then drops it.
				SupporterStatus.Dispose();
				SupporterStatus = null;
			}
			// The stage info is released only when a background image is set on it.
			if (StageInfo != null && null != StageInfo.BgImage)
			{
				// The image reference is cleared before the stage info itself.
				StageInfo.BgImage = null;
				StageInfo = null;
			}
		}
	}
}
