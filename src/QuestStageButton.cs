/*
 * Handles a tap on a quest area entry and opens the stage list for that area. The entry is either
 * a banner (QuestAreaBanner on the same object) or a map piece (QuestMapParts under the parent). A
 * click plays a sound, advances the tutorial and starts a coroutine. The coroutine locks every
 * scroll wheel, picks an area id based on mState and waits for GetUserQuestList. On success,
 * SetInfo builds a QuestStageList.Info from the response and the entry's data, freezes the
 * emergency clock on this button and its counterpart, and shows the list. Awake must have cached
 * the components before any click arrives.
 */
using System.Collections;
using UniLinq;
using UnityEngine;
using GetUserQuestListResponse = WebAPI.Gen.GetUserQuestList.GetUserQuestListResponse;

public class QuestStageButton : MonoBehaviour
{
    /// <summary>
    /// When false, MoveEmergency judges the state at mStopDateTime instead of the live server
    /// clock.
    /// </summary>
    [SerializeField]
    bool mIsMoveEmergency = true;     // 移動時、緊急クエスト時間非表示

    QuestEventButton mEventButton;    // イベントボタン
    QuestAreaBanner mAreaBanner;      // エリアボタン
    QuestScrollWheel mScrollWheel;    // ホイールスクロール
    QuestScrollWheel[] mScrollWheels;
    QuestStageList mStageList;        // クエスト一覧
    /// <summary>
    /// Decides whether the normal or the defense area id is requested, is sent as an int with the
    /// request, and filters the quest list in SetInfo.
    /// </summary>
    QuestStageButton.State mState;

    /// <summary>
    /// Stays at the default DateTime until SetStopEmergency runs. If mIsMoveEmergency starts false
    /// in the inspector, MoveEmergency compares against this minimum date, so beforeTime is
    /// negative and the state is Normal.
    /// </summary>
    System.DateTime mStopDateTime = new System.DateTime();

    public QuestStageButton.State state
    {
        get { return mState; }
        set { mState = value; }
    }

    /// <summary>
    /// Expects defenseStart &lt;= defenseEnd &lt;= recoverEnd and picks the first window that now
    /// has not yet reached. Example: start 10:00, defense end 12:00, recover end 13:00. At 11:00
    /// the result is Defense, at 12:30 Recover, and at 9:00 or at exactly 13:00 Normal. A
    /// difference of zero is not negative, so each boundary belongs to the later window.
    /// </summary>
    public void MoveEmergency(System.DateTime defenseStart, System.DateTime defenseEnd, System.DateTime recoverEnd)
    {
        System.DateTime now = WebAPI.Time.Now;
        if(mIsMoveEmergency == false)
        {
            now = mStopDateTime;
        }

        var beforeTime = now - defenseStart;
        var defenseTime = now - defenseEnd;
        var recoverTime = now - recoverEnd;

        if(beforeTime.TotalMilliseconds < 0)
        {
            mState = State.Normal;
        }
        else if(defenseTime.TotalMilliseconds < 0)
        {
            mState = State.Defense;
        }
        else if(recoverTime.TotalMilliseconds < 0)
        {
            mState = State.Recover;
        }
        else
        {
            mState = State.Normal;
        }
    }

    /// <summary>
    /// Freezes the state calculation at stopDateTime. SetInfo calls this when a list opens, so the
    /// entry no longer changes state while the list is shown.
    /// </summary>
    public void SetStopEmergency(System.DateTime stopDateTime)
    {
        mIsMoveEmergency = false;
        mStopDateTime = stopDateTime;
    }

    /// <summary>
    /// Resumes the live clock; mStopDateTime is kept but is no longer read.
    /// </summary>
    public void SetReStartEmergency()
    {
        mIsMoveEmergency = true;
    }
    
    /// <summary>
    /// Every lookup starts at transform.root, so the first matching component anywhere in the scene
    /// hierarchy wins. The area banner is only looked for on this object, and null marks a map
    /// entry.
    /// </summary>
    void Awake()
    {
        mEventButton = transform.root.GetComponentInChildren<QuestEventButton>();
        mAreaBanner = this.GetComponent<QuestAreaBanner>();
        
        mScrollWheels = transform.root.GetComponentsInChildren<QuestScrollWheel>();
        // Picks the first wheel flagged isNumberReceive. If none is flagged, mScrollWheel stays
        // null, and the map path in SetInfo needs it.
        foreach (QuestScrollWheel scrollWheel in mScrollWheels)
        {
            if (scrollWheel.isNumberReceive)
            {
                mScrollWheel = scrollWheel;
                break;
            }
        }
        mStageList = transform.root.GetComponentInChildren<QuestStageList>();
    }

