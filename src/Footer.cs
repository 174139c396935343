/*
 * Shared footer bar: Awake hooks each of the six menu buttons to a scene change, each with a fresh
 * context except the character menu. It also starts with the friend badge blank and the defense
 * alert hidden, and other code later updates both through the two public setters.
 */
using UnityEngine;

/// <summary>
/// 共通フッター
/// 各メニューへのボタン
/// </summary>
public class Footer : MonoBehaviour
{
	public UIButton MypageButton;
	public UIButton CharacterButton;
	public UIButton QuestButton;
	public UIButton GashaButton;
	public UIButton ShopButton;
	public UIButton FriendButton;

	/// <summary>
	/// フレンド承認待ちの数
	/// </summary>
	[SerializeField]
	UILabel FriendApprovingCount;

	/// <summary>
	/// 防衛戦中の表示
	/// </summary>
	[SerializeField]
	GameObject DefenseAlert;

	void Awake()
	{
		EventDelegate.Add(MypageButton.onClick, () => SceneManager.ChangeScene("MypageScene", new MypageSceneContext()));
		EventDelegate.Add(CharacterButton.onClick, () => SceneManager.ChangeScene("CharacterMenuScene"));
		EventDelegate.Add(QuestButton.onClick, () => SceneManager.ChangeScene("QuestScene", new QuestSceneContext(0)));
		EventDelegate.Add(GashaButton.onClick, () => SceneManager.ChangeScene("GashaScene", new GashaSceneContext()));
		EventDelegate.Add(ShopButton.onClick, () => SceneManager.ChangeScene("ShopScene", new ShopSceneContext()));
		EventDelegate.Add(FriendButton.onClick, () => SceneManager.ChangeScene("FriendScene", new FriendSceneContext()));
		UpdateFriendApprovingCount(0);
		SetDefenseAlert(false);
	}

	public void UpdateFriendApprovingCount(int count)
	{
		// Zero or negative counts blank the label, so 0 shows nothing while 3 shows "3".
		FriendApprovingCount.text = count > 0 ? count.ToString() : string.Empty;
	}

	public void SetDefenseAlert(bool isDefense)
	{
		DefenseAlert.SetActive(isDefense);
	}
}
