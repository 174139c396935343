/*
 * Result dialog that fills its label template with the before ({0}) and after ({1}) counts and
 * closes itself on click.
 */
using UnityEngine;

public class CharacterBoxExtensionDialog : MonoBehaviour
{
	[SerializeField]
	private UILabel Text;

	string mInitText;

	public void Init(int beforeNumber, int nowNumber)
	{
		Text.text = string.Format(mInitText, beforeNumber, nowNumber);
	}

	public void OnClick()
	{
		SoundManager.Play(SoundID.SE_0002, false, 2);

		Destroy(gameObject);
	}

	void Awake()
	{
		mInitText = Text.text;
	}
}
