/*
 * Runs the friend-list screen. The static Open stores the open and close callbacks, registers a
 * back-button callback and asks ShopMenuBase to create the scene. Banners are filled in one of two
 * ways. The first Update after FriendScene reports isLoad uses the scene context's list. OnEnable
 * uses a cached response in FriendInfoManager and then clears it. mIsInit keeps Update from
 * filling the banners a second time.
 */
using UnityEngine;
using System;

public class FriendListScene : MonoBehaviour
{
    [SerializeField]
    FriendBannerManager FriendBannerManager;

    static Action mOnOpen;
    static Action mOnClose;
    static FriendListScene mScene;

    FriendScene mFriendScene;
    bool mIsInit = false;

    public static void Open(Action onOpen, Action onClose)
    {
        mOnOpen = onOpen;
        mOnClose = onClose;
        // The back-button lambda finds the live instance at call time, because the static Open has
        // no instance of its own.
        var ret = CommonUI.BackButton.AddCallback(() => FindObjectOfType<FriendListScene>().OnClose(), true);
        // Adding Dispose to the close callback releases the back-button registration when the
        // screen closes.
        mOnClose += ret.Dispose;
        ShopMenuBase.Init<FriendListScene>(mOnOpen, mScene, "FriendListScene");
    }

    public void OnClose()
    {
        SoundManager.Play(SoundID.SE_0003);
        ShopMenuBase.Close<FriendListScene>(ref mScene, gameObject, mOnClose);
    }

    void Awake()
    {
        // Needs an active object named FriendScene that carries a FriendScene component; otherwise
        // GetComponent throws here.
        mFriendScene = GameObject.Find("FriendScene").GetComponent<FriendScene>();
        ShopMenuBase.Open(mOnOpen);
    }

    void Update()
    {
        if (!mFriendScene.isLoad || mIsInit)
            return;
        FriendBannerManager.SetFriendListBanner(mFriendScene.context.friendList, mFriendScene.friendInfoManager);

        mIsInit = true;
    }

    void OnEnable()
    {
        if (mFriendScene.friendInfoManager.friendList == null)
            return;
        FriendBannerManager.SetFriendListBanner(mFriendScene.friendInfoManager.friendList, mFriendScene.friendInfoManager);
        // Clearing the cached list makes a later OnEnable skip the redraw until a new response is
        // stored.
        mFriendScene.friendInfoManager.friendList = null;
        mIsInit = true;
    }
}
