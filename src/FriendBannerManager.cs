/*
 * Builds one of three friend lists (friends, pending requests, approval waits) under a grid, from
 * either the initial list response or a FriendManager response. Every build goes through Clear,
 * which records this instance as the static current list, stores the shared info manager and
 * counts, keeps a callback that rebuilds this same kind of list, and picks the banner component
 * type. AddBanner then adds rows, and Reposition lays them out, toggles the empty marker and
 * refreshes the count label. The static SetBanner and SetNoneBanner act on whichever list is
 * current.
 */
using System;
using UnityEngine;
using WebAPI.Gen;

/// <summary>
/// フレンド・申請中・承認待ちのバナー一覧とフレンド数の表示
/// ダイアログは自分の複製から呼ぶので、一覧の更新(SetBanner, SetNoneBanner)は表示中の一覧に行う
/// </summary>
public class FriendBannerManager : MonoBehaviour
{
	[SerializeField]
	UIGrid Grid;
	/// <summary>
	/// 一覧が空の時の表示
	/// </summary>
	[SerializeField]
	GameObject NoneBanner;
	/// <summary>
	/// フレンド数/上限
	/// </summary>
	[SerializeField]
	UILabel FriendNumber;

	/// <summary>
	/// 表示中の一覧
	/// </summary>
	static FriendBannerManager mCurrent;

	/// <summary>
	/// Set by each Clear and shared by all lists; SetNoneBanner and SetFriendNumberValue read it,
	/// so one list must be built before either runs.
	/// </summary>
	public static FriendInfoManager friendInfoManager { get; private set; }

	/// <summary>
	/// FriendManagerの結果でこの一覧を作り直す
	/// </summary>
	Action<FriendManager.FriendManagerResponse> mSetBanner;
	Type mBannerType;
	int mBannerCount;

	/// <summary>
	/// A list whose callback is still null has never been built, so enabling it does not make it
	/// current.
	/// </summary>
	void OnEnable()
	{
		// 閉じた画面を開き直したらその一覧が表示中になる
		if (mSetBanner != null)
		{
			mCurrent = this;
		}
	}

	public void SetFriendListBanner(GetFriendList.GetFriendListResponse list, FriendInfoManager infoManager)
	{
		// The callback captures infoManager, so a later SetBanner rebuilds this list with the same
		// manager.
		Clear<FriendListBanner>(infoManager, list.friend_count, list.friend_limit, x => SetFriendListBanner(x, infoManager));
		foreach (var x in list.friend_list)
		{
			AddBanner(x.Key, x.Value.player_name, x.Value.player_level);
		}
		Reposition();
	}

	public void SetFriendListBanner(FriendManager.FriendManagerResponse list, FriendInfoManager infoManager)
	{
		Clear<FriendListBanner>(infoManager, list.friend_count, list.friend_limit, x => SetFriendListBanner(x, infoManager));
		foreach (var x in list.result.friends)
		{
			AddBanner(x.Key, x.Value.player_name, x.Value.player_level);
		}
		Reposition();
	}

	public void SetFriendPendingBanner(GetFriendList.GetFriendListResponse list, FriendInfoManager infoManager)
	{
		Clear<FriendPendingBanner>(infoManager, list.friend_count, list.friend_limit, x => SetFriendPendingBanner(x, infoManager));
		foreach (var x in list.applying_list)
		{
			AddBanner(x.Key, x.Value.player_name, x.Value.player_level);
		}
		Reposition();
	}

	/// <summary>
	/// 申請中の一覧はresultのキー(プレイヤーID)ごとの項目
	/// </summary>
	public void SetFriendPendingBanner(FriendManager.FriendManagerResponse list, FriendInfoManager infoManager)
	{
		Clear<FriendPendingBanner>(infoManager, list.friend_count, list.friend_limit, x => SetFriendPendingBanner(x, infoManager));
		foreach (var key in list.result.Keys)
		{
			AddBanner(key, list.result[key].player_name, list.result[key].player_level);
		}
		Reposition();
	}

	public void SetApprovalWaitBanner(GetFriendList.GetFriendListResponse list, FriendInfoManager infoManager)
	{
		Clear<FriendApprovalBanner>(infoManager, list.friend_count, list.friend_limit, x => SetApprovalWaitBanner(x, infoManager));
		foreach (var x in list.approval_wait_list)
		{
			AddBanner(x.Key, x.Value.player_name, x.Value.player_level);
		}
		Reposition();
	}

	/// <summary>
	/// 承認するとフレンドが増えるので、結果をフレンド一覧にも渡す
	/// </summary>
	void SetApprovalWaitBanner(FriendManager.FriendManagerResponse list, FriendInfoManager infoManager)
	{
		Clear<FriendApprovalBanner>(infoManager, list.friend_count, list.friend_limit, x => SetApprovalWaitBanner(x, infoManager));
		// 承認待ちが無くなるとapprovalWaitはnullで返る
		if (list.result.approvalWait != null)
		{
			foreach (var x in list.result.approvalWait)
			{
				AddBanner(x.Key, x.Value.player_name, x.Value.player_level);
			}
		}
		// Counted after the rows are added, so the stored approval count matches the rows shown,
		// and is 0 when approvalWait is null.
		infoManager.approvalCount = mBannerCount;
		Reposition();
		infoManager.friendList = list;
	}

	/// <summary>
	/// 表示中の一覧をFriendManagerの結果で作り直す
	/// </summary>
	public static void SetBanner(FriendManager.FriendManagerResponse list)
	{
		// Needs a list to have been built first, since mCurrent stays null until Clear runs.
		mCurrent.mSetBanner(list);
	}

	/// <summary>
	/// 表示中の一覧が空になった、addはフレンド数の増減
	/// </summary>
	public static void SetNoneBanner(int add)
	{
		// The count changes before Reposition redraws it, e.g. 10 friends with add 1 shows 11 over
		// the limit.
		friendInfoManager.friendCount += add;
		foreach (Transform child in mCurrent.Grid.transform)
		{
			Destroy(child.gameObject);
		}
		mCurrent.mBannerCount = 0;
		mCurrent.Reposition();
	}

	public void SetFriendNumberValue()
	{
		FriendNumber.text = string.Format("{0}/{1}", friendInfoManager.friendCount, friendInfoManager.friendLimit);
	}

	void Clear<TBanner>(FriendInfoManager infoManager, int friendCount, int friendLimit, Action<FriendManager.FriendManagerResponse> setBanner) where TBanner : MonoBehaviour
	{
		mCurrent = this;
		friendInfoManager = infoManager;
		infoManager.friendCount = friendCount;
		infoManager.friendLimit = friendLimit;
		mSetBanner = setBanner;
		mBannerType = typeof(TBanner);
		foreach (Transform child in Grid.transform)
		{
			Destroy(child.gameObject);
		}
		mBannerCount = 0;
	}

	void AddBanner(string playerId, string playerName, int playerLevel)
	{
		var banner = NGUITools.AddChild(Grid.gameObject);
		// The row's component follows the type chosen in Clear, and the Init call below expects to
		// find a FriendBanner on the row.
		banner.AddComponent(mBannerType);
		// キーはプレイヤーIDの文字列
		banner.GetComponent<FriendBanner>().Init(int.Parse(playerId), playerName, playerLevel.ToString());
		mBannerCount++;
	}

	void Reposition()
	{
		Grid.Reposition();
		// The empty marker shows only when no row was added in this build.
		NoneBanner.SetActive(mBannerCount == 0);
		SetFriendNumberValue();
	}
}
