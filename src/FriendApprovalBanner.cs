/*
 * Gives a friend banner two tap handlers. Each plays a sound, opens a dialog from an assigned
 * prefab and passes it the sibling FriendBanner cached in Awake, which RequireComponent guarantees
 * is present.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (FriendBanner))]
public class FriendApprovalBanner : MonoBehaviour
{
	[SerializeField]
	private GameObject FriendApprovalDialog;
	[SerializeField]
	private GameObject FriendDenialDialog;

	FriendBanner mFriendBanner;

	public void OnTapApproval()
	{
		SoundManager.Play(SoundID.SE_0002);
		FriendApprovalDialog dialog = CommonUI.OpenDialog (FriendApprovalDialog).GetComponent<FriendApprovalDialog>();
		dialog.Init (mFriendBanner);
	}

	public void OnTapDenial()
	{
		SoundManager.Play(SoundID.SE_0002);
		FriendDenialDialog dialog = CommonUI.OpenDialog (FriendDenialDialog).GetComponent<FriendDenialDialog>();
		dialog.Init (mFriendBanner);
	}

	void Awake()
	{
		mFriendBanner = GetComponent<FriendBanner> ();
	}
}
