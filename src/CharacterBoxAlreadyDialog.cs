/*
 * Dialog that plays a confirm sound and destroys itself when clicked.
 */
using UnityEngine;

public class CharacterBoxAlreadyDialog : MonoBehaviour
{
	public void OnClick()
	{
		SoundManager.Play(SoundID.SE_0002, false, 2);

		Destroy(gameObject);
	}
}
