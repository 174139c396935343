/*
 * Drives the post-battle reward screen. Open fills the gold, drop and grade widgets from the
 * player data saved before battle, the current PlayerData and the scene's end-battle response. It
 * then chains two coroutines, so the gold count-up runs first and the grade point count-up
 * follows. One shared click flag, set by the OK button, lets each stage be cut short and is
 * cleared between stages. The grade stage then waits for one more click before disposing the chain
 * and marking the screen done. Long-pressing a dropped card icon opens that card's detail scene,
 * found through the index encoded in the icon name.
 */
using System;
using UniRx;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static WebAPI.Gen.EndBattle;
using UniLinq;
using Data.Gen;
using System.Text.RegularExpressions;

namespace Battle.Main
{
    public class RewardResultScreen : PauseScreen
    {
        #region SerializeField
        [SerializeField]
        public UILabel GainGoldLabel;
        [SerializeField]
        public UILabel TotalGoldLabel;
        [SerializeField]
        public UILabel GainClassExpLabel;
        [SerializeField]
        public UILabel ToNextClassExpLabel;
        [SerializeField]
        public GameObject RewardCardListContainer;
        [SerializeField]
        public GameObject CardIconPrefab;
        [SerializeField]
        public Animation FxLevelUp;
        [SerializeField]
        public UILabel GradeNameLabel;
        [SerializeField]
        public UISprite GradeIconSprite;
        [SerializeField]
        public UILabel NotGetGradePointLabel;
        [SerializeField]
        public Animator GoldEffectAnimator;
        [SerializeField]
        public GameObject ItemIconPrefab;
        [SerializeField]
        public GameObject NoDropItemLabel;
        //素材
        [SerializeField]
        public GameObject SpriteIconPrefab;
        #endregion

        #region Data
        /// <summary>
        /// Card icon components in drop order; cleared at the start of Open.
        /// </summary>
        protected List<CharacterCardIcon> mPanelList = new List<CharacterCardIcon>();
        protected EndBattleResponse mResult;
        protected BattleMainScene.TmpPlayerData mPrevPlayerData;
        protected CompositeDisposable mEventResources = new CompositeDisposable();

        /// <summary>
        /// Dropped cards in drop order, so the number in each card icon's name indexes this list.
        /// </summary>
        protected List<Data.Player.Card> mCards = new List<Data.Player.Card>();
        /// <summary>
        /// Set by the OK button; each animation stage uses it to cut its count or wait short, and
        /// clears it afterwards.
        /// </summary>
        protected bool mIsClicked;
        #endregion
        //素材用アイコン
        protected UIGrid mUIGrid;

        #region Properties
        /// <summary>
        /// The label setters are null-guarded, so a screen built without a given label still runs.
        /// </summary>
        protected string GainGoldText
        {
            set
            {
                if (null != GainGoldLabel)
                    GainGoldLabel.text = value;
            }
        }

        protected string TotalGoldText
        {
            set
            {
                if (null != TotalGoldLabel)
                    TotalGoldLabel.text = value;
            }
        }

        protected string GainClassExpText
        {
            set
            {
                if (null != GainClassExpLabel)
                    GainClassExpLabel.text = value;
            }
        }