    void OnClick()
    {
        SoundManager.Play(SoundID.SE_0002);

        // Relies on Awake having found a QuestEventButton under the root.
        mEventButton.questTutorialController.SetNextEvent();
        SetQuestList();
    }

    void SetQuestList()
    {
        StartCoroutine(LoadUserQuestList());
    }

    /// <summary>
    /// Turns one server quest entry into a banner and appends it to the list for that quest's
    /// difficulty. Stage list values shared by all quests come from stageListInfo.
    /// </summary>
    void SetBannerInfo(QuestEventButton.Category category, QuestStageList.Info stageListInfo, GetUserQuestListResponse.QuestList questList, System.Collections.Generic.List<QuestBanner.Info> infos, int campaignStamina)
    {
        var info = new QuestBanner.Info();

        // A new flag outranks a clear count, so a new quest that was already cleared still shows
        // as New.
        if (questList.new_flg == 1)
        {
            info.state = QuestBanner.State.New;
        }
        else if (questList.clear_count > 0)
        {
            info.state = QuestBanner.State.Clear;
        }
        else
        {
            info.state = QuestBanner.State.None;
        }
        info.title = questList.quest_name;
        info.battleNumber = questList.arrival_enemy_count;
        info.areaManagerId = stageListInfo.areaManagerId;
        // campaignStamina is a percentage, and 0 means no campaign. Example: cost 15 at 50 gives
        // 15*50 = 750, 750/100 = 7.5, which rounds up to 8. The product is taken in int before the
        // float division.
        if (campaignStamina == 0)
        {
            info.consumptionStamina = questList.consume_stamina;
        }
        else
        {
            info.consumptionStamina = Mathf.CeilToInt((float)(questList.consume_stamina * campaignStamina) / 100.0f);
        }
        info.evalutionIconNumber = questList.best_value;

        // The attribute becomes a binary string, left padded to six digits. The first five
        // characters map in order to orange, blue, green, yellow and purple, and the sixth, the
        // lowest bit, is not read. Example: 9 gives "001001", so only green is true. After
        // padding, every Length test holds.
        string attribute = System.Convert.ToString((int)questList.attribute, 2);
        attribute = attribute.PadLeft(6, '0');

        // 礎属性アイコン表示上書き
        info.isAdventAttributesOrange = (attribute.Length >= 6) ? (attribute[0] == '1') ? true : false : false;
        info.isAdventAttributesBlue = (attribute.Length >= 5) ? (attribute[1] == '1') ? true : false : false;
        info.isAdventAttributesGreen = (attribute.Length >= 4) ? (attribute[2] == '1') ? true : false : false;
        info.isAdventAttributesYellow = (attribute.Length >= 3) ? (attribute[3] == '1') ? true : false : false;
        info.isAdventAttributesPurple = (attribute.Length >= 2) ? (attribute[4] == '1') ? true : false : false;

        info.condId = questList.cond_id;
        info.condParam = questList.cond_param;

        // Story quests close when the defense period ends; other categories use the list's close
        // time.
        if(category == QuestEventButton.Category.StoryQuest)
        {
            info.closeDateTime = stageListInfo.defenseEndDate;
        }
        else
        {
            info.closeDateTime = stageListInfo.closeDateTime;
        }

        info.questId = questList.quest_id;

        infos.Add(info);
    }

