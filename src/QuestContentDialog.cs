/*
 * Set fills and shows the dialog; pressing Yes hides it and sends the named message (default
 * OnYes) to the receiver, if one was given, without requiring a listener.
 */
using UnityEngine;

public class QuestContentDialog : MonoBehaviour
{
	[SerializeField]
	private UILabel Yes                               = null;
	[SerializeField]
	private UILabel Content                           = null;

	private GameObject mReceiveGameObject			  = null;
	private string mYesFunction						  = null;

	public void Set(string content, string yesName, GameObject receiveGameObject = null, string yesFunction = "OnYes") {
		mReceiveGameObject = receiveGameObject;
		mYesFunction = yesFunction;
		Content.text = content;
		Yes.text = yesName;
	    gameObject.SetActive(true);
	}
	
	public void OnYes() {
		gameObject.SetActive(false);

        if (mReceiveGameObject != null) {
            mReceiveGameObject.SendMessage(mYesFunction, SendMessageOptions.DontRequireReceiver);
        }
	}
	
}
