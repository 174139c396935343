/*
 * Base for animated quest scene objects that follow a small state machine. Callers request a state
 * with ChangeState or FourceChangeState, and a subclass applies it while mCanChangeStatus allows.
 * Applying a state fires an animator trigger named from mKeyNameList and calls the matching entry
 * of mStateDelegateList, and both lists are indexed by state number.
 */
using UnityEngine;
using System;

/// <summary>クエスト配置オブジェクト</summary>
public class QuestBaseObject : MonoBehaviour {
	protected int mId;			// メインコントローラが管理するキャラクターID
	protected int mNextStatus;
	protected int mStatus;
	protected bool mCanChangeStatus;
	protected Animator mAnimator;
	protected float mAnimStartTime;
	protected string[] mKeyNameList;
	protected Action<bool>[] mStateDelegateList;

	/// <summary>ステートを変更</summary>
	public void ChangeState(int status)
	{
		mNextStatus = status;
	}

	/// <summary>ステートを強制変更</summary>
	public void FourceChangeState(int status)
	{
		mNextStatus = status;
		// Also reopens the gate, so the pending state is applied even if the current motion had
		// locked it.
		mCanChangeStatus = true;
	}

	/// <summary>初期化</summary>
	protected void Initialize(int initStatus)
	{
		mAnimator = transform.GetComponent<Animator>();
		mCanChangeStatus = true;
		ChangeState(initStatus);
		// -1 matches no state, so the initial status always counts as a change.
		mStatus = -1;
	}

	/// <summary>モーションキー名リストを登録</summary>
	protected void SetMotionKeyNameList(string[] list)
	{
		mKeyNameList = list;
	}

	/// <summary>ステート・デリゲートリストを作成</summary>
	protected void SetStateDelegateList(Action<bool>[] list)
	{
		mStateDelegateList = list;
	}

	/// <summary>モーションキー名の取得</summary>
	protected string GetMotionKeyName(string name, int param0 = 0)
	{
		if (name.IndexOf("{0}") != -1)
		{
			name = string.Format(name, param0);
		}

		// Trailing whitespace and any embedded line breaks are stripped so the result can be used
		// as an animator parameter name.
		return name.TrimEnd().Replace("\r", string.Empty).Replace("\n", string.Empty);
	}

	/// <summary>モーションキー名の取得</summary>
	protected string GetMotionKeyName(int state, int param0 = 0, int param1 = 0)
	{
		// state indexes the list given to SetMotionKeyNameList, so it must lie within that list.
		string name = mKeyNameList[state];
		if (name.IndexOf("{0}") != -1)
		{
			name = string.Format(name, param0, param1);
		}
		if (name.IndexOf("{1}") != -1)
		{
			name = string.Format(name, param0, param1);
		}

		return name;
	}
}
