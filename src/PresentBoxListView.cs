/*
 * Builds the present rows from the scene context's box response, in one of two modes. Init stores
 * the scene and mode and then calls Reload, which removes the existing rows and adds one row per
 * entry. Receive mode uses the unreceived list, shows the receive limit and makes each row a
 * button that asks the scene to receive that present. Any other mode shows the received presents
 * with their receive date.
 */
using System;
using UnityEngine;

/// <summary>
/// プレゼント一覧
/// 受け取りモードは受け取り前のプレゼントを、履歴モードは受け取ったプレゼントを並べる
/// </summary>
public class PresentBoxListView : MonoBehaviour
{
	private PresentBoxScene mScene;
	private int mViewMode;

	public void Init(PresentBoxScene scene, int viewMode)
	{
		mScene = scene;
		mViewMode = viewMode;
		Reload();
	}

	/// <summary>
	/// コンテキストのボックスから行を作り直す
	/// </summary>
	public void Reload()
	{
		foreach (Transform row in transform)
		{
			Destroy(row.gameObject);
		}

		var box = mScene.Context.getUserPresentBoxResponse;
		if (mViewMode == PresentBoxScene.VIEWMODE_RECEIVE)
		{
			foreach (var pair in box.present_list)
			{
				// The key is copied into a loop local, so each row's click receives its own
				// present.
				var key = pair.Key;
				var present = pair.Value;
				// 行をタップすると受け取る
				var row = AddRow(key, present.title, present.category, present.id, present.count, present.receive_limit);
				EventDelegate.Add(row.AddComponent<UIButton>().onClick, () => mScene.Receive(key));
			}
		}
		else
		{
			foreach (var pair in box.received_present_list)
			{
				var present = pair.Value;
				AddRow(pair.Key, present.title, present.category, present.id, present.count, present.receive_date);
			}
		}
	}

	/// <summary>
	/// 受け取りモードは受け取り期限、履歴モードは受け取り日時を出す
	/// </summary>
	private GameObject AddRow(string key, string title, int category, int id, int count, DateTime date)
	{
		var row = NGUITools.AddChild(gameObject);
		row.name = string.Format("Present_{0}", key);
		NGUITools.AddChild<UITexture>(row).mainTexture = mScene.Context.assets.Get(GetIconPath(category, id)) as Texture;
		NGUITools.AddChild<UILabel>(row).text = title;
		NGUITools.AddChild<UILabel>(row).text = GetPresentText(category, id, count);
		// The format gives year, month and day, then the time in 24-hour form.
		NGUITools.AddChild<UILabel>(row).text = date.ToString("yyyy/MM/dd HH:mm");
		return row;
	}

	/// <summary>
	/// 名前と個数、行とダイアログで使う
	/// </summary>
	public static string GetPresentText(int category, int id, int count)
	{
		// E.g. name "Stone", count 5 and unit "pcs" give "Stone ×5pcs".
		return string.Format("{0} ×{1}{2}", PresentBoxScene.GetPresentName(category, id), count, PresentBoxScene.GetItemUnit(category));
	}

	/// <summary>
	/// キャラクターとアイテムはマスターの、その他はカテゴリのアイコン
	/// </summary>
	private static string GetIconPath(int category, int id)
	{
		if (category == PresentBoxScene.CATEGORY_CHARACTER)
		{
			return MasterData.Get<Data.Gen.MstCardInfo>(id.ToString()).GetIconPath();
		}
		if (category == PresentBoxScene.CATEGORY_ITEM)
		{
			return MasterData.Get<Data.Gen.MstItem>(id.ToString()).GetIconPath();
		}
		return PresentBoxScene.GetCategoryIconPath(category);
	}
}
