using System.Collections;
using UnityEngine;

/// <summary>
/// マイページ
/// プレイヤーの状態と各機能へのボタン
/// </summary>
public class MypageScene : MonoBehaviour, IScene<MypageSceneContext>
{
	public UILabel PlayerName;
	public UILabel PlayerLevel;
	public UILabel Stones;

	public UIButton FriendMenuButton;
	public UIButton ShopMenuButton;
	public UIButton CharacterMenuButton;
	public UIButton PresentBoxButton;
	public UIButton ItemListButton;
	public UIButton NoticeButton;
	public UIButton DebugMenuButton;

	public void SetContext(MypageSceneContext context)
	{
	}

	public IEnumerator Init()
	{
		CommonUI.Instance.Header.gameObject.SetActive(true);
		CommonUI.Instance.Footer.gameObject.SetActive(true);

		var status = PlayerData.Status;
		PlayerName.text = status.Name;
		PlayerLevel.text = string.Format("Lv.{0}", status.Level);
		Stones.text = status.Stones.ToString();

		EventDelegate.Add(FriendMenuButton.onClick, () => SceneManager.ChangeScene("FriendScene", new FriendSceneContext()));
		EventDelegate.Add(ShopMenuButton.onClick, () => SceneManager.ChangeScene("ShopScene", new ShopSceneContext()));
		EventDelegate.Add(CharacterMenuButton.onClick, () => SceneManager.ChangeScene("CharacterMenuScene"));
		EventDelegate.Add(PresentBoxButton.onClick, () => SceneManager.ChangeScene("PresentBoxScene", new PresentBoxSceneeContext()));
		EventDelegate.Add(ItemListButton.onClick, () => SceneManager.ChangeScene("ItemListScene", new ItemListSceneContext()));
		EventDelegate.Add(NoticeButton.onClick, () => WebViewScene.Open(WebAPI.WebAPIConf.StorageServerPath + "/information/notice.html", "お知らせ"));
#if UNITY_EDITOR || UNITY_DEBUG || BUILD_TYPE_DEBUG || BUILD_TYPE_DEVELOPMENT
		EventDelegate.Add(DebugMenuButton.onClick, DebugMenuScene.Open);
#else
		DebugMenuButton.gameObject.SetActive(false);
#endif
		yield break;
	}

	public IEnumerator Unload()
	{
		yield break;
	}

	public IEnumerator Dispose()
	{
		yield break;
	}
}
