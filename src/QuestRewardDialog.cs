/*
 * A reward message dialog. Awake keeps the label's initial text and ProductText as format strings.
 * The Init overloads fill them with the area and difficulty, followed by either a gift text or an
 * item name and count, as {0} to {3}. OnClickYes plays a sound and destroys the dialog.
 */
using UnityEngine;

public class QuestRewardDialog : MonoBehaviour {
	#region 変数
	[SerializeField] private UILabel Text;

	[SerializeField,Multiline] private string ProductText;

	private string mInitText;

	private string mInitProductText;
	#endregion

	#region パブリックメソッド
	public void Init( string area, string difficulty, string gift )
	{
		Text.text = string.Format( mInitText, area, difficulty, gift );
	}

	public void Init( string area, string difficulty, string itemName, int itemCount )
	{
		Text.text = string.Format( mInitProductText, area, difficulty, itemName, itemCount );
	}

	public void OnClickYes()
	{
		SoundManager.Play(SoundID.SE_0002, false, 2);
		Destroy( gameObject );
	}
	#endregion

	void Awake()
	{
		mInitText = Text.text;
		mInitProductText = ProductText;
	}
}
