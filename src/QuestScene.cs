/*
 * Controls the quest scene through IScene. SetContext supplies the context. Init shows the header
 * and footer and sends the init message to each configured receiver object. Once the tutorial end
 * comment has been passed, Init also routes the back button to the return button. Unload sends the
 * tutorial finish flag when needed and calls SelectParty when the chosen party differs from the
 * current main party. It then saves the selected quests, which also happens on application quit.
 * Dispose moves the tutorial to its next event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MsgPack;
using System;
using UniRx;

public class QuestScene : MonoBehaviour , IScene< QuestSceneContext >{
	#region 変数
	
	[SerializeField] private GameObject[]
		receiveGameObjects;

	[SerializeField] private QuestTutorialController
		QuestTutorialController;

	[SerializeField] private QuestEventButton
		EventButton;

	private QuestSceneContext
		mContext;

	[SerializeField]
	private string
		receiveInitFunction = "OnInit";

	#endregion

	#region プロパティ
	public QuestSceneContext context {
		get { return mContext; }
	}
	#endregion

	#region パブリックメソッド
	public IEnumerator Init() {
		SoundManager.Play(SoundID.BGM_0002, false, 2);
		// チュートリアルではタイトルやプロローグから直接来る、フッターのボタンへ案内する
		CommonUI.Instance.Header.gameObject.SetActive(true);
		CommonUI.Instance.Footer.gameObject.SetActive(true);
		

		
		foreach (var receiveGameObject in receiveGameObjects) 
		{
			// SendMessage is used without options, so it expects every object in
			// receiveGameObjects to handle the method named by receiveInitFunction.
			receiveGameObject.SendMessage (receiveInitFunction);
		}

		if( TutorialController.IsFinished( TutorialFlag.EndComment ) )
		{
			QuestReturnButton returnBtn = GetComponentInChildren< QuestReturnButton >();
			CommonUI.BackButton.AddCallback(
				() => {
					// The callback checks on each press whether the return button is active, so a
					// hidden button ignores back presses.
					if( returnBtn.gameObject.activeSelf )
						returnBtn.SendMessage( "OnClick" );
				}
				, false);
		}

		yield break;
	}
	
	public IEnumerator Unload() {
		if (this.QuestTutorialController.GetIsActive() && this.QuestTutorialController.isInit) {
			yield return TutorialController.SendFinishFlag(this.QuestTutorialController.tutorialFlag).ToLazyTask().Start();
		}

		// パーティが変更されていたら出撃変更API発行
		var currentParty = PlayerData.Status.GetMainParty();
		// The party is switched only when both parties exist and the chosen one is not the current
		// main party.
		if ( mContext.party != null &&
		    	currentParty != null &&
		    	currentParty != mContext.party ) {			
		
			var api = new WebAPI.Gen.SelectParty( mContext.party.Id );
			api.Call();
			while( !api.isDone ) yield return null;
			if ( api.error != null ) throw api.error;
			
			// The local flags change only after the API succeeds, so they match the new selection.
			currentParty.SelectFlag = 0;
			mContext.party.SelectFlag = 1;
		}		

		SaveAreaManagerId();
		
		yield break;
	}
	
	public IEnumerator Dispose() {
		this.QuestTutorialController.SetNextEvent();
		yield break;
	}
#endregion
#region コンテキストメソッド
	public void SetContext( QuestSceneContext context ){
		mContext = context;
	}

	#endregion

	private void OnApplicationQuit()
	{
		SaveAreaManagerId();
	}

	/// <summary>
	/// 選択したクエストを保存
	/// </summary>
	private void SaveAreaManagerId()
	{
		QuestScrollWheel[] scrollWheel = transform.root.GetComponentsInChildren< QuestScrollWheel >( true );
		// One manager id is saved per Category member. It is read from the scroll wheels in the
		// order they are found, inactive ones included. Example: 3 categories use the first 3
		// wheels.
		int length = Enum.GetNames( typeof( QuestEventButton.Category ) ).Length;
		int[] managerIds = new int[length];
		for( int i = 0; i < length; i++ )
		{
			// This takes the area manager id of the info at each wheel's current number.
			managerIds[i] = scrollWheel[i].infos[ scrollWheel[i].number ].areaManagerId;
		}
		// Both values are packed with MsgPack's ObjectPacker and written to prefs under fixed
		// keys.
		DataStorage.Prefs.Write( "quest_number_key", new ObjectPacker().Pack( managerIds ) );
		DataStorage.Prefs.Write( "quest_category_key", new ObjectPacker().Pack( EventButton.category ) );
	}
}
