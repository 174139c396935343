/*
 * Adds a withdrawal action to a FriendBanner: tapping opens the FriendWithdrawalDialog prefab and
 * hands it this banner, so the dialog can take the player id from it.
 */
using UnityEngine;

[RequireComponent(typeof(FriendBanner))]
public class FriendPendingBanner : MonoBehaviour
{
    [SerializeField]
    GameObject FriendWithdrawalDialog;

    FriendBanner mFriendBanner;

    public void OnTapRelease()
    {
        var dialog = CommonUI.OpenDialog(FriendWithdrawalDialog).GetComponent<FriendWithdrawalDialog>();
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
