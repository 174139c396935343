/*
 * Shows the quest screen background that matches the banner currently active in the event button's
 * scroll wheel. The sprite stays hidden from Awake until the first refresh. OnNumber and
 * OnClickEvent both refresh it, and OnClickEvent also shows the map for story quests and hides it
 * for event quests.
 */
using UnityEngine;

/// <summary>クエスト画面背景</summary>
[RequireComponent(typeof(UIBasicSprite))]
public class QuestBackground : MonoBehaviour
{
	[SerializeField]
	private GameObject		Map;
	[SerializeField]
	private QuestScene		Scene;
	[SerializeField]
	private QuestEventButton	EventButton;

	private UIBasicSprite	mBasicSprite;

    private void OnNumber(int number)
    {
        SetTexture();
    }
	private void OnClickEvent(QuestEventButton.Category category)
	{
		switch (category)
		{
			case QuestEventButton.Category.StoryQuest:
				Map.SetActive(true);
				break;
			case QuestEventButton.Category.EventQuest:
				Map.SetActive(false);
				break;
		}

        SetTexture();
    }

	private void Awake()
	{
		mBasicSprite = GetComponent<UIBasicSprite>();
		mBasicSprite.enabled = false;
	}
	
	private void SetTexture()
	{
		mBasicSprite.enabled = true;
        var banner = EventButton.activeInfo.scrollWheel.areaBannerActive;
        string fileName;
		// Defense or Recover on the active banner selects the emergency background image.
		if (banner.GetIsDefense() == true)
		{
			fileName = banner.info.emergencyBackgroundImage;
		}
		else
		{
            fileName = banner.info.backgroundImg;
		}
		// A null name leaves the previous texture in place.
		if(fileName != null)
		{
			fileName = "Quest/BackGround/" + fileName;
			mBasicSprite.mainTexture = Scene.context.assets.Get(fileName) as Texture;
		}
	}
}
