/*
 * Generic dialog with a title, a message and added buttons; each button runs its action, if one is
 * given, and then destroys the dialog.
 */
using System;
using UnityEngine;

/// <summary>
/// 汎用メッセージダイアログ
/// ボタンを押すとその処理を呼んでから閉じる
/// </summary>
public class MessageDialog : MonoBehaviour
{
	[SerializeField]
	UILabel Title;
	[SerializeField]
	UILabel Message;
	[SerializeField]
	UIGrid Buttons;

	/// <summary>
	/// 背面の入力を遮るカバー
	/// </summary>
	public UIWidget ModalCover;

	public void SetMessage(string title, string message)
	{
		Title.text = title;
		Message.text = message;
	}

	/// <summary>
	/// ボタンを追加する、colorはボタンのスプライト名
	/// </summary>
	public void AddButton(string label, Action onClick, string color = "bule")
	{
		var button = NGUITools.AddChild(Buttons.gameObject);
		// The button object is named by its label, and the sprite name is the color argument.
		button.name = label;
		button.AddComponent<UISprite>().spriteName = color;
		NGUITools.AddChild<UILabel>(button).text = label;
		NGUITools.AddWidgetCollider(button);
		EventDelegate.Add(button.AddComponent<UIButton>().onClick, () =>
		{
			if (onClick != null)
			{
				onClick();
			}
			Close();
		});
		// The grid is laid out after every add, so the buttons line up without a separate call.
		Buttons.Reposition();
	}

	public void Close()
	{
		enabled = false;
		Destroy(gameObject);
	}
}
