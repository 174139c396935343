/*
 * Dialog shown after receiving everything. Init turns the received and unreceived parts of the
 * result into one text each, with a line for every nonzero category. The lines follow a fixed
 * order: stone, medal, character, each item, gold and character exp. The close handler plays a
 * sound and destroys the dialog.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 全受け取りのあとのダイアログ、受け取ったものと受け取れなかったものを出す
/// </summary>
public class PresentBoxReceivedDialog : MonoBehaviour
{
	[SerializeField] private UILabel receivedLabel;
	[SerializeField] private UILabel unreceivedLabel;

	public void Init(PresentBoxScene scene, WebAPI.Gen.PresentManager.PresentManagerResponse.Result result)
	{
		var received = result.received_list;
		receivedLabel.text = ToText(received.stone, received.medal, received.card, received.item, received.gold, received.card_exp);
		var unreceived = result.unreceived_list;
		unreceivedLabel.text = ToText(unreceived.stone, unreceived.medal, unreceived.card, unreceived.item, unreceived.gold, unreceived.card_exp);
	}

	/// <summary>
	/// カテゴリごとに1行、0のものは出さない
	/// キャラクターは何体かだけなのでid 0の名前になる
	/// </summary>
	private static string ToText(int stone, int medal, int card, Dictionary<string, int> item, int gold, int cardExp)
	{
		var lines = new List<string>();
		AddLine(lines, PresentBoxScene.CATEGORY_STONE, 0, stone);
		AddLine(lines, PresentBoxScene.CATEGORY_MEDAL, 0, medal);
		AddLine(lines, PresentBoxScene.CATEGORY_CHARACTER, 0, card);
		foreach (var pair in item)
		{
			// Item keys are id strings, parsed to ints for the name lookup.
			AddLine(lines, PresentBoxScene.CATEGORY_ITEM, int.Parse(pair.Key), pair.Value);
		}
		AddLine(lines, PresentBoxScene.CATEGORY_GOLD, 0, gold);
		AddLine(lines, PresentBoxScene.CATEGORY_CHARACTER_EXP, 0, cardExp);
		// E.g. stone 100 with everything else 0 leaves a single stone line, and all zeros give an
		// empty string.
		return string.Join("\n", lines.ToArray());
	}

	private static void AddLine(List<string> lines, int category, int id, int count)
	{
		if (count == 0)
		{
			return;
		}
		lines.Add(PresentBoxListView.GetPresentText(category, id, count));
	}

	public void OnClose()
	{
		SoundManager.Play(SoundID.SE_0003, false, 2);
		Destroy(gameObject);
	}
}
