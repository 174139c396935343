/*
 * Handles a quest-screen button that exchanges stones through a confirmation dialog. When the
 * button shows the gray sprite, a press only plays a sound. Otherwise it opens a dialog built from
 * Message, the current stone count and UnitName, and turns scrolling off until the dialog is
 * answered. Choosing Yes calls ExchangeStone behind a loading indicator. On success the new stone
 * total is stored and QuestScene is reloaded. Error code 90303 opens a dialog that offers the
 * shop, and any other error goes to SceneManager.ErrorHandler.
 */
using UnityEngine;
using System.Collections;

/**
 * クエストシーンのヴァンパイアの仲間にするイベント
 */
[RequireComponent(typeof(UIButton))]
public class QuestVampireMakie : MonoBehaviour {

	/// <summary>
	/// ダイアログに表示されるタイトル
	/// </summary>
	[SerializeField]
	private string	Title				= null;

	/// <summary>
	/// メッセージダイアログのプレハブ
	/// </summary>
	[SerializeField]
	private GameObject MessageDialogPrefab = null;

	/// <summary>
	/// ダイアログに表示されるメッセージ
	/// </summary>
	[Multiline]
	[SerializeField]
	private string	Message				= null;

	/// <summary>
	/// ダイアログに表示される決定ボタンの名前
	/// </summary>
	[SerializeField]
	private string	YesName				= null;

	/// <summary>
	/// ダイアログに表示されるキャンセルボタンの名前
	/// </summary>
	[SerializeField]
	private string	NoName				= null;

	/// <summary>
	/// メッセージに表示される生成するマスターデータのキャラクター名
	/// </summary>
	[SerializeField]
	private string UnitName				= null;

	/// <summary>
	/// ダイアログに表示されるストアボタンの名前
	/// </summary>
	[SerializeField]
	private string	ShopName			= null;
	/// <summary>
	/// クエストのスクロールホイール
	/// </summary>
	[SerializeField]
	private QuestScrollWheel ScrollWheel = null;

	/// <summary>
	/// グレースプライトの名前
	/// </summary>
	[SerializeField]
	private string GraySpriteName        = null;

	/// <summary>
	/// 石が足りないときのメッセージ
	/// </summary>
	[Multiline]
	[SerializeField]
	private string ShortageMessage       = null;

	/// <summary>
	/// Captured in Awake, before any SetGray call, so that SetGray(false) can restore the original
	/// sprite.
	/// </summary>
	private string mNormalSpriteName     = null;

	private UIButton mButton = null;

	void Awake()
	{
		mButton = GetComponent<UIButton>();
		mNormalSpriteName = mButton.normalSprite;
	}

	/// <summary>
	/// ボタンが押されたとき
	/// </summary>
	public void OnClick()
	{
		// Gray state is detected by comparing the current normal sprite name with GraySpriteName.
		// No separate flag is kept.
		if( mButton.normalSprite == GraySpriteName )
		{
			SoundManager.Play( SoundID.SE_0007 , false , 2 ) ;
		}
		else
		{
			SoundManager.Play( SoundID.SE_0002 , false , 2 ) ;

			SetStoneDialog() ;
		}
	}

	/// <summary>
	/// グレースプライト化
	/// </summary>
	public void SetGray( bool isEnable )
	{
		if( isEnable )
		{
			SetSpriteName( GraySpriteName ) ;
		}
		else
		{
			SetSpriteName( mNormalSpriteName ) ;
		}
	}

	void OnYes()
	{
		StartCoroutine( CallGen() ) ;
	}

	/// <summary>
	/// ストアシーンに遷移
	/// </summary>
	void OnShop()
	{
		// The first callback hides the whole root while the purchase scene is open. The second
		// shows the root again and reopens the exchange dialog.
		StonePurchaseScene.Open(
			() => { transform.root.gameObject.SetActive( false ) ; }
			,() => {
				// 購入シーンから戻ってきたらこちらの表示も元にもどす
				transform.root.gameObject.SetActive( true ) ;
				SetStoneDialog() ;
			}
		) ;
	}

	/// <summary>
	/// ボタンと、ホバー、プレス、ディスエイブルのスプライトに対して名前を与える。
	/// </summary>
	private void SetSpriteName( string spriteName )
	{
		mButton.normalSprite = spriteName ;
		mButton.hoverSprite = spriteName ;
		mButton.pressedSprite = spriteName ;
		mButton.disabledSprite = spriteName ;
	}

	/// <summary>
	/// ダイアログを表示
	/// </summary>
	void SetStoneDialog()
	{
		// タッチを清掃
		ScrollWheel.isScroll = false ;
		var dialog = CommonUI.OpenDialog( MessageDialogPrefab , null , true ).GetComponent<MessageDialog>() ;
		
		// The parts are joined with no separator. For example, Message "A", 12 stones and UnitName
		// "B" give "A12B".
		string allMsg = Message + PlayerData.Status.Stones + UnitName ;

		dialog.SetMessage( Title , allMsg ) ;
		// Only the No button turns scrolling back on. After Yes, scrolling stays off through the
		// web call, and on success the scene is reloaded.
		dialog.AddButton( NoName , () => { ScrollWheel.isScroll = true ; }   , "red" ) ;
		dialog.AddButton( YesName , OnYes  , "bule" ) ;
	}

	IEnumerator CallGen()
	{
		using( CommonUI.ShowLoadingIndicator(false) )
		{
			var gen = new WebAPI.Gen.ExchangeStone( 5 , 1 ) ;
			gen.Call() ;
			while( ! gen.isDone ) yield return null;

			if( gen.error != null )
			{
				if( gen.error is WebAPI.WebAPIException )
				{
					int errorCode = ((WebAPI.WebAPIException)gen.error).ErrorCode ;
					switch( errorCode )
					{
						case 90303:
						{
							// Scrolling is turned back on when this dialog closes, whichever
							// button was pressed.
							var dialog = CommonUI.OpenDialog( MessageDialogPrefab , () => { ScrollWheel.isScroll = true ; } , true ).GetComponent<MessageDialog>() ;
							dialog.SetMessage( Title , ShortageMessage ) ;
							dialog.AddButton( NoName , null , "red" ) ;
							dialog.AddButton( ShopName , OnShop , "bule" ) ;
							break;
						}
						default:
							SceneManager.ErrorHandler( gen.error ) ;
							break;
					}
				}
				else
				{ 
					SceneManager.ErrorHandler( gen.error ) ;
				}
			}
			else
			{
				///成功
				var response = gen.result ;
				// The local stone count takes the server's total before the scene reloads.
				PlayerData.Status.Stones = response.total_stones ;

				SceneManager.ChangeScene<QuestSceneContext>( "QuestScene" , new QuestSceneContext(0) , false ) ;
			}
		}
	}
}
