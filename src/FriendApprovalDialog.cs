/*
 * Shows a confirmation for one friend request and, on confirm, sends a FriendManager request for
 * the stored player id, then routes the outcome. Init must run before OnTapOk, since it copies the
 * banner display and records the id the request uses. CallGen hides the window and polls the
 * request each frame. On success it updates the footer count and banner list; known error codes
 * open message dialogs or reset the banner list. The dialog destroys itself once the request
 * finishes, whatever the result.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class FriendApprovalDialog : MonoBehaviour
{
	[SerializeField]
	private FriendBanner Banner;
	[SerializeField]
	private FriendBannerManager FriendBannerManager;
	[SerializeField]
	private GameObject Window;
	[SerializeField]
	private GameObject MessageDialogPrefab;
	[SerializeField]
	private string MyFriendLimitCaption;
	[SerializeField][Multiline]
	private string MyFriendLimitMessage;
	[SerializeField]
	private string OpponentFriendLimitCaption;
	[Multiline][SerializeField]
	private string OpponentFriendLimitMessage;
	[SerializeField]
	private string YesButtonName;
	[SerializeField]
	private string OkButtonName;
	[SerializeField]
	private GameObject CollectiveDenialButton;
	[SerializeField]
	private string StatusErrorCaption;
	[SerializeField][Multiline]
	private string StatusErrorMessage;

	int mFriendPlayerId;

	public void Init (FriendBanner friendBanner)
	{
		Banner.Init (friendBanner);
		mFriendPlayerId = friendBanner.playerId;
	}

	public void OnTapOk()
	{
		SoundManager.Play(SoundID.SE_0002);
		// Hiding the window instead of destroying the object keeps this component alive, so the
		// coroutine can run to completion.
		Window.SetActive(false);
		StartCoroutine(CallGen());
	}

	public void OnTapCancel()
	{
		SoundManager.Play(SoundID.SE_0003);
		Destroy (this.gameObject);
	}

	IEnumerator CallGen()
	{
		WebAPI.Gen.FriendManager gen = new WebAPI.Gen.FriendManager (mFriendPlayerId, 2);
		gen.Call ();
		while(!gen.isDone) yield return null;
		
		if( null != gen.error )
		{
			var ex = gen.error;
			// Only WebAPIException carries an ErrorCode; any other error goes straight to the
			// scene error handler.
			if( ex is WebAPI.WebAPIException )
			{
				int ErrorCode = ((WebAPI.WebAPIException)ex).ErrorCode;
				switch (ErrorCode)
				{
				case 91206:
					SetStatusError();
					break;
				case 91207:
					SetMyFriendLimit();
					break;
				case 91208:
					SetOpponentFriendLimit();
					break;
				case 91211:
					// For this code no message is shown; the banner list is cleared and the footer
					// count is zeroed instead.
					FriendBannerManager.SetNoneBanner(1);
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
			}
		}
		else
		{
			// A null approvalWait is treated as an empty list: the collective denial button is
			// hidden and the footer count becomes 0.
			if(gen.result.result.approvalWait == null)
			{
				CollectiveDenialButton.SetActive(false);
				CommonUI.Instance.Footer.UpdateFriendApprovingCount(0);
			}
			else
			{
				CommonUI.Instance.Footer.UpdateFriendApprovingCount(gen.result.result.approvalWait.Count);
			}
			FriendBannerManager.SetBanner(gen.result);
		}
		Destroy (this.gameObject);
	}

	void SetStatusError()
	{
		// The callback handed to OpenDialog changes to FriendScene with a new FriendSceneContext.
		MessageDialog mParameters = CommonUI.OpenDialog(MessageDialogPrefab, ()=>{
			SceneManager.ChangeScene<FriendSceneContext>("FriendScene", new FriendSceneContext(), false);
		}).GetComponent<MessageDialog>();
		mParameters.SetMessage(StatusErrorCaption, StatusErrorMessage);
		mParameters.AddButton(YesButtonName, null, "bule");
	}

	void SetMyFriendLimit()
	{
		MessageDialog mParameters = CommonUI.OpenDialog(MessageDialogPrefab).GetComponent<MessageDialog>();
		mParameters.SetMessage(MyFriendLimitCaption, MyFriendLimitMessage);
		mParameters.AddButton(OkButtonName, null, "bule");
	}

	void SetOpponentFriendLimit()
	{
		MessageDialog mParameters = CommonUI.OpenDialog(MessageDialogPrefab).GetComponent<MessageDialog>();
		mParameters.SetMessage(OpponentFriendLimitCaption, OpponentFriendLimitMessage);
		mParameters.AddButton(OkButtonName, null, "bule");
	}
}
