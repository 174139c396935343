/*
 * Friend menu scene: Init copies counts from the preloaded friend list into the shared info
 * manager and shows the header and footer with the approval badge. It then wires three buttons
 * that open the list, pending and approval screens. Each screen is opened with callbacks that hide
 * the three buttons and then show them again.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// フレンド画面
/// 一覧・申請中・承認待ちの各画面を開く、各画面はGameObject "FriendScene"からこれを引く
/// </summary>
public class FriendScene : MonoBehaviour, IScene<FriendSceneContext>
{
	public UIButton FriendListButton;
	public UIButton FriendPendingButton;
	public UIButton FriendApprovalButton;

	/// <summary>
	/// 各画面で共有するフレンド数とAPIの結果
	/// </summary>
	public FriendInfoManager friendInfoManager;

	public FriendSceneContext context { get; private set; }

	/// <summary>
	/// Initが終わったらtrue
	/// </summary>
	public bool isLoad { get; private set; }

	public void SetContext(FriendSceneContext context)
	{
		this.context = context;
	}

	public IEnumerator Init()
	{
		var friendList = context.friendList;
		friendInfoManager.friendCount = friendList.friend_count;
		friendInfoManager.friendLimit = friendList.friend_limit;
		// The footer badge set below takes this count, e.g. 2 waiting entries show "2".
		friendInfoManager.approvalCount = friendList.approval_wait_list.Count;

		CommonUI.Instance.Header.gameObject.SetActive(true);
		CommonUI.Instance.Footer.gameObject.SetActive(true);
		CommonUI.Instance.Footer.UpdateFriendApprovingCount(friendInfoManager.approvalCount);

		// 開いている間はタブを隠す
		EventDelegate.Add(FriendListButton.onClick, () => FriendListScene.Open(() => SetTabActive(false), () => SetTabActive(true)));
		EventDelegate.Add(FriendPendingButton.onClick, () => FriendPendingScene.Open(() => SetTabActive(false), () => SetTabActive(true)));
		EventDelegate.Add(FriendApprovalButton.onClick, () => FriendApprovalScene.Open(() => SetTabActive(false), () => SetTabActive(true)));
		// Set only after every button is wired, so a true isLoad means Init ran to the end.
		isLoad = true;
		yield break;
	}

	void SetTabActive(bool active)
	{
		FriendListButton.gameObject.SetActive(active);
		FriendPendingButton.gameObject.SetActive(active);
		FriendApprovalButton.gameObject.SetActive(active);
	}

	public IEnumerator Unload()
	{
		yield break;
	}

	public IEnumerator Dispose()
	{
		yield break;
	}
}