    /// <summary>
    /// The loading indicator is disposed when the coroutine leaves the using block, whether it
    /// fails or succeeds. The wheels are re-enabled here only on error; on success, SetInfo takes
    /// over.
    /// </summary>
    IEnumerator LoadUserQuestList()
    {
        using (CommonUI.ShowLoadingIndicator())
        {
            // スクロールを禁止する
            foreach (QuestScrollWheel scrollWheel in mScrollWheels)
            {
                scrollWheel.isScroll = false;
            }

            // Zero only if neither branch assigns an id; both branches below always overwrite it.
            int areaManagerId = 0;
            // Mapの時はボタンにエリア情報がないので見る
            if (mAreaBanner != null)
            {
                // 通常
                if (mState == QuestStageButton.State.Normal)
                {
                    var info = mAreaBanner.info;
                    areaManagerId = info.areaManagerId;
                }
                // 危機
                else
                {
                    areaManagerId = mAreaBanner.info.defenseAreaManagerId;
                }
            }
            else
            {
                // A map entry has no banner, so the area data is read from the first QuestMapParts
                // under this button's parent.
                var mapParts = this.transform.parent.GetComponentInChildren<QuestMapParts>();
                // 通常
                if (mState == QuestStageButton.State.Normal)
                {
                    areaManagerId = mapParts.areaManagerId;
                }
                // 危機
                else
                {
                    areaManagerId = mapParts.defenseAreaManagerId;
                }
            }

            // The state goes out as its enum value: Normal 0, Defense 1, Recover 2.
            var request = new WebAPI.Gen.GetUserQuestList(areaManagerId, (int)mState);
            request.Call();

            // Polled once per frame, so the UI keeps running while the request is pending.
            while (!request.isDone)
            {
                yield return null;
            }

            if (request.error != null)
            {
                foreach (QuestScrollWheel scrollWheel in mScrollWheels)
                {
                    scrollWheel.isScroll = true;
                }
                var exception = request.error;
                if (exception is WebAPI.WebAPIException)
                {
                    var errorCode = (exception as WebAPI.WebAPIException).ErrorCode;
                    switch (errorCode)
                    {
                        // An expired premium period gets an informational dialog instead of the
                        // general error handler. Any other API error code, and any non-API
                        // exception, goes to SceneManager.ErrorHandler.
                        case (int)WebAPI.ResultCodes.PremiumTimeIsOver:
                            // お知らせダイアログを表示
                            var dialog = CommonUI.OpenDialog(mEventButton.messageDialogPrefab).GetComponent<MessageDialog>();
                            dialog.SetMessage(mEventButton.expirationCaption, mEventButton.expirationMessage);
                            dialog.AddButton("OK", null, "bule");
                            break;
                        default:
                            SceneManager.ErrorHandler(exception);
                            break;
                    }
                }
                else
                {
                    SceneManager.ErrorHandler(exception);
                }
            }
            else
            {
                SetInfo(request.result);
            }
        }
    }

