/*
 * A confirmation dialog that sends a FriendManager request with the argument 5 for the banner's
 * player id when OK is tapped. Init must run first to copy that id. The dialog follows the same
 * request-and-error pattern as the other friend dialogs, with three differences. The window stays
 * visible and no loading indicator is shown. A successful response is passed to SetBanner without
 * changing any shared count. Error 91211 calls SetNoneBanner with -1. The dialog destroys itself
 * after handling the result.
 */
using UnityEngine;
using System.Collections;
using WebAPI.Gen;

public class FriendReleaseDialog : MonoBehaviour
{
    [SerializeField]
    FriendBanner Banner;
    [SerializeField]
    FriendBannerManager FriendBannerManager;
    [SerializeField]
    GameObject Window;
    [SerializeField]
    string StatusErrorCaption;
    [SerializeField, Multiline]
    string StatusErrorMessage;
    [SerializeField]
    string YesButtonName;
    [SerializeField]
    GameObject MessageDialogPrefab;

    /// <summary>
    /// Copied from the banner in Init; it stays 0 if Init is skipped.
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
        StartCoroutine(CallGen());
    }


    public void OnTapCancel()
    {
        SoundManager.Play(SoundID.SE_0003);
        Destroy(gameObject);
    }

    private IEnumerator CallGen()
    {
        var gen = new WebAPI.Gen.FriendManager(mFriendPlayerId, 5);
        gen.Call();

        // Polls once per frame until the request is done; the dialog stays open and interactive
        // meanwhile.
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
                        // Opens a message dialog whose callback reloads FriendScene, instead of
                        // updating banners.
                        SetStatusError();
                        break;
                    case 91211:
                        // Passes -1, where the denial and withdrawal dialogs pass 0 for the same
                        // code.
                        FriendBannerManager.SetNoneBanner(-1);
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
            FriendBannerManager.SetBanner(gen.result);

        // Reached after every handled branch, including after the status-error dialog has been
        // opened.
        Destroy(gameObject);
    }

    private void SetStatusError()
    {
        // The reload callback belongs to the opened dialog; the Yes button itself is added with a
        // null handler.
        var dialog = CommonUI.OpenDialog(MessageDialogPrefab, () => SceneManager.ChangeScene<FriendSceneContext>("FriendScene", new FriendSceneContext(), false)).GetComponent<MessageDialog>();
        dialog.SetMessage(StatusErrorCaption, StatusErrorMessage);
        dialog.AddButton(YesButtonName, null);
    }
}
