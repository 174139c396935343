/*
 * Shows the end-of-battle reward popup. Open places the progress icon and each reward-condition
 * marker along a track, fills one container per reward tier with icons built from the battle
 * result, then starts GradeAnimation as a coroutine. The coroutine lights grade stars one by one
 * up to the result's result_value, plays effects and sounds, and sets IsDone after a final click.
 * OnClickOkButton only raises mIsClicked, and the coroutine polls and clears that flag, so the
 * same button both skips the star animation and closes the screen. GradeStar, GradeStarEffect,
 * GetLabel, AcquiredLabel, GradeCond and RewardCardListContainer are parallel arrays indexed by
 * tier.
 */
using Data.Gen;
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UnityEngine;
using static WebAPI.Gen.EndBattle;

namespace Battle.Main
{
    public class BattleRewardScreen : PauseScreen
    {
        /*===== public fields =====*/

        [SerializeField]
        public GameObject[] GradeStar;

        /// <summary>
        /// Particle effects played as each star lights; GradeAnimation reads the particleSystem of
        /// entries 0 to 2, so at least three are needed.
        /// </summary>
        [SerializeField]
        public GameObject[] GradeStarEffect;

        /// <summary>
        /// Progress marker: Awake parks it at StartPosition and Open slides it right by the
        /// distance travelled.
        /// </summary>
        [SerializeField]
        public UISprite PositionIcon;

        [SerializeField]
        public GameObject StartPosition;

        [SerializeField]
        public GameObject EndPosition;

        /// <summary>
        /// One marker per reward tier, shifted along the track in Open by that tier's cond value.
        /// </summary>
        [SerializeField]
        public UISprite[] GradeCond;

        /// <summary>
        /// One container per tier, each with a UIGrid; Open adds reward icons as children and then
        /// repositions the grid.
        /// </summary>
        [SerializeField]
        public GameObject[] RewardCardListContainer;

        [SerializeField]
        public GameObject CardIconPrefab;

        [SerializeField]
        public GameObject ItemIconPrefab;

        /// <summary>
        /// Template for Coin, Gold, ItemStone and ItemTablet rewards; its NumLabel child is also
        /// cloned onto item icons.
        /// </summary>
        [SerializeField]
        public GameObject SpriteIconPrefab;

        [SerializeField]
        public UILabel ClearPositionLabel;

        [SerializeField]
        public UILabel[] GetLabel;

        /// <summary>
        /// Turned on in Open for tiers whose get_flag is Unachieved; GradeAnimation then leaves
        /// those tiers alone.
        /// </summary>
        [SerializeField]
        public UILabel[] AcquiredLabel;

        /*===== fields =====*/

        protected bool mIsClicked = false;

        /// <summary>
        /// Holds the tutorial coroutine subscription so it is disposed when the screen closes on
        /// the final click.
        /// </summary>
        protected CompositeDisposable mEventResources = new CompositeDisposable();

        /*===== methods =====*/

        public void OnClickOkButton()
        {
            // Only records the click; GradeAnimation polls and resets it, so one click is consumed
            // by one wait phase.
            mIsClicked = true;
        }

        protected override void Awake()
        {
            base.Awake();

            // Open adds its offset to the icon's current x, so the icon has to start from
            // StartPosition here.
            PositionIcon.transform.position = StartPosition.transform.position;
        }

