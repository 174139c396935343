/*
 * Character menu scene: shows the owned-card list and the header and footer, builds one sort
 * button per sort type and opens the collection or party edit scenes. Awake wires all buttons;
 * Init then runs the card list's loading as part of the scene's own setup.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// キャラクターメニュー
/// 所持カード一覧と、図鑑、パーティ編成への入り口
/// </summary>
[RequireComponent(typeof(CardListView))]
public class CharacterMenuScene : MonoBehaviour, IScene
{
	public CardListCapacity Capacity;
	public CardListSortDialog SortDialog;
	public UIButton SortButton;
	public UIButton CollectionButton;
	public UIButton PartyEditButton;

	void Awake()
	{
		// ソートダイアログには並び順ごとにボタンがある
		foreach (CardListSortDialogButton.SortType type in Enum.GetValues(typeof(CardListSortDialogButton.SortType)))
		{
			// One button per enum value, so a new sort type appears in the dialog without further
			// wiring.
			var button = NGUITools.AddChild<CardListSortDialogButton>(SortDialog.gameObject);
			button.name = "Sort" + type;
			button.type = type;
			EventDelegate.Add(button.gameObject.AddComponent<UIButton>().onClick, button.OnTap);
		}
		// The dialog starts hidden and is only shown through OnTapSort.
		SortDialog.gameObject.SetActive(false);

		EventDelegate.Add(SortButton.onClick, OnTapSort);
		EventDelegate.Add(CollectionButton.onClick, () => SceneManager.ChangeScene("CollectionScene", new CollectionSceneContext()));
		EventDelegate.Add(PartyEditButton.onClick, () => SceneManager.ChangeScene("PartyEditScene", new PartyEditSceneContext()));
	}

	public IEnumerator Init()
	{
		CommonUI.Instance.Header.gameObject.SetActive(true);
		CommonUI.Instance.Footer.gameObject.SetActive(true);
		// Waits for the card list to finish loading its icons, so an icon load error surfaces
		// here.
		yield return GetComponent<CardListView>().Init();
	}

	public IEnumerator Unload()
	{
		yield break;
	}

	public IEnumerator Dispose()
	{
		yield break;
	}

	/// <summary>
	/// ソートダイアログを開く、選んだ並び順はオプションに残す
	/// </summary>
	public void OnTapSort()
	{
		// The chosen sort type is converted and saved to the player options; CardListView reads it
		// back in Init.
		SortDialog.Open(type =>
		{
			var option = PlayerOption.Load();
			option.CardListSortType = type.GetSortType();
			option.Save();
		});
	}

	GameObject IScene.gameObject
	{
		get { return this.gameObject; }
	}
}
