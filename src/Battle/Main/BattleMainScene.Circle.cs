/*
 * Hides or shows the battle's standing position markers by setting their TargetAlpha. They start
 * hidden; then, each frame while the game is ON_GAME, they switch to 0 while an enemy is jumping
 * or the scene moves in reverse, and back to full alpha otherwise. mIsTransparency remembers the
 * last state, so the targets are only rewritten on a change. The per-frame subscription lives in
 * mEventResources until OnDestroy disposes it.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;
using System;
using UniRx;

namespace Battle.Main
{
    public class Circle : MonoBehaviour
    {
        protected const float MAX_VALUE = 1.0f;
        protected const float MIN_VALUE = 0.0f;

        // テクスチャ関連変数
        protected UITexture mTexture;

        protected bool mDoFadeIn;    // フェードインを行うフラグ
        protected bool mDoFadeOut;   // フェードアウトを行うフラグ
        protected bool mIsTransparency;

        protected List<StandingPosition> mStandingPositionList;
        public List<StandingPosition> StandingPositionList { get { return mStandingPositionList; } }

        protected CompositeDisposable mEventResources = new CompositeDisposable();

        public void Start()
        {
            mTexture = this.transform.GetComponent<UITexture>();

            // アルファを最大値で初期化
            Color color = mTexture.color;
            color.a = Circle.MAX_VALUE;
            mTexture.color = color;

            // スクリプト取ってくる
            StandingPosition[] standingPositions = GameObject.FindObjectsOfType<StandingPosition>();
            // Orders the positions by ascending Id. For example, Ids 2 and 0 compare as
            // Math.Sign(2) = 1, so the Id 0 entry comes first.
            Array.Sort(standingPositions, (a, b) => Math.Sign(a.Id - b.Id));

            mStandingPositionList = standingPositions.ToList();

            var main = BattleMainScene.Instance;

            mStandingPositionList.ForEach(s => s.TargetAlpha = 0);
            // Matches the zero targets set just above, so the first ON_GAME frame without a jump
            // or reverse move sees a change and raises every target to 1.
            mIsTransparency = true;

            Observable.EveryUpdate().Where(_ => BattleMainScene.GameState.ON_GAME == main.GameStatus)
                .Subscribe(_ => {

                    if (main.IsJumpingEnemy || main.IsMovingReverse)
                    {
                        if (!mIsTransparency)
                        {
                            mStandingPositionList.ForEach(s => s.TargetAlpha = 0);
                        }
                        mIsTransparency = true;
                    }
                    else
                    {
                        if (mIsTransparency)
                        {
                            mStandingPositionList.ForEach(s => s.TargetAlpha = Circle.MAX_VALUE);
                        }
                        mIsTransparency = false;
                    }
                }).AddTo(mEventResources);
        }

        public void OnDestroy()
        {
            mEventResources.Dispose();
            mEventResources.Clear();
        }

    }
}
