/*
 * Sets up a character's wait motion in the quest scene and applies its initial state once in
 * StartListening. Only WAIT is registered: its single key name comes from the scene context, and
 * the state index picks both the motion key and the delegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>キャラクター用オブジェクト</summary>
public class QuestCharacterObject : QuestBaseObject {
	// 状態
	public enum BattleStatus : int
	{
		UNKNOWN = -1,
		WAIT,
	}

	public Animator Animator
	{
		get
		{
			return mAnimator;
		}
	}

	protected int mPositionId;

	/// <summary>戦闘開始</summary>
	public void StartListening(int playerId, int initMotionId, QuestSceneContext context, int positionId = 4)
	{
		mId = playerId;
		mPositionId = positionId;
		Initialize(initMotionId);

		var keyNameList = new List<string>();
		keyNameList.Add(context.characterMotion.mcm_wait_motion_key);
		SetMotionKeyNameList(keyNameList.ToArray());

		var delegateList = new List<Action<bool>>();
		delegateList.Add(StateWaitDelegate);
        SetStateDelegateList(delegateList.ToArray());

        // ステートが変更されたかどうか
        bool isChangeState = false;

        // ステートを更新
        if (mCanChangeStatus == true) {
			if (mNextStatus != mStatus) {
				bool change = false;
				// Only a request for WAIT is applied here.
				if (mNextStatus == (int)BattleStatus.WAIT) {
					change = true;
				}
				// モーションを再生
				if (change == true) {
					mStatus = mNextStatus;
					// Locking mCanChangeStatus keeps later requests pending until
					// FourceChangeState reopens it.
					mCanChangeStatus = false;
					isChangeState = true;
					if (mStatus == (int)BattleStatus.WAIT) {
						// The position id fills the key's {0} placeholder, with 4 as the default
						// position.
						mAnimator.SetTrigger(GetMotionKeyName(mNextStatus, mPositionId));
					} else {
						mAnimator.SetTrigger(mKeyNameList[mNextStatus]);
					}
					mAnimStartTime = Time.time;
				}
			}
		}

		mStateDelegateList[mStatus](isChangeState);
	}

	/// <summary>WAIT状態</summary>
	protected void StateWaitDelegate(bool isChangeState) {
	}
}
