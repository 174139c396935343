/*
 * Fills a modal panel with a supporter's name, grade, card and special skill, then lets the user
 * send that supporter a friend request or skip. DrawSupporterStatus must run first, because it
 * stores the status whose PlayerId the request later uses. The invite button starts the CallGen
 * coroutine at most once. CallGen waits for the web call, then opens a message dialog chosen by
 * the result: a completion message, one of six messages keyed by server error code, or the shared
 * error handler. Every result dialog's single button destroys this panel, and each one mutes the
 * back button while it is shown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;

namespace Battle.Main
{
	public class InviteFriendDialog : MonoBehaviour
	{
		/// <summary>
		/// Prefab instantiated through CommonUI.OpenDialog for every result message; it needs a
		/// MessageDialog component that has a ModalCover.
		/// </summary>
		[SerializeField]
		private GameObject MessageDialogPrefab;

		/// <summary>
		/// Each caption field below pairs with the multiline message field after it, and exactly
		/// one pair is passed to SetMessage for a given result.
		/// </summary>
		[SerializeField]
		private string FriendPendingCaption;

		[SerializeField]
		[Multiline]
		private string FriendPendingMessage;

		[SerializeField]
		private string FriendFellowCaption;
		
		[SerializeField]
		[Multiline]
		private string FriendFellowMessage;

		[SerializeField]
		private string FriendApplicationLimitCaption;
		
		[SerializeField]
		[Multiline]
		private string FriendApplicationLimitMessage;

		[SerializeField]
		private string ApplicationCompletionCaption;

		[SerializeField]
		[Multiline]
		private string ApplicationCompletionMessagge;

		[SerializeField]
		private string ApprovalPendingLimitCaption;
		
		[SerializeField]
		[Multiline]
		private string ApprovalPendingLimitMessage;

		[SerializeField]
		private string MyFriendLimitCaption;
		
		[SerializeField]
		[Multiline]
		private string MyFriendLimitMessage;

		[SerializeField]
		private string OpponentFriendLimitCaption;
		
		[SerializeField]
		[Multiline]
		private string OpponentFriendLimitMessage;

		/// <summary>
		/// Text of the only button each result dialog gets; pressing it calls Close.
		/// </summary>
		[SerializeField]
		private string YesButtonName;

		[SerializeField]
		public Transform ModalCover;

		[SerializeField]
		private UILabel SuppoterName;

		[SerializeField]
		private UILabel SuppoterLevel;
		
		[SerializeField]
		private UILabel SuppoterGrade;

		[SerializeField]
		private UISprite SuppoterGradeIcon;

		[SerializeField]
		private UILabel LastLoginDate;
		
		[SerializeField]
		private UILabel SpecialSkillName;

		[SerializeField]
		private UILabel SpecialSkillLevel;

		[SerializeField]
		private UILabel SpecialSkillDescription;

		[SerializeField]
		private UILabel CharaExpLabel;

		[SerializeField]
		private UILabel NowExpLabel;

		[SerializeField]
		private GameObject InviteObject;

		[SerializeField]
		private GameObject FriendObject;

		/// <summary>
		/// Its CharacterCardIcon parts get fixed depths and the supporter's card in
		/// DrawSupporterStatus.
		/// </summary>
		[SerializeField]
		private GameObject CardIconPrefab;

		protected bool mInviteFlag;

		protected SupporterStatus mSupporterStatus;

		/// <summary>
		/// Set by the first invite click and not cleared in this class, so later invite and skip
		/// clicks do nothing once a request has started.
		/// </summary>
		protected bool isCalledGen = false;

		/// <summary>
		/// True once an error went to SceneManager.ErrorHandler, false after a successful request,
		/// and unchanged when a known error code shows its own message.
		/// </summary>
		protected bool mIsException;

		public bool InviteFlag { get { return mInviteFlag; } }

		public bool IsException{ get { return mIsException; } }

		/// <summary>
		/// Shows either the friend section or the invite section, fills every label from the status
		/// and master data, and layers the card icon; supportPoint and totalCardExp only feed the
		/// two exp labels.
		/// </summary>
		public void DrawSupporterStatus(SupporterStatus supporterStatus, Dictionary<int,Texture2D> iconTextures, int supportPoint, int totalCardExp)
		{
			ModalCover.gameObject.SetActive(true);
			ModalCover.gameObject.GetComponent<UIWidget>().depth = 1;
			
			// Exactly one of the two sections is visible, chosen by whether the supporter is
			// already a friend.
			FriendObject.gameObject.SetActive(supporterStatus.IsFriend);
			InviteObject.gameObject.SetActive(!supporterStatus.IsFriend);

			mSupporterStatus = supporterStatus;

			SuppoterName.text  = supporterStatus.Name;
			// The label's current text is used as the format string and replaced by the result, so
			// its text must hold a {0} placeholder; the same holds for the exp and skill-level
			// labels below.
			SuppoterLevel.text = string.Format(SuppoterLevel.text, supporterStatus.Level);

			int grade = supporterStatus.Grade;
			SuppoterGrade.text = MasterData.Get<Data.Gen.MstGrade>(grade.ToString()).mgr_name;
			// The sprite index is the grade minus 401000, padded to two digits; a grade of 401003
			// gives "rank_icon_03".
			SuppoterGradeIcon.spriteName = string.Format("rank_icon_{0:00}", grade - 401000);
			SuppoterGradeIcon.MakePixelPerfect();

			CharaExpLabel.text = string.Format(CharaExpLabel.text, supportPoint);
			NowExpLabel.text = string.Format(NowExpLabel.text, totalCardExp);

			var cardInfo = MasterData.Get<Data.Gen.MstCardInfo>(supporterStatus.CardId);
			// The displayed skill is always the card's first special skill, looked up by its id as
			// a string.
			var cardSkill = MasterData.Get<Data.Gen.MstSpecialSkill>(cardInfo.mci_specialskill1_id.ToString());
			SpecialSkillName.text = cardSkill.mss_name;
			SpecialSkillLevel.text = string.Format(SpecialSkillLevel.text, supporterStatus.CardSpecialSkillLevel);
			SpecialSkillDescription.text = cardSkill.mss_text;
			
			var cardID = supporterStatus.CardId;
			var card = MasterData.Get<Data.Gen.MstCardInfo>(cardID);
			
			var cci = CardIconPrefab.GetComponent<CharacterCardIcon>();
			// NGUI draws higher depths on top, so the background, icon, frame, rarity and type
			// layers stack in that order, with the six type overlays sharing depth 211.
			cci.Background.depth  = 207;
			cci.Icon.depth        = 208;
			cci.Frame.depth       = 209;
			cci.Rarity.depth      = 210;
			cci.Type.depth        = 210;
			cci.TypeFront1.depth  = 211;
			cci.TypeFront2.depth  = 211;
			cci.TypeSide1.depth   = 211;
			cci.TypeSide2.depth   = 211;
			cci.TypeBehind1.depth = 211;
			cci.TypeBehind2.depth = 211;
			
			//タイプ：フレーム
			GameObject typeFrameObj = GameObjectEx.FindChildRecursively(cci.gameObject, "TypeFrame");
			var typeFrameSprite = typeFrameObj.GetComponent<UISprite>();
			// At depth 212 the type frame sits above every other part of the icon.
			typeFrameSprite.depth = 212;
			
			// Runs after the depths are set, so the card's sprites go into the layers assigned
			// above.
			cci.SetCard(card, supporterStatus.FaceIcon);
		}

		public void OnClickInviteButton()
		{
			// The flag is set before the coroutine starts, so a second click in the same frame
			// cannot send a second request.
			if(!isCalledGen)
			{
				isCalledGen = true;
				SoundManager.Play(SoundID.SE_0002, false, 2);
				StartCoroutine(CallGen());
			}
		}

		public void OnClickSkipButton()
		{
			// Skipping is ignored once an invite is under way, leaving the result dialog as the
			// only way to close.
			if(!isCalledGen)
			{
				SoundManager.Play(SoundID.SE_0003, false, 2);
				Close();
			}
		}
		
		public void Close()
		{
			// Destroying the GameObject also stops any coroutine running on this component.
			Destroy(this.gameObject);
		}
		
		private IEnumerator CallGen()
		{
			var gen = new WebAPI.Gen.FriendManager(mSupporterStatus.PlayerId, 1);
			// The loading indicator stays up only while the call is pending and is disposed before
			// any result dialog opens.
			using (CommonUI.ShowLoadingIndicator(false))
			{
				gen.checkCrossDateLine = false;
				gen.Call();
				// Polls once per frame until the request finishes, with or without an error.
				while(!gen.isDone)
				{
					yield return null;
				}	
			}
			
			if(gen.error != null)
			{
				var ex = gen.error;
				if(ex is WebAPI.WebAPIException)
				{
					int errorCode = (ex as WebAPI.WebAPIException).ErrorCode;
					// Each of these six codes opens its own message dialog and leaves mIsException
					// unchanged; the user closes this panel from that dialog.
					switch(errorCode)
					{
						case 91202:
							SetFriendPending();
							break;
						case 91203:
							SetFriendFellow();
							break;
						case 91207:
							SetMyFriendLimit();
							break;
						case 91208:
							SetOpponentFriendLimit();
							break;
						case 91209:
							SetFriendApplicationLimit();
							break;
						case 91210:
							SetApprovalPendingLimit();
							break;
						default:
							// Any other server code goes to the shared handler, and no dialog with
							// a Close button is opened here.
							SceneManager.ErrorHandler(gen.error);
							mIsException = true;
							break;
					}
				}
				else
				{
					// Errors that are not WebAPIException take the same path as unknown server
					// codes.
					SceneManager.ErrorHandler(gen.error);
					mIsException = true;
				}
			}
			else
			{
				MessageDialog dialog = CommonUI.OpenDialog(MessageDialogPrefab, null, true).GetComponent<MessageDialog>();
				dialog.ModalCover.gameObject.SetActive(true);
				// The result dialog sets its own cover to depth 0, while DrawSupporterStatus set
				// this panel's cover to 1.
				dialog.ModalCover.gameObject.GetComponent<UIWidget>().depth = 0;
				dialog.SetMessage(ApplicationCompletionCaption, ApplicationCompletionMessagge);
				// Pressing the yes button destroys this dialog. That also stops the coroutine, so
				// nothing below waits inside it.
				dialog.AddButton(YesButtonName, Close, "bule");
				mIsException = false;
				// The empty back-button callback makes the back button do nothing while the
				// message is open. It is removed on the first frame the message is no longer enabled.
				Observable.Return(CommonUI.BackButton.AddCallback(() => {}, false))
					.Concat(Observable.Never<IDisposable>())
					.Buffer(Observable.EveryUpdate().SkipWhile(_ => dialog.enabled).Take(1))
					.SelectMany(xs => xs)
					.Subscribe(x => x.Dispose());
			}
		}
		
		/// <summary>
		/// Opens the message for code 91202; the five methods below differ from it only in the
		/// caption and message pair they pass.
		/// </summary>
		private void SetFriendPending()
		{
			MessageDialog dialog = CommonUI.OpenDialog(MessageDialogPrefab, null, true).GetComponent<MessageDialog>();
			dialog.ModalCover.gameObject.SetActive(true);
			dialog.ModalCover.gameObject.GetComponent<UIWidget>().depth = 0;
			dialog.SetMessage(FriendPendingCaption, FriendPendingMessage);
			dialog.AddButton(YesButtonName, Close, "bule");

			// AddCallback returns an IDisposable registration, and Return followed by
			// Concat(Never) emits it once while keeping the stream open so that Buffer holds it.
			// The boundary stream skips frames while dialog.enabled is true and fires once, on the
			// first frame it is false. That flushes the one-item buffer, and SelectMany unwraps it
			// so Subscribe can dispose the registration.
			Observable.Return(CommonUI.BackButton.AddCallback(() => {}, false))
				.Concat(Observable.Never<IDisposable>())
				.Buffer(Observable.EveryUpdate().SkipWhile(_ => dialog.enabled).Take(1))
				.SelectMany(xs => xs)
				.Subscribe(x => x.Dispose());
		}
		
		/// <summary>
		/// Handles code 91203 with the FriendFellow pair.
		/// </summary>
		private void SetFriendFellow()
		{
			MessageDialog dialog = CommonUI.OpenDialog(MessageDialogPrefab, null, true).GetComponent<MessageDialog>();
			dialog.ModalCover.gameObject.SetActive(true);
			dialog.ModalCover.gameObject.GetComponent<UIWidget>().depth = 0;
			dialog.SetMessage(FriendFellowCaption, FriendFellowMessage);
			dialog.AddButton(YesButtonName, Close, "bule");
			
			Observable.Return(CommonUI.BackButton.AddCallback(() => {}, false))
				.Concat(Observable.Never<IDisposable>())
				.Buffer(Observable.EveryUpdate().SkipWhile(_ => dialog.enabled).Take(1))
				.SelectMany(xs => xs)
				.Subscribe(x => x.Dispose());
		}
		
		/// <summary>
		/// Handles code 91209 with the FriendApplicationLimit pair.
		/// </summary>
		private void SetFriendApplicationLimit()
		{
			MessageDialog dialog = CommonUI.OpenDialog(MessageDialogPrefab, null, true).GetComponent<MessageDialog>();
			dialog.ModalCover.gameObject.SetActive(true);
			dialog.ModalCover.gameObject.GetComponent<UIWidget>().depth = 0;
			dialog.SetMessage(FriendApplicationLimitCaption, FriendApplicationLimitMessage);
			dialog.AddButton(YesButtonName, Close, "bule");
			
			Observable.Return(CommonUI.BackButton.AddCallback(() => {}, false))
				.Concat(Observable.Never<IDisposable>())
				.Buffer(Observable.EveryUpdate().SkipWhile(_ => dialog.enabled).Take(1))
				.SelectMany(xs => xs)
				.Subscribe(x => x.Dispose());
		}
		
		/// <summary>
		/// Handles code 91210 with the ApprovalPendingLimit pair.
		/// </summary>
		private void SetApprovalPendingLimit()
		{
			MessageDialog dialog = CommonUI.OpenDialog(MessageDialogPrefab, null, true).GetComponent<MessageDialog>();
			dialog.ModalCover.gameObject.SetActive(true);
			dialog.ModalCover.gameObject.GetComponent<UIWidget>().depth = 0;
			dialog.SetMessage(ApprovalPendingLimitCaption, ApprovalPendingLimitMessage);
			dialog.AddButton(YesButtonName, Close, "bule");
			
			Observable.Return(CommonUI.BackButton.AddCallback(() => {}, false))
				.Concat(Observable.Never<IDisposable>())
				.Buffer(Observable.EveryUpdate().SkipWhile(_ => dialog.enabled).Take(1))
				.SelectMany(xs => xs)
				.Subscribe(x => x.Dispose());
		}
		
		/// <summary>
		/// Handles code 91207 with the MyFriendLimit pair.
		/// </summary>
		private void SetMyFriendLimit()
		{
			MessageDialog dialog = CommonUI.OpenDialog(MessageDialogPrefab, null, true).GetComponent<MessageDialog>();
			dialog.ModalCover.gameObject.SetActive(true);
			dialog.ModalCover.gameObject.GetComponent<UIWidget>().depth = 0;
			dialog.SetMessage(MyFriendLimitCaption, MyFriendLimitMessage);
			dialog.AddButton(YesButtonName, Close, "bule");
			
			Observable.Return(CommonUI.BackButton.AddCallback(() => {}, false))
				.Concat(Observable.Never<IDisposable>())
				.Buffer(Observable.EveryUpdate().SkipWhile(_ => dialog.enabled).Take(1))
				.SelectMany(xs => xs)
				.Subscribe(x => x.Dispose());
		}
		
		/// <summary>
		/// Handles code 91208 with the OpponentFriendLimit pair.
		/// </summary>
		private void SetOpponentFriendLimit()
		{
			MessageDialog dialog = CommonUI.OpenDialog(MessageDialogPrefab, null, true).GetComponent<MessageDialog>();
			dialog.ModalCover.gameObject.SetActive(true);
			dialog.ModalCover.gameObject.GetComponent<UIWidget>().depth = 0;
			dialog.SetMessage(OpponentFriendLimitCaption, OpponentFriendLimitMessage);
			dialog.AddButton(YesButtonName, Close, "bule");
			
			Observable.Return(CommonUI.BackButton.AddCallback(() => {}, false))
				.Concat(Observable.Never<IDisposable>())
				.Buffer(Observable.EveryUpdate().SkipWhile(_ => dialog.enabled).Take(1))
				.SelectMany(xs => xs)
				.Subscribe(x => x.Dispose());
		}
	}
}
