/*
 * Supporter picker opened through ShopMenuBase: Open stores the callbacks in statics and registers
 * a back-button handler, Awake passes mOnOpen on, and each OnEnable reloads the list unless
 * isConnect was cleared. Load rebuilds the grid from the friend supporters followed by the others.
 * Every way out, whether tapping a banner, returning, or finding no supporters, sets the public
 * result properties before Close hands mOnClose to ShopMenuBase.Close.
 */
using System;
using System.Collections;
using UnityEngine;
using WebAPI.Gen;

/// <summary>
/// サポート選択画面
/// フレンドとそれ以外のサポーターを並べ、タップしたサポーターでクエスト確認へ進む
/// </summary>
public class SupportSelectionScene : MonoBehaviour
{
	[SerializeField]
	UIGrid Grid;

	[SerializeField]
	SupportSelectionBanner BannerPrefab;

	static SupportSelectionScene mScene;
	static Action mOnOpen;
	static Action mOnClose;

	/// <summary>
	/// 選んだサポーターのバナー
	/// </summary>
	public SupportSelectionBanner tapBanner { get; private set; }

	/// <summary>
	/// 選んだサポーターのプレイヤーID
	/// </summary>
	public int suppoterId { get; private set; }

	/// <summary>
	/// 選ばずに戻った
	/// </summary>
	public bool isReturn { get; private set; }

	/// <summary>
	/// サポーターがいないのでサポートなしで進んだ
	/// </summary>
	public bool isSupportUnnecessary { get; private set; }

	/// <summary>
	/// 開くときに一覧を取り直す、falseなら前の一覧のまま開く
	/// </summary>
	public bool isConnect = true;

	/// <summary>
	/// The callbacks are static because Open runs before this component exists, and a second Open
	/// replaces both of them.
	/// </summary>
	public static void Open(Action onOpen, Action onClose)
	{
		mOnOpen = onOpen;
		mOnClose = onClose;
		var ret = CommonUI.BackButton.AddCallback(() => FindObjectOfType<SupportSelectionScene>().OnReturn(), true);
		// Closing also removes the back-button callback registered above.
		mOnClose += ret.Dispose;
		ShopMenuBase.Init<SupportSelectionScene>(mOnOpen, mScene, "SupportSelectionScene");
	}

	void Awake()
	{
		ShopMenuBase.Open(mOnOpen);
	}

	void OnEnable()
	{
		// isConnect is reset after the check, so setting it false skips exactly one reload.
		isReturn = false;
		if (isConnect)
		{
			StartCoroutine(Load());
		}
		isConnect = true;
	}

	IEnumerator Load()
	{
		using (CommonUI.ShowLoadingIndicator())
		{
			var gen = new GetSupporterList();
			gen.Call();
			while (!gen.isDone)
			{
				yield return null;
			}
			if (gen.error != null)
			{
				SceneManager.ErrorHandler(gen.error);
				yield break;
			}
			// Destroy takes effect at the end of the frame, so the old banners still count in
			// childCount below.
			foreach (Transform child in Grid.transform)
			{
				Destroy(child.gameObject);
			}
			var list = gen.result.supporter_list;
			int count = 0;
			foreach (var x in list.friend_supporter_list)
			{
				AddBanner(x.Key, x.Value.player_name, x.Value.player_level, x.Value.leader_card_id, x.Value.card_special_skill_level, count++);
			}
			foreach (var x in list.other_supporter_list)
			{
				AddBanner(x.Key, x.Value.player_name, x.Value.player_level, x.Value.leader_card_id, x.Value.card_special_skill_level, count++);
			}
			Grid.Reposition();

			// チュートリアル中は最初のバナーだけ押せる
			var tutorial = FindObjectOfType<QuestTutorialController>();
			tutorial.SetInvalidSupportCollider(transform);
			if (count > 0)
			{
				// The old children are still present, so childCount - count points at the first
				// new banner: with 3 old and 5 new, 8 - 5 = 3.
				tutorial.SetSupportBannerCollider(Grid.transform.GetChild(Grid.transform.childCount - count).gameObject);
			}
			else
			{
				// サポーターがいなければサポートなしで進む
				isSupportUnnecessary = true;
				// When both lists are empty, suppoterId is 0 with isSupportUnnecessary true, and
				// the screen closes on its own.
				suppoterId = 0;
				Close();
			}
		}
	}

	void AddBanner(string playerId, string playerName, int playerLevel, int leaderCardId, int skillLevel, int index)
	{
		var banner = NGUITools.AddChild(Grid.gameObject, BannerPrefab.gameObject).GetComponent<SupportSelectionBanner>();
		banner.name = "Supporter" + index;
		var leader = new Data.Player.Card { CardId = leaderCardId.ToString(), SkillLevel = skillLevel };
		// int.Parse throws on a non-numeric player key; the skill level goes both onto the card
		// and into GetSkillInfo.
		banner.SetSupporter(int.Parse(playerId), playerName, playerLevel, leader.GetInfo(), leader.GetSkillInfo(skillLevel));
	}

	/// <summary>
	/// バナーをタップした、そのサポーターで閉じる
	/// </summary>
	public void OnTapBanner(SupportSelectionBanner banner)
	{
		SoundManager.Play(SoundID.SE_0002);
		tapBanner = banner;
		suppoterId = banner.playerId;
		isSupportUnnecessary = false;
		Close();
	}

	public void OnReturn()
	{
		SoundManager.Play(SoundID.SE_0003);
		isReturn = true;
		Close();
	}

	void Close()
	{
		ShopMenuBase.Close<SupportSelectionScene>(ref mScene, gameObject, mOnClose);
	}
}