        /// <summary>
        /// Needs BattleMainScene.Instance.Context.EndBattleResult to be set. The texture
        /// dictionaries must hold an entry for every card and item reward id, because they are
        /// indexed directly and a missing id throws KeyNotFoundException.
        /// </summary>
        public void Open(
            BattleMainScene.TmpPlayerData prevPlayerData,
            Dictionary<int, Texture2D> cardIconTextures,
            Dictionary<int, Texture2D> itemIconTextures)
        {
            base.Open();

            BattleMainScene main = BattleMainScene.Instance;
            var result = main.Context.EndBattleResult;
            var rewardValues = result.reward_value_info;

            // スタートラインからゴールまでの間の距離
            float start = StartPosition.transform.position.x;
            // Example: with the start line at x 0, the goal at x 600 and WayLength 300, each metre
            // is 2 units. CurrentPosition 150 then moves the icon 300 units right, and the label
            // reads 150m, the rounded distance still remaining.
            float end = EndPosition.transform.position.x;

            // 1メートルあたりの移動量
            float per1m = (end - start) / main.WayLength;

            // 獲得距離を元に移動量を派生
            PositionIcon.transform.position = new Vector3(PositionIcon.transform.position.x + per1m * main.CurrentPosition, PositionIcon.transform.position.y, PositionIcon.transform.position.z);

            // リザルト画面に表示されているイベントステージ獲得距離を更新
            ClearPositionLabel.text = string.Format("{0}m", main.WayLength - (int)System.Math.Round(main.CurrentPosition));

            // Pairs each reward entry with its position, so the Nth entry moves the Nth GradeCond
            // marker; more entries than markers would index past the array. Each marker is shifted
            // from its current x by the track width times (WayLength - cond) / WayLength.
            foreach (var rewardValue in rewardValues.Select((value, index) => new { Index = index, Value = value }))
            {

                GradeCond[rewardValue.Index].transform.position
                    = new Vector3(GradeCond[rewardValue.Index].transform.position.x + (((end - start) * ((main.WayLength - rewardValue.Value.Value.cond) / main.WayLength))), GradeCond[rewardValue.Index].transform.position.y, GradeCond[rewardValue.Index].transform.position.z);
            }

            int celarReward = 0;
            // Second pass over the same entries. It builds icons for every reward of a tier into
            // that tier's container and counts the tiers whose get_flag is Achivement.
            foreach (var rewardValue in rewardValues.Select((rewardValue, rewardIndex) => new { rewardIndex, rewardValue }))
            {

                var rewardInfos = rewardValue.rewardValue.Value;

                foreach (var rewardInfo in rewardValue.rewardValue.Value.reward_info.Select((infoValue, infoIndex) => new { infoIndex, infoValue }))
                {

                    var reward = rewardInfo.infoValue.Value;

                    // Categories not listed in this switch add no icon.
                    switch (reward.category)
                    {
                        // Coin, Gold, ItemStone and ItemTablet share ViewSprite and differ only in
                        // the sprite name passed in.
                        case (int)Const.RewardCategory.Coin:
                            ViewSprite(rewardValue.rewardIndex, reward.id, "item_icon_501000", rewardInfos.get_flag, reward.num);
                            break;

                        case (int)Const.RewardCategory.Gold:
                            ViewSprite(rewardValue.rewardIndex, reward.id, "item_icon_501005", rewardInfos.get_flag, reward.num);
                            break;

                        case (int)Const.RewardCategory.Card:
                            MstCardInfo card = MasterData.Get<MstCardInfo>(reward.id.ToString());
                            GameObject cardObj = NGUITools.AddChild(RewardCardListContainer[rewardValue.rewardIndex], CardIconPrefab);
                            cardObj.name = string.Format("Icon_{0}", reward.id);
                            cardObj.SetActive(true);
                            // Moves the whole icon hierarchy to the BattlePopup layer so every
                            // child shares the popup's layer.
                            NGUITools.SetChildLayer(cardObj.transform, LayerMask.NameToLayer("BattlePopup"));
                            CharacterCardIcon icon = cardObj.GetComponent<CharacterCardIcon>();
                            // Depths rise from background through icon and frame to the type
                            // overlays, so each part draws above the one before it.
                            icon.Background.depth = 207;
                            icon.Icon.depth = 208;
                            icon.Frame.depth = 210;
                            icon.Type.depth = 211;
                            icon.Rarity.depth = 211;
                            icon.TypeFront1.depth = 212;
                            icon.TypeFront2.depth = 212;
                            icon.TypeSide1.depth = 212;
                            icon.TypeSide2.depth = 212;
                            icon.TypeBehind1.depth = 212;
                            icon.TypeBehind2.depth = 212;
                            // The card master row is looked up by the id as a string;
                            // cardIconTextures must contain this id.
                            icon.SetCard(card, cardIconTextures[reward.id]);
                            break;

                        case (int)Const.RewardCategory.Item:
                            GameObject itemIcon = NGUITools.AddChild(RewardCardListContainer[rewardValue.rewardIndex], ItemIconPrefab);
                            itemIcon.name = string.Format("Icon_{0}", reward.id);
                            itemIcon.SetActive(true);
                            NGUITools.SetChildLayer(itemIcon.transform, LayerMask.NameToLayer("BattlePopup"));
                            UITexture texture = itemIcon.GetComponent<UITexture>();
                            texture.depth = 207;
                            texture.mainTexture = itemIconTextures[reward.id];
                            // The count label is cloned from SpriteIconPrefab's NumLabel child
                            // rather than built. Its local position is copied over so it sits
                            // where it does in that prefab.
                            GameObject labelObject = SpriteIconPrefab.transform.Find("NumLabel").gameObject;
                            GameObject labelInstObject = NGUITools.AddChild(itemIcon, labelObject);
                            labelInstObject.transform.localPosition = labelObject.transform.localPosition;
                            UILabel label = labelInstObject.GetComponent<UILabel>();
                            label.text = reward.num.ToString();
                            break;

						case (int)Const.RewardCategory.ItemStone:
							ViewSprite(rewardValue.rewardIndex, reward.id, "item_icon_501004", rewardInfos.get_flag, reward.num);
                            break;

                        case (int)Const.RewardCategory.ItemTablet: 
                            ViewSprite(rewardValue.rewardIndex, reward.id, "item_icon_501003", rewardInfos.get_flag, reward.num);
                            break;
                    }
                }

                // Lays out the icons just added so they line up in the grid instead of stacking.
                RewardCardListContainer[rewardValue.rewardIndex].GetComponent<UIGrid>().Reposition();

                // Counts tiers whose get_flag is Achivement; the total is passed to
                // GradeAnimation.
                if (rewardInfos.get_flag == (int)Const.GameEventRewardState.Achivement)
                {
                    celarReward++;
                }

                // For Unachieved tiers the acquired label and star are shown right away, and
                // GradeAnimation later skips these tiers because the label is active.
                if ( rewardInfos.get_flag == (int)Const.GameEventRewardState.Unachieved ) {
                    AcquiredLabel[rewardValue.rewardIndex].gameObject.SetActive(true);
                    GradeStar[rewardValue.rewardIndex].SetActive(true);
                }
            }

            // The coroutine runs on this MonoBehaviour, so it stops if the object is disabled or
            // destroyed.
            StartCoroutine(GradeAnimation(main, result, celarReward));
        }

