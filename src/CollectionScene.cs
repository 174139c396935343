/*
 * Collection scene: Awake builds the sort dialog, Init fills the list from the collection master
 * data and registers a back action, and Dispose frees the icons preloaded by its context.
 * SetContext must run before Dispose, since Dispose reads Context.assets. Tapping a card opens its
 * detail view.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 図鑑
/// </summary>
[RequireComponent(typeof(CollectionListView))]
public class CollectionScene : MonoBehaviour, IScene, IScene<CollectionSceneContext>
{
	public CollectionListSortDialog SortDialog;
	public UIButton SortButton;

	public CollectionSceneContext Context { get; private set; }


	void Awake()
	{
		// ソートダイアログには並び順ごとにボタンがある
		foreach (CollectionListSortDialogButton.SortType type in Enum.GetValues(typeof(CollectionListSortDialogButton.SortType)))
		{
			// One sort button per enum value, as in the character menu.
			var button = NGUITools.AddChild<CollectionListSortDialogButton>(SortDialog.gameObject);
			button.name = "Sort" + type;
			button.type = type;
			EventDelegate.Add(button.gameObject.AddComponent<UIButton>().onClick, button.OnTap);
		}
		SortDialog.gameObject.SetActive(false);

		// Opens the dialog with no callback, unlike the character menu, which saves the choice.
		EventDelegate.Add(SortButton.onClick, () => SortDialog.Open(null));
	}

	public void SetContext(CollectionSceneContext context)
	{
		Context = context;
	}

	public IEnumerator Init()
	{
		GetComponent<CollectionListView>().Init(this);
		CommonUI.Instance.Header.gameObject.SetActive(true);
		CommonUI.Instance.Footer.gameObject.SetActive(true);
		// The returned token is not kept, so this back action stays registered until something
		// calls BackButton.Clear.
		CommonUI.BackButton.AddCallback(() => SceneManager.ChangeScene("CharacterMenuScene"));
		yield break;
	}

	public IEnumerator Unload()
	{
		yield break;
	}

	public IEnumerator Dispose()
	{
		// Frees the icon textures the context loaded in PreLoad; the scene owns them until here.
		Context.assets.Dispose();
		yield break;
	}

	public void OnTapCard(CollectionListCard card)
	{
		CollectionDetailScene.Open(card);
	}

	GameObject IScene.gameObject
	{
		get { return this.gameObject; }
	}
}
