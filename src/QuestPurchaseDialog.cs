/*
 * A reusable two-button confirm dialog. Set fills the labels, remembers a receiver object and the
 * message names to send, and shows the dialog. OnPurchase and OnNo hide the dialog and, if a
 * receiver was given, send it the matching message. If the receiver lacks that method, the message
 * is ignored.
 */
using UnityEngine;

public class QuestPurchaseDialog : MonoBehaviour {
	
	private GameObject mReceiveGameObject;

	[SerializeField] private UILabel Title;

	[SerializeField] private UILabel Purchase;

	[SerializeField] private UILabel No;

	[SerializeField] private UILabel Message;

	private string mNoFunction;

	private string mPurchaseFunction;
	
	/// <summary>
	/// The receiver must define a method with exactly the given name. By default that is
	/// "OnPurcase" or "OnNo".
	/// </summary>
	public void Set( string titleName, string message, string purchaseName, string noName, GameObject receiveGameObject = null, string purchaseFunction = "OnPurcase", string noFunction = "OnNo" )
	{
		mReceiveGameObject = receiveGameObject;

		mPurchaseFunction = purchaseFunction;

		mNoFunction = noFunction;

		Title.text = titleName;

		Message.text = message;

		Purchase.text = purchaseName;

		No.text = noName;

		gameObject.SetActive( true );
	}

	public void OnPurchase()
	{
		gameObject.SetActive( false );
		if( mReceiveGameObject != null )
		{
			mReceiveGameObject.SendMessage( mPurchaseFunction, SendMessageOptions.DontRequireReceiver );
		}
	}
	
	public void OnNo()
	{
		gameObject.SetActive( false );
		if( mReceiveGameObject != null )
		{
			mReceiveGameObject.SendMessage( mNoFunction, SendMessageOptions.DontRequireReceiver );
		}
		
	}
}
