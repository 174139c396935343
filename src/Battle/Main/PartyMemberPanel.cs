/*
 * Animates one party member's experience gain after a battle. SetInfo loads the card's level
 * threshold rows and draws the pre-battle level and exp. StartAnimation then counts exp up frame
 * by frame, rolling into higher levels and flashing the level-up mark, until the gain is used up
 * or a skip is requested. Progress lives in locals captured by the per-frame subscription, while
 * the fields hold the setup data and the done and skip flags shared with callers. SetInfo must run
 * before StartAnimation, and StopAnimation ends the update loop.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using UniRx;
using Data.Gen;

namespace Battle.Main
{
    public class PartyMemberPanel : MonoBehaviour
    {
        [SerializeField]
        public CharacterCardIcon CharIcon;
        [SerializeField]
        public UILabel LevelLabel;
        [SerializeField]
        public UILabel LevelCaption;
        [SerializeField]
        public Gauge ExpGauge;
        [SerializeField]
        public Animation LevelUpMark;

        /// <summary>
        /// Set by the update loop when the count finishes or is skipped, and also when a level-up
        /// reaches the cap while gain may still be draining.
        /// </summary>
        protected bool mIsDone;
        protected Data.Player.Card mPrevCard;
        protected Data.Player.Card mCard;
        /// <summary>
        /// Post-battle card exp minus pre-battle card exp; e.g. 1250 - 1000 leaves 250 to animate.
        /// </summary>
        protected int mGainExp;
        /// <summary>
        /// Level cap taken from the pre-battle card; thresholds above it are treated as absent.
        /// </summary>
        protected int mMaxLevel;

        protected MstCardInfo mCardInfoMaster;
        protected MstCardStatus mCardStatusMaster;
        /// <summary>
        /// The rows of the full pattern table whose id matches this card's exp pattern, one
        /// expected per level.
        /// </summary>
        protected MstCardExpPattern[] mExpPatternMaster;
        protected IEnumerable<MstCardExpPattern> mCardExpPatternMaster;

        protected CompositeDisposable mEventResources = new CompositeDisposable();

        /// <summary>
        /// Read once per frame by the update loop, which jumps to the final values and clears it
        /// again.
        /// </summary>
        protected bool mIsSkip;

        public bool IsDone
        {
            get { return mIsDone; }
        }

        public bool IsSkip
        {
            set { mIsSkip = value; }
        }

        /// <summary>
        /// id indexes the battle scene's player status list for the face icon; the gain comes from
        /// the two cards. It ends by drawing the pre-battle level and exp, so the count starts from
        /// there.
        /// </summary>
        public void SetInfo(int id, int exp, Data.Player.Card card, Data.Player.Card prevCard)
        {
            var battleScene = BattleMainScene.Instance;

            var cardInfoMaster = mCardInfoMaster = card.GetInfo();
            var patternId = cardInfoMaster.mci_exppattern_id;
            mCardStatusMaster = card.GetMaster();

            mCardExpPatternMaster = MasterData.All<MstCardExpPattern>();
            mExpPatternMaster = mCardExpPatternMaster.Where(p => p.mcep_id == patternId).ToArray();

            mGainExp = card.Exp - prevCard.Exp;

            mCard = card;
            mPrevCard = prevCard;
            mMaxLevel = prevCard.MaxLevel;

            SetDepth();

            CharIcon.SetCard(cardInfoMaster, battleScene.PlayerStatusList[id].FaceIcon);
            UpdatePanelInfos(prevCard.Level, prevCard.Exp);
            mIsDone = false;
        }

        /// <summary>
        /// The per-frame step is one level span times the first frame's deltaTime, so a level fills
        /// in about a second at that frame rate; e.g. thresholds 100 and 300 with deltaTime 0.016
        /// give 3.2, rounded to 3 exp per frame and raised to at least 1.
        /// </summary>
        public void StartAnimation()
        {
            var prevCard = mPrevCard;
            var curCard = mCard;
            var gainExp = mGainExp;

            var exp = prevCard.Exp;
            var level = prevCard.Level;
            var curMaxExp = GetCardPatternExp(level);
            var nextMaxExp = GetLextLevelMaxExp(level, curMaxExp);
            var addValue = (int)Math.Round((nextMaxExp - curMaxExp) * Time.deltaTime);
            if (0 >= addValue)
                addValue = 1;

            // The subscription goes into mEventResources, so StopAnimation ends it; once that
            // composite is disposed, UniRx disposes anything added to it later at once, so a panel
            // animates only once.
            Observable.EveryUpdate().Subscribe(_ =>
            {
                //スキップチェック
                if (mIsSkip)
                {
                    //レベルアップチェック
                    if (level != curCard.Level)
                    {
                        // Replays the mark from the start only when the final level differs from
                        // the level the count has reached.
                        LevelUpMark.Stop();
                        LevelUpMark.Play();
                    }
                    //ステータスに反映
                    UpdatePanelInfos(curCard.Level, curCard.Exp);
                    // Skipping shows the final card values, clears the gain and ends the loop; the
                    // flag is reset so a later skip can be requested again.
                    gainExp = 0;
                    mIsDone = true;
                    StopAnimation();

                    mIsSkip = false;

                    return;
                }

                //獲得Expチェック
                if (gainExp > 0)
                {
                    //ステータスに反映
                    if (addValue > gainExp)
                        addValue = gainExp;
                    // The last step is clamped to the remaining gain, so the count never passes
                    // the total.
                    gainExp -= addValue;
                    exp += addValue;

                    SoundManager.Play(SoundID.SE_0053, true, (int)SoundManager.Channel.MainLow);

                    //レベルアップチェック
                    if (exp >= nextMaxExp)
                    {
                        LevelUpMark.Stop();
                        LevelUpMark.Play();
                        SoundManager.Play(SoundID.SE_0054, false, (int)SoundManager.Channel.MainLow);

                        // Below the cap, advance one level and fetch new thresholds; when the new
                        // level is the cap, the next threshold comes back -1 and becomes a full
                        // span, as in UpdatePanelInfos.
                        if (level < mMaxLevel)
                        {
                            level++;
                            curMaxExp = GetCardPatternExp(level);
                            nextMaxExp = GetLextLevelMaxExp(level, curMaxExp);
                            if (-1 == nextMaxExp)
                            {
                                nextMaxExp = curMaxExp;
                                curMaxExp = 0;
                            }
                            // The step size is recomputed for the new level span, truncated here
                            // rather than rounded.
                            addValue = (int)((nextMaxExp - curMaxExp) * Time.deltaTime);
                            if (0 >= addValue)
                                addValue = 1;

                            // Snaps exp to the new level's start threshold, so any excess from
                            // this frame's step is not drawn; the closing update redraws the real
                            // values.
                            var diff = exp - curMaxExp;
                            exp -= diff;
                        }
                        else
                        {
                            // At the cap the done flag is set, but the loop keeps draining gainExp
                            // until the closing branch.
                            mIsDone = true;
                        }
                    }
                    UpdatePanelInfos(level, exp);
                    return;
                }

                //ステータスミスがないか最終確認
                UpdatePanelInfos(curCard.Level, curCard.Exp);
                // Once the gain is exhausted, the real card values were redrawn above so that step
                // rounding leaves no drift, and the loop stops.
                mIsDone = true;
                StopAnimation();
            }).AddTo(mEventResources);
        }

        public void StopAnimation()
        {
            mEventResources.Dispose();
        }

        /// <summary>
        /// Returns the exp threshold for reaching a level. With no row or several rows for that
        /// level, uint.MaxValue is cast to int, which under the default unchecked conversion yields
        /// -1.
        /// </summary>
        protected int GetCardPatternExp(int level)
        {
            var pattern = mExpPatternMaster.Where(p => p.mcep_level == level).ToArray();
            return (int)((null == pattern || 1 != pattern.Length) ? uint.MaxValue : pattern[0].mcep_exp);
        }

        /// <summary>
        /// Returns the next level's threshold, or -1 once level + 1 exceeds mMaxLevel.
        /// </summary>
        protected int GetLextLevelMaxExp(int level, int curMaxExp)
        {
            return (level + 1) <= mMaxLevel ? GetCardPatternExp(level + 1) : -1;
        }

        /// <summary>
        /// The gauge shows progress inside the current level; e.g. thresholds 100 and 300 with exp
        /// 150 give 50 of 200.
        /// </summary>
        protected void UpdatePanelInfos(int level, int exp)
        {
            var curMaxExp = GetCardPatternExp(level);
            var nextMaxExp = GetLextLevelMaxExp(level, curMaxExp);

            //レアリティMax、カードレベルMax
            if (-1 == nextMaxExp)
            {
                // At the cap the gauge is drawn full. The label reads MAX in red only when the
                // status master's limit level equals the card's max level; otherwise it shows the
                // number in yellow.
                nextMaxExp = curMaxExp;
                curMaxExp = 0;
                ExpGauge.SetValue(nextMaxExp - curMaxExp, nextMaxExp - curMaxExp);

                if (mCardStatusMaster.mcs_limitlevel == mCard.MaxLevel)
                {
                    LevelLabel.text = "MAX";
                    LevelCaption.color = Color.red;
                    LevelLabel.color = Color.red;
                }
                else
                {
                    LevelLabel.text = level.ToString();
                    LevelCaption.color = Color.yellow;
                    LevelLabel.color = Color.yellow;
                }
            }
            else
            {
                ExpGauge.SetValue(exp - curMaxExp, nextMaxExp - curMaxExp);
                LevelLabel.text = level.ToString();
            }
        }

        /// <summary>
        /// Fixed NGUI depths stack the icon parts from 207 to 212. The TypeFrame child is looked up
        /// by name and drawn on top, so it must exist under the icon.
        /// </summary>
        protected void SetDepth()
        {
            CharIcon.Background.depth = 207;

            CharIcon.Icon.depth = 208;
            CharIcon.Frame.depth = 209;
            CharIcon.Rarity.depth = 210;
            CharIcon.Type.depth = 210;
            CharIcon.TypeFront1.depth = 211;
            CharIcon.TypeFront2.depth = 211;
            CharIcon.TypeSide1.depth = 211;
            CharIcon.TypeSide2.depth = 211;
            CharIcon.TypeBehind1.depth = 211;
            CharIcon.TypeBehind2.depth = 211;
            var typeFrame = CharIcon.gameObject.FindChildRecursively("TypeFrame");
            var typeFrameSlider = typeFrame.GetComponent<UISprite>();
            typeFrameSlider.depth = 212;
        }
    }
}
