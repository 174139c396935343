/*
 * Holds friend-screen state that several components share: the friend limit, the friend count, the
 * approval count and two cached FriendManager responses. The properties read and write the fields
 * directly, with no checks. FriendDenialDialog lowers approvalCount. The list and pending screens
 * draw the cached responses and then set them to null, so a non-null value marks a response that
 * has not been drawn yet.
 */
using UnityEngine;

public class FriendInfoManager : MonoBehaviour {

    int mFriendLimit;
    int mFriendCount;
    int mFriendApproval;
    WebAPI.Gen.FriendManager.FriendManagerResponse mFriendList;
    WebAPI.Gen.FriendManager.FriendManagerResponse mFriendPending;

    public int friendLimit
    {
        get { return mFriendLimit; }
        set { mFriendLimit = value; }
    }

    public int friendCount
    {
        get { return mFriendCount; }
        set { mFriendCount = value; }
    }

    public int approvalCount
    {
        get { return mFriendApproval; }
        set { mFriendApproval = value; }
    }

    public WebAPI.Gen.FriendManager.FriendManagerResponse friendList
    {
        get { return mFriendList; }
        set { mFriendList = value; }
    }

    public WebAPI.Gen.FriendManager.FriendManagerResponse friendPending
    {
        get { return mFriendPending; }
        set { mFriendPending = value; }
    }

}
