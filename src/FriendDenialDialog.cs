/*
 * A confirmation dialog for one friend banner that sends a FriendManager request with the banner's
 * player id and the argument 3 when OK is tapped. Init must run first, because it copies the
 * player id that the request uses. While the request runs, the window is hidden and a loading
 * indicator is shown. On success, the shared approval count drops by one, the footer is updated
 * and the response goes to the banner manager; errors 91206 and 91211 get their own handling, and
 * any other error goes to SceneManager.ErrorHandler. The dialog then destroys itself, whatever the
 * result.
 */
using UnityEngine;
using System.Collections;
using WebAPI.Gen;

public class FriendDenialDialog : MonoBehaviour
{
    [SerializeField]
    FriendBanner Banner;
    [SerializeField]
    FriendBannerManager FriendBannerManager;
    [SerializeField]
    GameObject CollectiveDenialButton;
    [SerializeField]
    GameObject Window;
    [SerializeField]
    GameObject MessageDialogPrefab;
    [SerializeField]
    string StatusErrorCaption;
    [SerializeField, Multiline]
    string StatusErrorMessage;
    [SerializeField]
    string YesButtonName;

    /// <summary>
    /// Set only by Init; it stays 0 if OnTapOk runs before Init.
    /// </summary>
    int mFriendPlayerId;

    public void Init(FriendBanner friendBanner)
    {
        Banner.Init(friendBanner);
        mFriendPlayerId = friendBanner.playerId;
    }


    public void OnTapOk()
    {
        SoundManager.Play(SoundID.SE_0002);
        // The window is hidden rather than the object destroyed, because the coroutine started
        // next runs on this object and would stop with it.
        Window.SetActive(false);
        StartCoroutine(CallGen());
    }


    public void OnTapCancel()
    {
        SoundManager.Play(SoundID.SE_0003);
        Destroy(gameObject);
    }

    private IEnumerator CallGen()
    {
        // The indicator is disposed when this block exits, which happens before the dialog is
        // destroyed.
        using (CommonUI.ShowLoadingIndicator())
        {
            var gen = new WebAPI.Gen.FriendManager(mFriendPlayerId, 3);
            gen.Call();

            // Yields one frame at a time until the request reports completion.
            while (!gen.isDone)
                yield return 0;

            if (gen.error != null)
            {
                var error = gen.error;
                if (error is WebAPI.WebAPIException)
                {
                    var errorCode = ((WebAPI.WebAPIException)error).ErrorCode;
                    switch (errorCode)
                    {
                        case 91206:
                            // Opens a message dialog that leads back to FriendScene instead of
                            // changing any banner.
                            SetStatusError();
                            break;
                        case 91211:
                            // For 91211 the collective button is hidden, a none banner is shown
                            // and the footer count is set straight to 0, without reading
                            // approvalCount.
                            CollectiveDenialButton.SetActive(false);
                            FriendBannerManager.SetNoneBanner(0);
                            CommonUI.Instance.Footer.UpdateFriendApprovingCount(0); 
                            break;
                        default:
                            SceneManager.ErrorHandler(gen.error);
                            break;
                    }
                }
                else
                    SceneManager.ErrorHandler(gen.error);
            }
            else
            {
                // The count is lowered before the footer reads it; for example 3 becomes 2 and the
                // footer shows 2. There is no floor, so 0 becomes -1.
                FriendBannerManager.friendInfoManager.approvalCount = FriendBannerManager.friendInfoManager.approvalCount -1;
                CommonUI.Instance.Footer.UpdateFriendApprovingCount(FriendBannerManager.friendInfoManager.approvalCount);
                FriendBannerManager.SetBanner(gen.result);
            }
        }

        Destroy(gameObject);
    }

    private void SetStatusError()
    {
        // The callback passed to OpenDialog reloads FriendScene with a new FriendSceneContext; the
        // Yes button is added with a null handler of its own.
        var dialog = CommonUI.OpenDialog(MessageDialogPrefab, () => SceneManager.ChangeScene<FriendSceneContext>("FriendScene", new FriendSceneContext(), false)).GetComponent<MessageDialog>();
        dialog.SetMessage(StatusErrorCaption, StatusErrorMessage);
        dialog.AddButton(YesButtonName, null);
    }
}
