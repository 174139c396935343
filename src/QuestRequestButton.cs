/*
 * A button that spends gold on a request. Init stores the cost and fills the explanation label. It
 * uses the label's original text as a format string, with the cost as {0}. On click, the button
 * opens a confirm dialog when the player has enough gold, or a shortage notice otherwise.
 * Confirming starts the Gold coroutine. That coroutine calls the ExchangeGold API for the stage
 * list's defense area, stores the gold total from the response and reloads the quest scene.
 */
using UnityEngine;
using System.Collections;

public class QuestRequestButton : MonoBehaviour {
	#region 変数
	[SerializeField] private GameObject MessageDialogPrefab;

	[SerializeField] private QuestStageList StageList;

	[SerializeField] private string ConfirmCaption;

	[SerializeField,Multiline] private string ConfirmMessage;

	[SerializeField] private string ShortageCaption;

	[SerializeField,Multiline] private string ShortageMessage;

	[SerializeField] private string YesName;

	[SerializeField] private string NoName;

	[SerializeField] private UILabel Explain;

	private int mCost;

	/// <summary>
	/// Awake must cache this before Init runs, because Init overwrites the label text it comes
	/// from.
	/// </summary>
	private string mInitExplainText;
	#endregion

	public void Init( int cost )
	{
		mCost = cost;
		Explain.text = string.Format( mInitExplainText, mCost );
	}

	#region ローカルメッセージ

	void Awake()
	{
		mInitExplainText = Explain.text;
	}

	void OnClick()
	{
		SoundManager.Play(SoundID.SE_0002, false, 2);
		// A balance equal to the cost is enough: with gold 100 and cost 100, the confirm dialog
		// opens.
		if( PlayerData.Status.Gold >= mCost )
		{
			MessageDialog result = CommonUI.OpenDialog( MessageDialogPrefab, null, true ).GetComponent<MessageDialog>();
			string message = string.Format( ConfirmMessage, mCost );
			result.SetMessage( ConfirmCaption, message );
			result.AddButton( NoName, null, "red" );
			result.AddButton( YesName, OnYes, "bule" );
		}
		else
		{
			MessageDialog result = CommonUI.OpenDialog( MessageDialogPrefab, null, true ).GetComponent<MessageDialog>();
			result.SetMessage( ShortageCaption, ShortageMessage );
			result.AddButton( "OK", null, "bule" );
		}

	}
	#endregion

	#region プライベートメソッド
	void OnYes()
	{
		StartCoroutine( Gold() );
	}
	#endregion
	#region コルーチン
	IEnumerator Gold()
	{
		// The loading indicator is disposed when the using block exits, including when the error
		// below is thrown.
		using ( CommonUI.ShowLoadingIndicator( false ) )
		{
			WebAPI.Gen.ExchangeGold api = new WebAPI.Gen.ExchangeGold( 1, mCost, StageList.info.defenseAreaId );
			api.Call();
			while( !api.isDone )
			{
				yield return null;
			}
			// An API error is rethrown, which ends the coroutine before the gold update or the
			// scene change.
			if( api.error != null) throw api.error;
			WebAPI.Gen.ExchangeGold.ExchangeGoldResponse response = api.result;
			PlayerData.Status.Gold = response.total_gold;
			SceneManager.ChangeScene< QuestSceneContext >( "QuestScene", new QuestSceneContext( 0 ), false );
		}
	}

	#endregion
}
