/*
 * Runs the pending-friends screen and mirrors the friend-list screen. The static Open stores the
 * callbacks, registers the back button and creates the scene through ShopMenuBase. The first
 * Update after FriendScene reports isLoad fills the pending banners from the scene context's
 * friendList. OnEnable instead draws a cached friendPending response and then clears it. Once the
 * screen has been initialised, each re-enable also refreshes the friend number values before that
 * check.
 */
using UnityEngine;
using System;

public class FriendPendingScene : MonoBehaviour
{
    [SerializeField]
    FriendBannerManager FriendBannerManager;

    static Action mOnOpen;
    static Action mOnClose;
    static FriendPendingScene mScene;
    FriendScene mFriendScene;
    bool mIsInit = false;

    public static void Open(Action onOpen, Action onClose)
    {
        mOnOpen = onOpen;
        mOnClose = onClose;
        // The lambda finds the live instance when the back button fires, because Open is static.
        var ret = CommonUI.BackButton.AddCallback(() => FindObjectOfType<FriendPendingScene>().OnClose(), true);
        mOnClose += ret.Dispose;
        ShopMenuBase.Init<FriendPendingScene>(mOnOpen, mScene, "FriendPendingScene");
    }

    public void OnClose()
    {
        SoundManager.Play(SoundID.SE_0003);
        ShopMenuBase.Close<FriendPendingScene>(ref mScene, gameObject, mOnClose);
    }

    void Awake()
    {
        mFriendScene = GameObject.Find("FriendScene").GetComponent<FriendScene>();
        ShopMenuBase.Open(mOnOpen);
    }

    void Update()
    {
        if (!mFriendScene.isLoad || mIsInit)
            return;
        FriendBannerManager.SetFriendPendingBanner(mFriendScene.context.friendList, mFriendScene.friendInfoManager);

        mIsInit = true;
    }

    void OnEnable()
    {
        // Runs only after an earlier fill, so the first enable does not refresh the numbers on an
        // empty screen.
        if(mIsInit){
            FriendBannerManager.SetFriendNumberValue();
        }
        if (mFriendScene.friendInfoManager.friendPending == null)
            return;
        FriendBannerManager.SetFriendPendingBanner(mFriendScene.friendInfoManager.friendPending, mFriendScene.friendInfoManager);
        // Clearing the cache means the pending banners are redrawn only when a new response is
        // stored.
        mFriendScene.friendInfoManager.friendPending = null;
        mIsInit = true;
    }
}
