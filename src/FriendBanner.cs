/*
 * One row of a friend list, holding a player id and two labels; the second Init copies another
 * banner's id and label text, so a copy shows the same row.
 */
using UnityEngine;

/// <summary>
/// フレンド一覧の1件、相手のプレイヤーIDと表示
/// </summary>
public class FriendBanner : MonoBehaviour
{
	[SerializeField]
	UILabel PlayerName;
	[SerializeField]
	UILabel PlayerLevel;

	public int playerId { get; private set; }

	public void Init(int playerId, string playerName, string playerLevel)
	{
		this.playerId = playerId;
		PlayerName.text = playerName;
		PlayerLevel.text = playerLevel;
	}

	/// <summary>
	/// ダイアログ用に別のバナーの表示を写す
	/// </summary>
	public void Init(FriendBanner friendBanner)
	{
		Init(friendBanner.playerId, friendBanner.PlayerName.text, friendBanner.PlayerLevel.text);
	}
}