        protected string ToNextClassExpText
        {
            set
            {
                if (null != ToNextClassExpLabel)
                    ToNextClassExpLabel.text = value;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Hides the card icon template so only its clones show, and caches the grid that lays out
        /// every reward icon.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            if (null != CardIconPrefab)
                CardIconPrefab.SetActive(false);

            mUIGrid = RewardCardListContainer.GetComponent<UIGrid>();
            if (null != NoDropItemLabel)
                NoDropItemLabel.SetActive(false);
        }

        public void Open(BattleMainScene.TmpPlayerData prevPlayerData
            , Dictionary<int, Texture2D> cardIconTextures
            , Dictionary<int, Texture2D> itemIconTextures)
        {
            base.Open();

            mPrevPlayerData = prevPlayerData;
            mResult = BattleMainScene.Instance.Context.EndBattleResult;

            // Both coroutines are wrapped here but start only when the chain is subscribed at the
            // end of Open. Meanwhile the total gold label starts at the pre-battle amount and the
            // gain label at current minus previous gold, for GoldAnimations to count from.
            var goldAnimations = Observable.FromCoroutine(GoldAnimations);
            var classAnimations = Observable.FromCoroutine(ClassAnimations);
            
            //所持ゴールドUI
            Data.Player.Status prevStatus = prevPlayerData.Status;
            //獲得ゴールド数UI
            GainGoldText = String.Format("+{0}", PlayerData.Status.Gold - prevStatus.Gold);
            //現所持金UI
            TotalGoldText = prevStatus.Gold.ToString();

            mPanelList.Clear();
            var response = mResult.result_drop_card_list;
            // Each drop is paired with its index so icons are named Icon_0, Icon_1 and so on,
            // matching positions in mCards for OnClickLong.
            foreach (var data in response.Select((value, index) => new { value, index }))
            {
                var count = data.index;
                var card = PlayerData.Card[data.value.Value.card_id];
                mCards.Add(card);
                var cardInfoMaster = card.GetInfo();
                var cardIcon = NGUITools.AddChild(RewardCardListContainer, CardIconPrefab);
                var script = cardIcon.GetComponent<CharacterCardIcon>();

                var longPress = cardIcon.GetComponent<UILongPress>();
                // The long-press delegate binds OnClickLong by name, and its first parameter is
                // set to the icon itself, so the handler receives the pressed icon.
                var lpEvent = new EventDelegate(this, "OnClickLong");
                longPress.onLongPress.Add(lpEvent);
                var lpObj = lpEvent.parameters[0];
                lpObj.obj = cardIcon;

                NGUITools.SetChildLayer(cardIcon.transform, LayerMask.NameToLayer("BattlePopup"));

                var typeFrame = script.gameObject.FindChildRecursively("TypeFrame");
                var typeFrameSlider = typeFrame.GetComponent<UISprite>();
                typeFrameSlider.depth = 212;

                var cardData = data.value;
                if (cardData.Value.new_flag != 0)
                {
                    cardIcon.transform.FindChild("NewIcon").gameObject.SetActive(true);
                }

                // cardIconTextures must hold every dropped card id, because the dictionary indexer
                // throws on a missing key.
                script.SetCard(cardInfoMaster, cardIconTextures[data.value.Value.card_id]);
                mPanelList.Add(script);

                cardIcon.name = String.Format("Icon_{0}", count);
                cardIcon.SetActive(true);
            }

            //ドロップアイコン作る
            var responseSozai = mResult.result_drop_item_list;

            // Four categories reuse SpriteIconPrefab with a fixed sprite name through ViewSprite,
            // and SPECIAL_UP builds a texture icon instead; a category not listed adds no icon.
            foreach (var data in responseSozai.Select((value, index) => new { value, index }))
            {
                var value = data.value.Value;
                switch ((MstItem.ETYPE)value.drop_item_category)
                {
                    case MstItem.ETYPE.LIMIT_UP:
                        //限界突破素材
                        ViewSprite(value.drop_item_id, "item_icon_501000", value.drop_item_count);
                        break;
                    case MstItem.ETYPE.FCM_EXP_UP:
                        //熟練度上昇素材
                        ViewSprite(value.drop_item_id, "item_icon_501005", value.drop_item_count);
                        break;
                    case MstItem.ETYPE.SPECIAL_UP:
                        var itemIcon = NGUITools.AddChild(RewardCardListContainer, ItemIconPrefab);
                        itemIcon.name = String.Format("Icon_{0}", value.drop_item_id);
                        itemIcon.SetActive(true);
                        NGUITools.SetChildLayer(itemIcon.transform, LayerMask.NameToLayer("BattlePopup"));
                        
                        var texture = itemIcon.GetComponent<UITexture>();
                        texture.depth = 207;
                        texture.mainTexture = itemIconTextures[value.drop_item_id];

                        // The count label is cloned from SpriteIconPrefab's NumLabel child and
                        // placed at that child's local position.
                        var labelObj = SpriteIconPrefab.transform.Find("NumLabel").gameObject;
                        var newLabelObj = NGUITools.AddChild(itemIcon, labelObj);
                        newLabelObj.transform.localPosition = labelObj.transform.localPosition;
                        var label = newLabelObj.GetComponent<UILabel>();
                        label.text = value.drop_item_count.ToString();

                        // The label turns yellow when any party card has a special force entry for
                        // this item with forceType 2, or with forceType 1 on the leader, which is
                        // the card of the first member id. Member ids missing from PlayerData.Card
                        // are skipped for the group, but the first id must be present.
                        var leaderCard = PlayerData.Card[BattleMainScene.Instance.Context.SaveInfos.MemberId[0]];
                        var cardGroup = BattleMainScene.Instance.Context.SaveInfos.MemberId
                            .Where(x => PlayerData.Card.ContainsKey((int)x))
                            .Select(x => PlayerData.Card[(int)x]);

                        if (cardGroup.Any(card =>
                                CardSpecialForce.Get(card.CardId)
                                .Where(x => x.itemID == value.drop_item_id)
                                .Any(x => x.forceType == 2 || (card == leaderCard && x.forceType == 1))))
                        {
                            label.color = Color.yellow;
                        }

                        break;
                    case MstItem.ETYPE.SKILL_UP:
                        //技能成長素材
                        ViewSprite(value.drop_item_id, "item_icon_501004", value.drop_item_count);
                        break;
                    case MstItem.ETYPE.CLASS_UP:
                        //階級ポイント素材
                        ViewSprite(value.drop_item_id, "item_icon_501003", value.drop_item_count);
                        break;
                }
            }
            // The grid is repositioned once, after all card and item icons are added, so it lays
            // them out together.
            RewardCardListContainer.GetComponent<UIGrid>().Reposition();

            if (responseSozai.Count == 0 && response.Count == 0 && null != NoDropItemLabel)
                NoDropItemLabel.SetActive(true);

            //ここから下はステータス処理
            var playerInfo = mResult.result_player_info;

            // With no grade points, the message label replaces the two point labels; their text is
            // still set below, but they stay disabled.
            if (playerInfo.grade_point <= 0)
            {
                NotGetGradePointLabel.gameObject.SetActive(true);
                NotGetGradePointLabel.text = "獲得できる階級ポイントはありません。";
                GainClassExpLabel.enabled = false;
                ToNextClassExpLabel.enabled = false;
            }

            //プレイヤー獲得階級
            GainClassExpText = String.Format("階級ポイントを[ffff00]{0}P[-]獲得しました。", playerInfo.grade_point);

            //次の階級
            int nextGrade = (int)MasterData.Get<MstGrade>((prevStatus.Grade + 1).ToString()).mgr_point;
            // The points left to the next grade reduce to the next threshold minus current points;
            // e.g. thresholds 300 and 500 with 350 points give 500 - 300 - 50 = 150.
            int prevGrade = (int)MasterData.Get<MstGrade>(prevStatus.Grade.ToString()).mgr_point;

            ToNextClassExpText = String.Format("次の階級まで[ffff00]{0}P[-]です。",
                nextGrade - prevGrade - (prevStatus.GradePoint - prevGrade));

            var prevGradeData = MasterData.Get<MstGrade>(prevPlayerData.Status.Grade.ToString());
            var gradeName = prevGradeData.mgr_name;
            var gradeId = (int)prevGradeData.mgr_id;

            GradeNameLabel.text = gradeName;
            // The icon name is the two-digit difference of the grade id; e.g. id 401003 gives
            // rank_icon_03.
            GradeIconSprite.spriteName = String.Format("rank_icon_{0:00}", gradeId - 401000);

            // SelectMany starts ClassAnimations once GoldAnimations completes. The subscription
            // sits in mEventResources, which ClassAnimations disposes when it ends.
            goldAnimations.SelectMany(_ => classAnimations).Subscribe().AddTo(mEventResources);
        }

        /// <summary>
        /// Adds a sprite icon to the reward grid on the BattlePopup layer at depth 207, sized to
        /// its sprite. The count is written only above 1, so for 0 or 1 the prefab's own label text
        /// stays.
        /// </summary>
        public void ViewSprite(int id, string spriteName, int labelNum = 0)
        {
            var spriteIcon = NGUITools.AddChild(RewardCardListContainer, SpriteIconPrefab);
            spriteIcon.name = String.Format("Icon_{0}", id);
            spriteIcon.SetActive(true);
            NGUITools.SetChildLayer(spriteIcon.transform, LayerMask.NameToLayer("BattlePopup"));
            var uiSprite = spriteIcon.GetComponent<UISprite>();
            uiSprite.depth = 207;
            uiSprite.spriteName = spriteName;
            uiSprite.MakePixelPerfect();
            if (1 < labelNum)
            {
                var label = spriteIcon.transform.FindChild("NumLabel").gameObject.GetComponent<UILabel>();
                label.text = labelNum.ToString();
            }
        }

        /// <summary>
        /// Only sets the flag; the running coroutine decides whether the click cuts a count short,
        /// skips a wait or closes the screen.
        /// </summary>
        public void OnClickOkButton()
        {
            mIsClicked = true;
        }

        /// <summary>
        /// Non-digits are stripped from the icon name, so Icon_2 gives 2, the index into mCards.
        /// Only card icons register this handler.
        /// </summary>
        public void OnClickLong(GameObject go)
        {
            var regEx = new Regex("[^0-9]");
            var index = int.Parse(regEx.Replace(go.name, string.Empty));

            CharacterDetailScene.Open(mCards[index]);
            SoundManager.Play(SoundID.SE_0004, false, (int)SoundManager.Channel.MainLow);
        }

        /// <summary>
        /// With no gold gained, it ends at once and skips the delay and the effect. Otherwise,
        /// after one second it adds a fixed step per frame, round(gain × first deltaTime) and at
        /// least 1, so the count takes about a second; e.g. a gain of 1000 at deltaTime 0.016 adds
        /// 16 per frame.
        /// </summary>
        protected IEnumerator GoldAnimations()
        {
            Data.Player.Status preStatus = mPrevPlayerData.Status;
            Data.Player.Status curStatus = PlayerData.Status;
            //獲得金
            int gainGold = curStatus.Gold - preStatus.Gold;
            int subGainGold = gainGold;
            if (0 >= subGainGold)
                yield break;

            yield return new WaitForSeconds(1.0f);

            //金
            int gold = preStatus.Gold;

            int addedGold = gainGold;

            int addValue = (int)Math.Round(gainGold * Time.deltaTime);
            if (0 >= addValue)
                addValue = 1;

            GoldEffectAnimator.gameObject.SetActive(true);

            GoldEffectAnimator.SetTrigger("GoldEffect");

            // The loop stops on a click or when the remainder drops below one step, e.g. the 8
            // left of 1000 above; the labels are then set straight to the final values.
            while (subGainGold >= addValue)
            {
                if (mIsClicked)
                    break;

                subGainGold -= addValue;
                gold += addValue;
                addedGold -= addValue;

                SoundManager.Play(SoundID.SE_0055, true, (int)SoundManager.Channel.MainLow);

                GainGoldText = String.Format("+{0}", addedGold);
                TotalGoldText = gold.ToString();
                yield return null;
            }

            GainGoldText = String.Format("+{0}", 0);
            TotalGoldText = curStatus.Gold.ToString();

            // A one-second pause that a click can cut short. The flag is cleared afterwards, so
            // that click does not also skip the grade stage.
            var timer = Time.time;
            while (Time.time - timer < 1.0f)
            {
                if (mIsClicked)
                    break;
                yield return null;
            }

            mIsClicked = false;
        }

        /// <summary>
        /// Counts the earned grade points down by one per frame while also counting down the points
        /// still needed for the next grade. After a click, the loop no longer yields, so the rest
        /// is processed within one frame.
        /// </summary>
        protected IEnumerator ClassAnimations()
        {
            Data.Player.Status preStatus = mPrevPlayerData.Status;
            int gainGrade = mResult.result_player_info.grade_point;

            //次の階級に上がるために秒かかるポイント--階級に対する
            int gradeId = int.Parse(MasterData.Get<MstGrade>(preStatus.Grade.ToString()).Id);
            // Starts from the pre-battle grade's id and computes the points still needed the same
            // way Open does.
            int nextNeedPoint = (int)MasterData.Get<MstGrade>((gradeId + 1).ToString()).mgr_point;
            int nowNeedPoint = (int)MasterData.Get<MstGrade>(gradeId.ToString()).mgr_point;
            int nextGrade = nextNeedPoint - nowNeedPoint - (preStatus.GradePoint - nowNeedPoint);

            while (0 < gainGrade)
            {
                --gainGrade;
                --nextGrade;

                //次の階級に上がるポイント仕分け
                if (0 >= nextGrade)
                {
                    // When the needed count reaches zero, the grade advances; the voice plays only
                    // on reaching the player's current grade.
                    ++gradeId;

                    if (gradeId == PlayerData.Status.Grade)
                        SoundManager.Play(SystemVoiceID.v_005_003_004, false, (int)SoundManager.Channel.SystemVoice);

                    // Below the limit grade from the settings table, the next count becomes the
                    // full span from the new grade's threshold to the following one. At the limit,
                    // both counters are zeroed so the loop ends.
                    if (gradeId != int.Parse(MasterData.Get<MstSettingParams>("PLAYER_LIMIT_GRADE_ID").sp_value))
                    {
                        nextNeedPoint = (int)MasterData.Get<MstGrade>((gradeId + 1).ToString()).mgr_point;
                        nowNeedPoint = (int)MasterData.Get<MstGrade>(gradeId.ToString()).mgr_point;

                        nextGrade = nextNeedPoint - nowNeedPoint;
                    }
                    else
                    {
                        gainGrade = 0;
                        nextGrade = 0;
                    }

                    //次の階級に上がるエフェクトと音
                    FxLevelUp.Play();
                    SoundManager.Play(SoundID.SE_0054, false, (int)SoundManager.Channel.MainLow);

                    //階級名
                    GradeNameLabel.text =
                        MasterData.Get<MstGrade>(gradeId.ToString()).mgr_name;
                    // 階級
                    GradeIconSprite.spriteName =
                        string.Format("rank_icon_{0:00}", gradeId - 401000);
                }

                //プレイヤー獲得階級
                GainClassExpLabel.text = String.Format("階級ポイントを[ffff00]{0}P[-]獲得しました。", gainGrade);
                //次の階級
                ToNextClassExpText = String.Format("次の階級まで[ffff00]{0}P[-]です。", nextGrade);

                // The labels above are refreshed for every point, even while a click is skipping
                // the count.
                if (mIsClicked == false)
                {
                    SoundManager.Play(SoundID.SE_0053, true, (int)SoundManager.Channel.MainLow);
                    yield return null;
                }
            }

            // Cleared so the click that skipped the count is not taken as the closing click; the
            // screen waits for another.
            mIsClicked = false;

            while (true)
            {
                if (mIsClicked)
                    break;
                yield return null;
            }
            // Disposing ends the chained subscription, and IsDone then marks the screen finished.
            mEventResources.Dispose();

            IsDone = true;
        }
        #endregion
    }
}
