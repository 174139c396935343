/*
 * Adds a release action to a FriendBanner: tapping opens the FriendReleaseDialog prefab and hands
 * it this banner, so the dialog can take the player id from it.
 */
using UnityEngine;

[RequireComponent(typeof(FriendBanner))]
public class FriendListBanner : MonoBehaviour
{
    [SerializeField]
    GameObject FriendReleaseDialog;

    FriendBanner mFriendBanner;

    public void OnTapRelease()
    {
        var dialog = CommonUI.OpenDialog(FriendReleaseDialog).GetComponent<FriendReleaseDialog>();
        dialog.Init(mFriendBanner);
        SoundManager.Play(SoundID.SE_0002);
    }

    void Awake()
    {
        // RequireComponent makes sure the FriendBanner exists, so it can be cached here for
        // OnTapRelease.
        mFriendBanner = GetComponent<FriendBanner>();
    }
}
