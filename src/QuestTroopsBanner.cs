/*
 * Fills the quest screen's troop banner by cloning one member template per party slot under Team,
 * setting up each clone through QuestTroopsMember.SetCard, and then laying the clones out with the
 * grid.
 */
using Data;
using Data.Player;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クエスト選択画面の下部の、自部隊を表示するバナーの制御クラス
/// </summary>
[RequireComponent(typeof(UIWidget))]
public class QuestTroopsBanner : MonoBehaviour
{
	#region Serialize Fields

	/// <summary>
	/// 隊員を格納する親になるオブジェクト
	/// </summary>
	[SerializeField]
	GameObject Team;

	/// <summary>
	/// 全ての隊員が格納されるプレファブ
	/// </summary>
	[SerializeField]
	GameObject MemberPrefab;

	#endregion	// SerializeFields

	#region Public Method

	/// <summary>
	/// 部隊に表示するアイコンとステータスを更新する
	/// </summary>
	/// <param name="party">指定した部隊情報</param>
	public void SetParty(Party party, QuestFlashing flashing, QuestScene scene, QuestConfirm confirm)
	{
		List<Card> members = party.GetMembers();

		// The template is switched on only while cloning so each copy starts active, then switched
		// off so the template itself stays hidden.
		MemberPrefab.SetActive(true);
		for (int i = 0; i < members.Count; i++)
		{
			GameObject member = NGUITools.AddChild(Team, MemberPrefab);
			// The first slot is the captain; a null entry still gets a clone, which SetCard shows
			// as an empty slot.
			bool isCaptain = (i == 0) ? true : false;

			// 隊員のアイコンとステータスを表示
			member.GetComponent<QuestTroopsMember>().SetCard(isCaptain, members[i], flashing, scene, confirm);

			// 子オブジェクト全てのWidgetのDepthをオブジェクトのWidget(バナー)のDepthから指定分加算する
			UIWidget[] widgets = member.GetComponentsInChildren<UIWidget>(true);

			foreach (UIWidget widget in widgets)
			{
				// Shifts each child's depth by the banner's depth, e.g. banner 10 and icon 2 gives
				// 12, so members draw above the banner.
				widget.depth += this.GetComponent<UIWidget>().depth;
			}
		}

		MemberPrefab.SetActive(false);

		Team.GetComponent<UIGrid>().Reposition();
	}

	#endregion // Public Method
}
