/*
 * Runs the approval-wait list screen. Open stores the open and close callbacks in static fields
 * and hooks the back button. Awake reads the FriendScene object to set up the collective denial
 * button, and Update builds the banners once FriendScene reports it has loaded. Collective denial
 * asks for confirmation, then CallGen sends one FriendManager request per waiting player id in
 * turn, behind a loading indicator. Closing hands the static scene reference and the close
 * callbacks to ShopMenuBase.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class FriendApprovalScene : MonoBehaviour
{
	[SerializeField]
	private FriendBannerManager FriendBannerManager;
	[SerializeField]
	private GameObject MessageDialogPrefab;
	[SerializeField]
	private GameObject CollectiveDenialButton;
	[SerializeField][Multiline]
	private string CollectiveDenialMessage;
	[SerializeField]
	private string CollectiveDenialCaption;
	[SerializeField]
	private string OkButtonName;
	[SerializeField]
	private string CancelButtonName;
	[SerializeField]
	private string StatusErrorCaption;
	[Multiline][SerializeField]
	private string StatusErrorMessage;
	[SerializeField]
	private string YesButtonName;

	static Action mOnOpen;
	static Action mOnClose;
	static FriendApprovalScene mScene;
	FriendScene mFriendScene;
	bool mIsInit = false;
	
	public static void Open(Action onOpen, Action onClose)
	{
		mOnOpen = onOpen;
		mOnClose = onClose;
		// The lambda looks the scene up at tap time because no instance exists yet when Open runs.
		// The registration's Dispose is chained onto the close callback, so it is disposed
		// whenever that callback runs.
		IDisposable disposable = CommonUI.BackButton.AddCallback(()=>FindObjectOfType<FriendApprovalScene>().OnClose());
		mOnClose += disposable.Dispose;
		
		ShopMenuBase.Init<FriendApprovalScene>(mOnOpen, mScene, "FriendApprovalScene");
	}

	public void OnClose()
	{
		SoundManager.Play(SoundID.SE_0003);
		ShopMenuBase.Close<FriendApprovalScene>(ref mScene, gameObject, mOnClose);
	}

	public void OnTapCollectiveDenial()
	{
		SoundManager.Play(SoundID.SE_0002);
		MessageDialog mParameters = CommonUI.OpenDialog(MessageDialogPrefab).GetComponent<MessageDialog>();
		mParameters.SetMessage(CollectiveDenialCaption, CollectiveDenialMessage);
		mParameters.AddButton(CancelButtonName, null, "red");
		mParameters.AddButton(OkButtonName, OnTapCollectiveDenialOk, "bule");
	}

	public void OnTapCollectiveDenialOk()
	{
		StartCoroutine(CallGen());
	}

	void Awake()
	{
		// GameObject.Find returns null when no object is named FriendScene, so Awake then throws a
		// NullReferenceException.
		mFriendScene = GameObject.Find("FriendScene").GetComponent<FriendScene>();
		if(mFriendScene.context.friendList.approval_wait_list.Count > 0)
		{
			CollectiveDenialButton.SetActive(true);
		}
		else
		{
			CollectiveDenialButton.SetActive(false);
		}
		ShopMenuBase.Open(mOnOpen);
	}

	void Update()
	{
		// mIsInit limits the banner build to a single run, on the first frame after FriendScene is
		// loaded.
		if(!mFriendScene.isLoad || mIsInit)
			return;
		FriendBannerManager.SetApprovalWaitBanner(mFriendScene.context.friendList, mFriendScene.friendInfoManager);
		mIsInit = true;
	}

	void OnEnable()
	{
		// Re-enabling refreshes the friend count only once the banners have been built.
		if(mIsInit)
			FriendBannerManager.SetFriendNumberValue();
	}

	IEnumerator CallGen()
	{
		using(CommonUI.ShowLoadingIndicator(false))
		{
			// Keys are player ids held as strings; int.Parse throws if a key is not numeric.
			foreach(KeyValuePair<string, WebAPI.Gen.GetFriendList.GetFriendListResponse.ApprovalWaitList> list in mFriendScene.context.friendList.approval_wait_list)
			{
				WebAPI.Gen.FriendManager gen = new WebAPI.Gen.FriendManager (int.Parse(list.Key), 3);
				gen.Call ();
				while(!gen.isDone) yield return null;
				
				if( null != gen.error )
				{
					var ex = gen.error;
					if( ex is WebAPI.WebAPIException )
					{
						int ErrorCode = ((WebAPI.WebAPIException)ex).ErrorCode;
						switch (ErrorCode)
						{
						case 91206:
							SetStatusError();
							break;
						case 91211:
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
					{
						SceneManager.ErrorHandler(gen.error);
						// A non-API error stops the whole loop, while API errors let the remaining
						// ids still be sent.
						break;
					}
				}
				else
				{
					CommonUI.Instance.Footer.UpdateFriendApprovingCount(0);
				}
			}
		}
		yield break;
	}

	void SetStatusError()
	{
		MessageDialog mParameters = CommonUI.OpenDialog(MessageDialogPrefab, ()=>{
			SceneManager.ChangeScene<FriendSceneContext>("FriendScene", new FriendSceneContext(), false);
		}).GetComponent<MessageDialog>();
		mParameters.SetMessage(StatusErrorCaption, StatusErrorMessage);
		mParameters.AddButton(YesButtonName, null, "bule");
	}
}
