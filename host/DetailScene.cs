// The scene files of the card detail dialogs (CharacterDetailScene, CollectionDetailScene): what they hold beside the component's fields.
using UnityEngine;

namespace Host
{
	// The dialog's component over its own UI root (panel and camera), an animator on its detail panel, a button on
	// its voice icon, the places of the four skill levels' mark, and a close button.
	public class DetailScene<T> : MonoBehaviour where T : MonoBehaviour
	{
		void Awake()
		{
			// a copy opened as a dialog is already built
			if (GetComponent<T>() != null)
				return;
			NGUITools.CreateUI(false, gameObject.layer).transform.parent = transform;
			dynamic scene = gameObject.AddComponent<T>();
			((Transform)scene.DetailPanel).gameObject.AddComponent<Animator>();
			((UISprite)scene.Voice).gameObject.AddComponent<UIButton>();
			for (int i = 0; i < 4; i++)
				scene.Skill.SelectTransforms.Add(NGUITools.AddChild(gameObject).transform);
			var close = NGUITools.AddChild<UIButton>(gameObject);
			close.name = "CloseButton";
			EventDelegate.Add(close.onClick, Close);
		}

		// The dialog goes, so the routine that opened it ends.
		void Close()
		{
			Destroy(gameObject);
		}
	}
}
