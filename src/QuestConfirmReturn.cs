/*
 * After the tutorial's end comment is done, it registers a back-button callback while enabled,
 * which hides the confirmation and reopens support selection, then shows the quest list or
 * rebuilds the confirmation.
 */
using System;
using UnityEngine;

public class QuestConfirmReturn : MonoBehaviour
{
	[SerializeField]
	private GameObject Quest      = null;
	[SerializeField]
	private QuestConfirm Confirm  = null;

	IDisposable token;

	void OnEnable()
	{
		if (TutorialController.IsFinished(TutorialFlag.EndComment))
		{
			token = CommonUI.BackButton.AddCallback(OnClick, true);
		}
	}

	void OnDisable()
	{
		if (null != token)
		{
			token.Dispose();
		}
	}

	void OnClick() 
	{
		SoundManager.Play(SoundID.SE_0003, false, 2);
		Confirm.Delete();
		Confirm.info.supportSelectionScene.isConnect = false;
		SupportSelectionScene.Open(()=> {}, ()=> {
			if (Confirm.info.supportSelectionScene.isReturn) {
				Quest.SetActive(true);
			} else {
				Confirm.Create(Confirm.info);
				Quest.SetActive(false);
			}
		});
	}

}
