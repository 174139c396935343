/*
 * Gasha top screen. Init builds one view per gasha in ascending order, each with a draw button for
 * every exec button and a prize list button. Gashas whose key is in the context's reset keys also
 * get a remaining-count label with a reset button, and Init centers the view whose key matches the
 * context's gasha id. Opening the prize list fetches it, loads the icons into a separate asset
 * loader, fills the grid and swaps it in for the gasha list until the back button closes it.
 * Tutorial steps run alongside Init and may finish on Unload, and Dispose frees both loaders.
 */
using System;
using System.Collections;
using UniLinq;
using UniRx;
using UnityEngine;
using Data.Gen;
using WebAPI.Gen;

/// <summary>
/// ガシャトップ
/// ガシャごとの画像と引くボタン(価格)、提供カード一覧、BOXのリセット
/// </summary>
public class GashaScene : MonoBehaviour, IScene, IScene<GashaSceneContext>
{
	GameObject IScene.gameObject { get { return base.gameObject; } }

	// ガシャ一覧、コンテキストのガシャIDのガシャを中央に出す
	public UICenterOnChild GashaList;
	public GashaView GashaViewPrefab;

	// 提供カード一覧
	public UIGrid PrizeList;
	public GashaPrizeListNode PrizeListNodePrefab;

	GashaSceneContext mContext;
	AssetLoader mPrizeListAssets;
	IDisposable mPrizeListBack;
	TutorialFlag mTutorialFlag;

	public void SetContext(GashaSceneContext context)
	{
		mContext = context;
	}

	void Awake()
	{
		// The prize grid starts hidden and is shown only while a list is open.
		PrizeList.gameObject.SetActive(false);
	}

	public IEnumerator Init()
	{
		CommonUI.Instance.Header.gameObject.SetActive(true);
		CommonUI.Instance.Footer.gameObject.SetActive(true);

		mTutorialFlag = TutorialController.GetInProgressFlag();
		// Runs as a separate coroutine, so Init does not wait for the tutorial dialogs.
		StartCoroutine(TutorialRoutine());

		foreach (var gasha in mContext.api.result.gasha_list.OrderBy(x => x.Value.order))
		{
			var key = gasha.Key;
			var view = NGUITools.AddChild(GashaList.gameObject, GashaViewPrefab.gameObject).GetComponent<GashaView>();
			view.name = key;
			view.SetData(mContext.assets, gasha.Value);
			view.StartLoopImage();

			// 引くボタンと価格
			foreach (var button in gasha.Value.execButton)
			{
				var gashaID = button.Key;
				var buttonData = button.Value;
				// Each button captures its own id and data through the loop locals, so every
				// button draws its own kind; the label joins title, cost and cost name with
				// spaces, e.g. "Single 300 Stones".
				AddButton(view.gameObject, "Draw" + gashaID, string.Format("{0} {1} {2}", buttonData.title, buttonData.cost, buttonData.cost_name), () => Draw(gashaID, buttonData));
			}
			// Uses the gasha key, while the draw buttons use each exec button's key as their id.
			AddButton(view.gameObject, "PrizeList" + key, null, () => OpenPrizeList(key));

			// BOXの残り数とリセット
			if (mContext.resetKeys.Contains(key))
			{
				var rest = NGUITools.AddChild<UILabel>(view.gameObject);
				rest.text = gasha.Value.box_rest_count.ToString();
				// The reset routine writes the new remaining count into this label.
				AddButton(view.gameObject, "ResetBox" + key, null, () => ResetBox(key, rest));
			}

			if (key == mContext.gashaID)
			{
				GashaList.CenterOn(view.transform);
			}
		}
		yield break;
	}

	public IEnumerator Unload()
	{
		// チュートリアルの部隊編成への案内は、画面を離れたら済み
		if (mTutorialFlag == TutorialFlag.NavigatePartyEdit)
		{
			// Waits for the finish flag before the scene unload goes on.
			yield return TutorialController.SendFinishFlag(mTutorialFlag).ToLazyTask().Start();
		}
	}

	/// <summary>
	/// ガシャ画面でのチュートリアルの段階
	/// ガシャを引いたら(GashaMovieSceneのトリガー)済み、最後の一言は読み終えたら済み
	/// </summary>
	IEnumerator TutorialRoutine()
	{
		switch (mTutorialFlag)
		{
		case TutorialFlag.DrawGasha:
			// Not waited on: the finish flag is sent once the trigger fires, and any error goes to
			// the scene error handler.
			TutorialController.WaitFor("DrawGasha").SelectMany(_ => TutorialController.SendFinishFlag(TutorialFlag.DrawGasha)).Subscribe(_ => { }, SceneManager.ErrorHandler);
			yield return TutorialNavi.TutorialPhase03_Gasha02_.Show().ToLazyTask().Start();
			yield return TutorialNavi.TutorialPhase03_Gasha03_Lottery.Show().ToLazyTask().Start();
			break;
		case TutorialFlag.DrawMedalGasha:
			TutorialController.WaitFor("DrawGasha").SelectMany(_ => TutorialController.SendFinishFlag(TutorialFlag.DrawMedalGasha)).Subscribe(_ => { }, SceneManager.ErrorHandler);
			break;
		case TutorialFlag.NavigatePartyEdit:
			yield return TutorialNavi.TutorialPhase03_Troops.Show().ToLazyTask().Start();
			break;
		case TutorialFlag.EndComment:
			yield return TutorialNavi.TutorialPhase05_Defense.Show().ToLazyTask().Start();
			yield return TutorialNavi.TutorialPhase05_MyPage.Show().ToLazyTask().Start();
			yield return TutorialNavi.TutorialPhase05_Title.Show().ToLazyTask().Start();
			// Sent only after all three dialogs have been shown, and not waited on.
			TutorialController.SendFinishFlag(TutorialFlag.EndComment).Subscribe(_ => { }, SceneManager.ErrorHandler);
			break;
		}
	}