        /// <summary>
        /// Adds one SpriteIconPrefab clone under the tier's container that shows spriteName and
        /// labelNum. The prefab needs a NumLabel child with a UILabel.
        /// </summary>
        public void ViewSprite(int rewardIndex, int id, string spriteName, int getFlag, int labelNum)
        {
            GameObject cardObj = NGUITools.AddChild(RewardCardListContainer[rewardIndex], SpriteIconPrefab);
            cardObj.name = String.Format("Icon_{0}", id);
            cardObj.SetActive(true);
            NGUITools.SetChildLayer(cardObj.transform, LayerMask.NameToLayer("BattlePopup"));
            UISprite itemSprite = cardObj.GetComponent<UISprite>();
            itemSprite.depth = 207;
            itemSprite.spriteName = spriteName;
            UILabel label = cardObj.transform.FindChild("NumLabel").gameObject.GetComponent<UILabel>();
            label.text = labelNum.ToString(); 
        }

        /// <summary>
        /// Runs in phases: an optional tutorial sequence, a one-second pause that a click can cut
        /// short, staggered star lighting, a grade voice line, then a wait for the closing click.
        /// Each phase consumes a click by clearing mIsClicked, so closing needs its own click.
        /// </summary>
        protected IEnumerator GradeAnimation(BattleMainScene main, EndBattleResponse result, int getRewardNum)
        {
            TutorialFlag status = TutorialController.GetInProgressFlag();
            if (status == TutorialFlag.EpilogueQuest1)
            {
                // Runs only at the EpilogueQuest1 tutorial step; the sequence runs alongside this
                // coroutine rather than before it.
                mEventResources.Add(Observable.FromCoroutine(BattleMainScene.Instance.TutorialPlayer.BattleQuest1BattleReward).Subscribe());
            }

            var timer = Time.time;

            // 最初は演出を飛ばしてすぐ表示するかどうかを判定するため、一秒間ほど待機
            while (Time.time - timer < 1.0f)
            {
                if (mIsClicked)
                {
                    mIsClicked = false;
                    break;
                }

                yield return null;
            }

            // The stars at indexes 0 to result_value - 1 are the ones to light.
            var correspondingFlagGrade = result.result_value;

            for (int i = 0; i < 3; i++)
            {
                // Tiers already marked in Open are skipped without a pause.
                if (AcquiredLabel[i].gameObject.activeSelf == true)
                {
                    continue;
                }

                if (i < correspondingFlagGrade)
                {
                    GradeStar[i].SetActive(true);
                    GradeStarEffect[i].particleSystem.Play();
                    SoundManager.Play(SoundID.SE_0057, true, 2);
                    GetLabel[i].gameObject.SetActive(true);
                }
                else
                {
                    // Lighting stops at the first index that is not below the grade, so a grade of
                    // 0 lights no star.
                    break;
                }

                // 点灯通過が最後でない時
                // 星点灯までにインターバルを設け、その演出不許可が出たら全て点灯して演出終了
                if (i < 2)
                {
                    // Waits one second of frame time, and a click during it lights all remaining
                    // stars at once. Example for grade 2 with no skipped tiers: star 0 lights,
                    // one-second wait, star 1 lights, another wait, then index 2 ends the loop.
                    float waitCount = 0;
                    bool skipFlag = false;
                    while (waitCount < 1.0f)
                    {
                        if (mIsClicked)
                        {
                            skipFlag = true;
                            break;
                        }
                        waitCount += Time.deltaTime;
                        yield return null;
                    }

                    if (skipFlag == true)
                    {
                        // Lights stars i+1 up to grade - 1 together; GetLabel is shown only where
                        // the tier was not already acquired.
                        for (int j = i + 1; j < correspondingFlagGrade; j++)
                        {
                            GradeStar[j].SetActive(true);
                            GradeStarEffect[j].particleSystem.Play();
                            SoundManager.Play(SoundID.SE_0057, true, 2);
                            if (AcquiredLabel[j].gameObject.activeSelf == false)
                            {
                                GetLabel[j].gameObject.SetActive(true);
                            }
                        }

                        // Clears the click that caused the skip so it does not also close the
                        // screen.
                        mIsClicked = false;
                        break;
                    }
                }
            }

            // Grades 1 to 3 each play their own voice; any other grade plays none.
            if (correspondingFlagGrade == 1)
            {
                SoundManager.Play(SystemVoiceID.v_001_005_001, false, 2);
            }
            else if (correspondingFlagGrade == 2)
            {
                SoundManager.Play(SystemVoiceID.v_007_005_001, false, 2);
            }
            else if (correspondingFlagGrade == 3)
            {
                SoundManager.Play(SystemVoiceID.v_005_005_001, false, 2);
            }

            // Polls every frame until a click, then disposes mEventResources to stop the tutorial
            // subscription and sets IsDone.
            while (true)
            {
                if (mIsClicked)
                {
                    mEventResources.Dispose();
                    IsDone = true;
                    break;
                }

                yield return null;
            }
        }
    }
}
