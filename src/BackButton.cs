/*
 * Keeps a stack of back handlers: a tap runs only the newest one, and disposing the token a
 * handler got back removes that handler again. Whether the button is shown follows the newest
 * entry, and Clear drops every entry at once.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// 戻るボタン
/// 最後に登録された処理を呼ぶ、Disposeで登録を外す
/// </summary>
[RequireComponent(typeof(UIButton))]
public class BackButton : MonoBehaviour
{
	class Entry
	{
		public Action callback;
		public bool showButton;
	}

	/// <summary>
	/// Stack order: the last element is the one a tap runs and the one whose showButton decides
	/// visibility.
	/// </summary>
	readonly List<Entry> mEntries = new List<Entry>();

	/// <summary>
	/// 戻る処理を登録する、showButtonがfalseならボタンを隠して戻るを塞ぐ
	/// </summary>
	public IDisposable AddCallback(Action callback, bool showButton = true)
	{
		var entry = new Entry { callback = callback, showButton = showButton };
		mEntries.Add(entry);
		Refresh();
		// The token removes this exact entry even if newer ones were added after it, so tokens may
		// be disposed in any order.
		return Disposable.Create(() =>
		{
			mEntries.Remove(entry);
			Refresh();
		});
	}

	/// <summary>
	/// シーンを破棄したら、そのシーンの登録を外す
	/// </summary>
	public void Clear()
	{
		mEntries.Clear();
		Refresh();
	}

	void Refresh()
	{
		// The whole GameObject is turned off when nothing is registered or the newest entry asks
		// to hide the button, so no back tap can happen in those states.
		gameObject.SetActive(mEntries.Count > 0 && mEntries[mEntries.Count - 1].showButton);
	}

	void OnClick()
	{
		if (mEntries.Count > 0)
		{
			mEntries[mEntries.Count - 1].callback();
		}
	}
}