    /// <summary>
    /// Fills a QuestStageList.Info from the response, the entry's own data and the event button's
    /// styling, then opens the list. The server's area_status, not mState, decides whether
    /// emergency data is used. mState still selects the area id and the quest filter.
    /// </summary>
    void SetInfo(GetUserQuestListResponse userQuestListResponse)
    {
        var info = new QuestStageList.Info();

        // Stays StoryQuest for map entries; only the banner branch replaces it with the event
        // button's category.
        var category = QuestEventButton.Category.StoryQuest;

        // Freezes this button's emergency state at the moment the list opens; the matching banner
        // or map entry is frozen below.
        SetStopEmergency(WebAPI.Time.Now);

        int campaignStamina = 0;
        int defenseLevel = 0;

        if (mAreaBanner != null)
        {
            // 同じエリアの緊急時間を止める
            QuestMapParts[] questMapPartses = transform.root.GetComponentsInChildren<QuestMapParts>();
            // The counterpart is the first map piece with the same normal area id. If none
            // matches, nothing else is frozen.
            QuestMapParts questMapParts = questMapPartses.FirstOrDefault(t => (t.areaManagerId == mAreaBanner.info.areaManagerId));
            if(questMapParts != null)
            {
                questMapParts.GetComponentInChildren<QuestStageButton>().SetStopEmergency(WebAPI.Time.Now);
            }
            
            // カテゴリ取得
            category = mEventButton.category;

            info.state = (QuestStageList.State)userQuestListResponse.area_status;

            if(GetIsEmergency(info.state))
            {
                info.area = mAreaBanner.info.emergencyArea;
                info.questName = mAreaBanner.info.emergencyTitle;
                // defenseLevel is set only in the emergency case and later becomes the normal
                // recommend rank.
                campaignStamina = mAreaBanner.info.emergencyCampaignStamina;
                defenseLevel = mAreaBanner.info.level;
            }
            else
            {
                info.area = mAreaBanner.info.area;
                info.questName = mAreaBanner.info.title;
                campaignStamina = mAreaBanner.info.campaignStamina;
            }

            if (mState == QuestStageButton.State.Normal)
            {
                info.areaManagerId = mAreaBanner.info.areaManagerId;
            }
            else
            {
                info.areaManagerId = mAreaBanner.info.defenseAreaManagerId;
            }
            
            info.title = mEventButton.GetFirstTitle(category, mAreaBanner.info.chapter, mAreaBanner.info.title);
            info.chapterNo = mAreaBanner.info.chapter;
            info.closeDateTime = mAreaBanner.info.closeDateTime;
            info.defenseAreaId = mAreaBanner.info.defenseAreaManagerId;

            // The tab is active only when the banner is not in an emergency.
            info.isActiveTab = mAreaBanner.info.isEmergency ? false : true;
            info.defenseEndDate = mAreaBanner.info.defenseEndDate;
            info.releaseCost = mAreaBanner.info.releaseCost;
        }
        else
        {
            var mapParts = this.transform.parent.GetComponentInChildren<QuestMapParts>();

            // 同じエリアの緊急時間を止める
            QuestAreaBanner[] questAreaBanners = transform.root.GetComponentsInChildren<QuestAreaBanner>();
            QuestAreaBanner questAreaBanner = questAreaBanners.FirstOrDefault(t => (t.info.areaManagerId == mapParts.areaManagerId));
            if (questAreaBanner != null)
            {
                questAreaBanner.GetComponentInChildren<QuestStageButton>().SetStopEmergency(WebAPI.Time.Now);
            }

            // Indexes the wheel array by the numeric value of StoryQuest, since category is not
            // reassigned on this path. Only the first entry with this area id is frozen.
            var infos = mScrollWheels[(int)category].infos;
            for (int i = 0; i < infos.Length; ++i)
            {
                if (infos[i].areaManagerId == mapParts.areaManagerId)
                {
                    infos[i].isMoveEmergency = false;
                    infos[i].stopDateTime = WebAPI.Time.Now;
                    break;
                }
            }
            
            info.state = (QuestStageList.State)userQuestListResponse.area_status;
            if (GetIsEmergency(info.state))
            {
                info.area = mapParts.emergencyArea;
                info.questName = mapParts.emergencyTitle;
                campaignStamina = mapParts.emergencyCampaignStamina;

                // 危機
                if(info.state == QuestStageList.State.Defense)
                {
                    info.closeDateTime = mapParts.defenseEndDate;
                }
                else
                {
                    info.closeDateTime = mapParts.recoverEndDate;
                }

                defenseLevel = mapParts.recommendRank;
            }
            else
            {
                info.area = mapParts.area;
                info.questName = mapParts.title;
                campaignStamina = mapParts.campaignStamina;
            }

            if (mState == QuestStageButton.State.Normal)
            {
                info.areaManagerId = mapParts.areaManagerId;
            }
            else
            {
                info.areaManagerId = mapParts.defenseAreaManagerId;
            }
            
            info.title = mEventButton.GetFirstTitle(category, mapParts.chapter, mapParts.title);
            info.chapterNo = mapParts.chapter;
            info.defenseAreaId = mapParts.defenseAreaManagerId;

            info.isActiveTab = mapParts.isEmergency ? false : true;
            info.defenseEndDate = mapParts.defenseEndDate;
            info.releaseCost = mapParts.releaseCost;

            // Chapters are 1-based and wheel targets 0-based, so chapter 3 targets index 2. The
            // jump happens immediately.
            mScrollWheel.SetTarget(mapParts.chapter - 1);
            mScrollWheel.MoveTargetNow();
        }

        // Keys "1", "2" and "3" correspond to the normal, severe and demon lists filled below.
        if(userQuestListResponse.user_quest_list.area_rate != null)
        {
            info.usuallyAchievementRate = userQuestListResponse.user_quest_list.area_rate["1"];
            info.severityAchievementRate = userQuestListResponse.user_quest_list.area_rate["2"];
            info.demonAchievementRate = userQuestListResponse.user_quest_list.area_rate["3"];
        }

        // In an emergency, only the normal rank is set, from the area's level. The severe and
        // demon ranks keep their defaults, and the server's ranks are ignored.
        if(GetIsEmergency(info.state))
        {
            info.usuallyRecommendRank = defenseLevel;
        }
        else if(userQuestListResponse.user_quest_list.recommend_rank != null)
        {
            info.usuallyRecommendRank = userQuestListResponse.user_quest_list.recommend_rank["1"];
            info.severityRecommendRank = userQuestListResponse.user_quest_list.recommend_rank["2"];
            info.demonRecommendRank = userQuestListResponse.user_quest_list.recommend_rank["3"];
        }

        // Taken from the event button even on the map path, where the local category used for
        // sprites and titles stayed StoryQuest.
        info.category = mEventButton.category;
        info.usuallyBannerInfos = new System.Collections.Generic.List<QuestBanner.Info>();
        info.severityBannerInfos = new System.Collections.Generic.List<QuestBanner.Info>();
        info.demonBannerInfos = new System.Collections.Generic.List<QuestBanner.Info>();
        // たまに空はなる
        if (userQuestListResponse.user_quest_list.quest_list != null)
        {
            // クエストIDの大きい順に並べる
            if (mState == State.Normal)
            {
                var createQuestList = userQuestListResponse.user_quest_list.quest_list.OrderByDescending(t => t.quest_id);

                foreach (GetUserQuestListResponse.QuestList questList in createQuestList)
                {
                    // Difficulty 0 or 1 goes to the normal list, 2 to severe and 3 to demon. Any
                    // other value adds no banner.
                    switch (questList.difficulity - 1)
                    {
                        case -1:
                            SetBannerInfo(category, info, questList, info.usuallyBannerInfos, campaignStamina);
                            break;
                        case 0:
                            SetBannerInfo(category, info, questList, info.usuallyBannerInfos, campaignStamina);
                            break;
                        case 1:
                            SetBannerInfo(category, info, questList, info.severityBannerInfos, campaignStamina);
                            break;
                        case 2:
                            SetBannerInfo(category, info, questList, info.demonBannerInfos, campaignStamina);
                            break;
                    }
                }
            }
            else
            {
                var createQuestList = userQuestListResponse.user_quest_list.quest_list.Where(t => (t.clear_count == 0)).OrderByDescending(t => t.quest_id);

                foreach (GetUserQuestListResponse.QuestList questList in createQuestList)
                {
                    switch (questList.difficulity - 1)
                    {
                        case -1:
                            SetBannerInfo(category, info, questList, info.usuallyBannerInfos, campaignStamina);
                            break;
                        case 0:
                            SetBannerInfo(category, info, questList, info.usuallyBannerInfos, campaignStamina);
                            break;
                        case 1:
                            SetBannerInfo(category, info, questList, info.severityBannerInfos, campaignStamina);
                            break;
                        case 2:
                            SetBannerInfo(category, info, questList, info.demonBannerInfos, campaignStamina);
                            break;
                    }
                }
            }
        }

        // Emergency styling comes from one fixed sprite set and also replaces the title chosen by
        // GetFirstTitle. Otherwise the sprites follow the category.
        if (GetIsEmergency(info.state))
        {
            var spriteName = mEventButton.emergencySpriteName;
            info.titleSpriteName = spriteName.title;
            info.topBackgroundSpriteName = spriteName.topBackground;
            info.listBoxSpriteName = spriteName.listBox;
            info.listBoxOnSpriteName = spriteName.listBoxOn;

            info.title = mEventButton.emergencyTitle;
            info.effectColor = spriteName.effectColor;
            info.titleEffectColor = spriteName.titleEffectColor;
        }
        else
        {
            var spriteName = mEventButton.GetStageSpriteName(category);
            info.topBackgroundSpriteName = spriteName.topBackground;
            info.listBoxSpriteName = spriteName.listBox;
            info.listBoxOnSpriteName = spriteName.listBoxOn;
            info.titleSpriteName = spriteName.title;
            info.effectColor = spriteName.effectColor;
            info.titleEffectColor = spriteName.titleEffectColor;
        }

        // Clears pending touches on every wheel so the tap that opened the list does not carry
        // over.
        foreach (QuestScrollWheel scrollWheel in mScrollWheels)
        {
            scrollWheel.ClearTouch();
        }

        // The list object is activated before it receives its data.
        mStageList.gameObject.SetActive(true);
        mStageList.SetInfo(info);
    }

    /// <summary>
    /// Both Defense and Recover count as emergency; every other state, including Normal, does not.
    /// </summary>
    bool GetIsEmergency(QuestStageList.State state)
    {
        switch (state)
        {
            case QuestStageList.State.Defense:
            case QuestStageList.State.Recover:
                return true;
            default:
                return false;
        }
    }

    // 通常
    // 危機
    // 回復
    public enum State
    {
        /// <summary>
        /// Normal is 0, Defense 1 and Recover 2. These numbers are sent with the quest list
        /// request.
        /// </summary>
        Normal,
        Defense,
        Recover,
    }
}