	public IEnumerator Dispose()
	{
		mContext.assets.Dispose();
		// The prize loader exists only while a prize list is open.
		if (mPrizeListAssets != null)
		{
			mPrizeListAssets.Dispose();
		}
		yield break;
	}

	static void AddButton(GameObject parent, string name, string label, Action onClick)
	{
		var button = NGUITools.AddChild(parent);
		button.name = name;
		// A null label gives a button with only a collider and no text, as for the prize and reset
		// buttons.
		if (label != null)
		{
			NGUITools.AddChild<UILabel>(button).text = label;
		}
		NGUITools.AddWidgetCollider(button);
		EventDelegate.Add(button.AddComponent<UIButton>().onClick, () => onClick());
	}

	void Draw(string gashaID, GetGashaList.GetGashaListResponse.Execbutton buttonData)
	{
		var context = new GashaMovieSceneContext();
		context.gashaID = gashaID;
		context.buttonData = buttonData;
		SceneManager.ChangeScene<GashaMovieSceneContext>("GashaMovieScene", context, false);
	}

	void OpenPrizeList(string gashaID)
	{
		// Errors thrown by the routine, from the API or from asset loading, reach the scene error
		// handler.
		PrizeListRoutine(gashaID)
			.ToObservable()
			.Subscribe(
				_ => { },
				ex => SceneManager.ErrorHandler(ex));
	}

	IEnumerator PrizeListRoutine(string gashaID)
	{
		// The loading indicator is disposed when the block ends, including when an error is
		// thrown.
		using (CommonUI.ShowLoadingIndicator(hideNavigation: false))
		{
			var api = new GetGashaPrizeList(int.Parse(gashaID));
			api.Call();
			while (!api.isDone)
			{
				yield return null;
			}
			if (api.error != null)
			{
				throw api.error;
			}

			var cards = api.result.prize_list.card_list.Values.ToList();
			mPrizeListAssets = new AssetLoader();
			// One icon path per prize card, all loaded together before any node is built.
			mPrizeListAssets.Add(cards.Select(x => MasterData.Get<MstCardInfo>(x.card_id.ToString()).GetIconPath()).ToArray());
			mPrizeListAssets.Load();
			while (!mPrizeListAssets.isDone)
			{
				yield return null;
			}
			if (mPrizeListAssets.error != null)
			{
				throw mPrizeListAssets.error;
			}

			foreach (var card in cards)
			{
				var info = MasterData.Get<MstCardInfo>(card.card_id.ToString());
				var node = NGUITools.AddChild(PrizeList.gameObject, PrizeListNodePrefab.gameObject).GetComponent<GashaPrizeListNode>();
				node.Icon.SetCard(info, mPrizeListAssets.Get(info.GetIconPath()) as Texture);
				node.Alias.text = info.mci_alias;
				node.Name.text = info.mci_name;
				var leaderSkill = info.GetLeaderSkill();
				// Cards with no leader skill or special skill get empty text.
				node.LeaderSkill.text = leaderSkill != null ? leaderSkill.mls_name : string.Empty;
				var skill = MasterData.Get<MstSpecialSkill>(info.mci_specialskill1_id.ToString());
				node.SkillName.text = skill != null ? skill.mss_name : string.Empty;
				node.SkillText.text = skill != null ? skill.mss_text : string.Empty;
				// Each bonus becomes name, number and unit run together, one per line, e.g. name
				// "Attack", num 10 and unit "%" give "Attack10%".
				node.Bonus.text = string.Join("\n", card.bonus.Select(x => string.Format("{0}{1}{2}", x.name, x.num, x.unit)).ToArray());
				node.GetFlag.SetActive(card.get_flg == 1);
			}
			PrizeList.Reposition();

			// 一覧を出している間はガシャ一覧を隠す、戻るで閉じる
			GashaList.gameObject.SetActive(false);
			PrizeList.gameObject.SetActive(true);
			// The handle is kept so ClosePrizeList can remove this back callback.
			mPrizeListBack = CommonUI.BackButton.AddCallback(ClosePrizeList);
		}
	}

	void ClosePrizeList()
	{
		mPrizeListBack.Dispose();
		mPrizeListBack = null;
		// Setting the loader to null here makes Dispose skip it, so it is not freed twice.
		mPrizeListAssets.Dispose();
		mPrizeListAssets = null;
		foreach (Transform child in PrizeList.transform)
		{
			Destroy(child.gameObject);
		}
		PrizeList.gameObject.SetActive(false);
		GashaList.gameObject.SetActive(true);
	}

	void ResetBox(string gashaID, UILabel rest)
	{
		ResetBoxRoutine(gashaID, rest)
			.ToObservable()
			.Subscribe(
				_ => { },
				ex => SceneManager.ErrorHandler(ex));
	}

	IEnumerator ResetBoxRoutine(string gashaID, UILabel rest)
	{
		using (CommonUI.ShowLoadingIndicator(hideNavigation: false))
		{
			var api = new ResetBoxGasha(int.Parse(gashaID));
			api.Call();
			while (!api.isDone)
			{
				yield return null;
			}
			if (api.error != null)
			{
				throw api.error;
			}
			// The context copy is updated as well, so it matches the label.
			mContext.api.result.gasha_list[gashaID].box_rest_count = api.result.box_rest_count;
			rest.text = api.result.box_rest_count.ToString();
		}
	}
}
