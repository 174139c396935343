/*
 * Builds the quest screen's per-category area banner lists from the server's user area list and
 * switches the screen between the story and event categories. OnInit walks every area in the
 * response and fills a jagged banner array indexed by category. It also writes the shared map
 * parts, then attaches defense data to banners found through an area id lookup. Each category's
 * scroll wheel is then set up with its banners, and only the current category's wheel is drawn.
 * The start category and scroll target come from the scene context's area manager id when it is
 * positive, otherwise from values packed with MsgPack in Prefs. Later clicks go through
 * InitClickStory or InitClickEvent into SetClickEvent, which swaps the drawn wheel and broadcasts
 * the new category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MsgPack;
using static DataStorage;
using static WebAPI.Gen.GetUserAreaList;

public class QuestEventButton : MonoBehaviour
{
    /// <summary>
    /// Values double as indices into mInfos and mAreaBannerInfos. A category index is one less than
    /// the numeric area manager key in the server list, so key "1" is StoryQuest and key "2" is
    /// EventQuest.
    /// </summary>
    public enum Category
    {
        StoryQuest,
        EventQuest,
    }

    /// <summary>
    /// OnInit copies these names into each banner: areaBanner, areaOnBanner and areaSmallBanner
    /// come from the banner's own category, and the EmergencySpriteName set is used for every
    /// banner's emergency variants.
    /// </summary>
    [Serializable]
    public struct StageSpriteName
    {
        public string topBackground;
        public string listBox;
        public string listBoxOn;
        public string title;
        public string areaBanner;
        public string areaOnBanner;
        public string areaSmallBanner;
        public UnityEngine.Color effectColor;
        public UnityEngine.Color titleEffectColor;
    }


    /// <summary>
    /// Awake copies StoryQuestInfo and EventQuestInfo into mInfos by value, so the scroll wheel
    /// reference is shared but later edits to the serialized structs do not reach mInfos.
    /// </summary>
    [Serializable]
    public struct Info
    {
        public bool isMoveCharacter;
        public string normalSprite;
        public string pressedSprite;

        public StageSpriteName stageSpriteName;

        public string titleLeft;
        public string titleRight;

        public QuestScrollWheel scrollWheel;
    }

    public string[] attributeNames { get { return AttributeNames; } }
    public QuestScene scene		   { get { return Scene; }			 }

    public StageSpriteName emergencySpriteName	   { get { return EmergencySpriteName; } }
    public QuestTutorialController questTutorialController { get { return this.QuestTutorialController; }}
    public GameObject messageDialogPrefab	   { get { return MessageDialogPrefab; } }
    public string expirationCaption			   { get { return ExpirationCaption; }	 }
    public string expirationMessage			   { get { return ExpirationMessage; }	 }

    /// <summary>
    /// Reads mInfos, so it is only valid after Awake; mCategory starts as StoryQuest because an
    /// enum field defaults to 0.
    /// </summary>
    public Info activeInfo		{ get { return mInfos[(int)mCategory]; } }
    public Category category	{ get { return mCategory; }				 }
    public string emergencyTitle { get { return EmergencyTitle; } }

    public StageSpriteName GetStageSpriteName(Category category)
    {
        return mInfos[(int)category].stageSpriteName;
    }

    /// <summary>
    /// Story titles are titleLeft + chapter + titleRight + TitleSpace + title. For example, left
    /// "Chapter ", chapter 3, right "" and the default two-space TitleSpace give "Chapter 3  Dawn".
    /// Event titles come back unchanged, and any other category value gives an empty string.
    /// </summary>
    public String GetFirstTitle(Category category, int chapter, string title)
    {
        string result = String.Empty;
        switch (category) {
            case Category.StoryQuest:
                result = mInfos[(int)category].titleLeft + chapter + mInfos[(int)category].titleRight + TitleSpace + title;
                break;
            case Category.EventQuest:
                result = title;
                break;
        }
        return result;
    }

    public void OnClickStory()
    {
        InitClickStory();
    }

    public void OnClickEvent()
    {
        InitClickEvent();
    }

    /// <summary>
    /// Returns null when the current category got no banners in OnInit.
    /// </summary>
    public QuestAreaBanner.Info[] GetNowAreaBannerInfo()
    {
		return mAreaBannerInfos[(int)mCategory];
    }
	
	/// <summary>
	/// Fills CampaignNames[id] with a multiplier text, rounded up. Id 0 and ids past the array give
	/// null, a value under 100 becomes a fraction, and 100 or more becomes a whole number.
	/// </summary>
	public String GetCampaignName(int id, int value)
	{
		if (id == 0 || id >= CampaignNames.Length)
		{
			return null;
		}

		if (value < 100)
		{
			// For example, 50 gives "1/2" and 30 gives "1/4", since 100/30 = 3.33 rounds up to 4.
			string str = "1/" + UnityEngine.Mathf.CeilToInt(100.0f / value).ToString();
			return String.Format(CampaignNames[id], str);
		}
		else
		{
			// For example, 100 gives "1", 150 gives "2" and 300 gives "3".
			string str = UnityEngine.Mathf.CeilToInt(value / 100.0f).ToString();
			return String.Format(CampaignNames[id], str);
		}
    }
		
    /// <summary>
    /// Needs Awake to have filled mInfos and Scene.context to hold the user area list response. It
    /// also reactivates the wheels that Start hid.
    /// </summary>
    private void OnInit()
    {
        StoryQuestInfo.scrollWheel.gameObject.SetActive(true);
        EventQuestInfo.scrollWheel.gameObject.SetActive(true);
        mSprite.enabled = true;

        int[] initNumbers = null;
        // The saved int[] holds, per category index, the area manager id that was last targeted.
        // Bytes that fail to unpack are deleted, leaving initNumbers null.
        var byteNumbers = Prefs.Load(INIT_NUMBER_KEY);
        if (byteNumbers != null) {
            try {
                MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
                initNumbers = packer.Unpack<int[]>(byteNumbers);
            }
            catch (Exception) {
                Prefs.Delete(INIT_NUMBER_KEY);
            }
        }

        // Per category, the banner index to scroll to; -1 means none was found, and SetInitTarget
        // then falls back to the last banner.
        int[] tempInitNumbers = new int[mInfos.Length];
        for (int i = 0; i < tempInitNumbers.Length; ++i) {
            tempInitNumbers[i] = -1;
        }

        bool isDefense = false;
        int setNumber = 0;
        int setCategory = 0;

        // Shared by every area_type key, so banners from all area types are kept.
        mAreaBannerInfos = new QuestAreaBanner.Info[mInfos.Length][];
        // Maps a map area id to (banner index, category index) so that the defense entries below
        // can find the banner they belong to.
        var areaDic = new Dictionary<int, UnityEngine.Vector2>();
        var userAreaLists = Scene.context.userAreaListResponse.user_area_list;
        if (userAreaLists != null) {
            foreach (string area_type in userAreaLists.Keys) {
                var userAreaList = userAreaLists[area_type];
                // counter counts the areas that have map info and is passed to
                // Map.SetOpenQuestNumber once this area type is done.
                int counter = 0;
                int categorySize = 0;
                foreach (var key in userAreaList.Keys) {
                    int tempAreaManagerId = 0;
                    if (Int32.TryParse(key, out tempAreaManagerId)) {
                        ++categorySize;
                    }
                }

                foreach (string areaManagerId in userAreaList.Keys) {
                    var userAreaNode = userAreaList[areaManagerId];
                    int tempAreaManagerId = 0;
					
                    // Non-numeric keys are skipped. A numeric key minus one is the category index,
                    // so only keys 1 up to the category count fit the array.
                    if (Int32.TryParse(areaManagerId, out tempAreaManagerId)) {
                        tempAreaManagerId--;
                        mAreaBannerInfos[tempAreaManagerId] = new QuestAreaBanner.Info[userAreaNode.Count];
                        // Map parts are indexed by banner index alone, so the same part slot is
                        // written by any category's area at that position.
                        var parts = Map.parts;
                        int areaCounter = 0;
                        // Areas are placed in descending area_type order, and each one takes the
                        // next banner slot, areaCounter.
                        foreach (var areaManagerIdPair in userAreaNode.OrderByDescending(t => t.Value.area_type)) {
                            var area = userAreaNode[areaManagerIdPair.Key];

                            mAreaBannerInfos[tempAreaManagerId][areaCounter].questNumber = area.quest_count;
                            mAreaBannerInfos[tempAreaManagerId][areaCounter].clearedQuestCount = area.clear_quest_count;
                            mAreaBannerInfos[tempAreaManagerId][areaCounter].level = area.recommend_rank;
                            // The inner key is the area's own manager id; it must parse as an int,
                            // or Int32.Parse throws.
                            mAreaBannerInfos[tempAreaManagerId][areaCounter].areaManagerId = Int32.Parse(areaManagerIdPair.Key);
                            // Records where the scene context's area sits, so OnInit can later
                            // open that category and scroll to it.
                            if (mAreaBannerInfos[tempAreaManagerId][areaCounter].areaManagerId == Scene.context.areaManagerId) {
                                setCategory = tempAreaManagerId;
                                setNumber = areaCounter;
                            }
                            // Turns the saved area manager id for this category back into a banner
                            // index in the current order.
                            if (initNumbers != null 
                                && mAreaBannerInfos[tempAreaManagerId][areaCounter].areaManagerId == initNumbers[tempAreaManagerId]) {
                                tempInitNumbers[tempAreaManagerId] = areaCounter;
                            }

                            // new_flg values 1 and 2 both count as new.
                            mAreaBannerInfos[tempAreaManagerId][areaCounter].isNew = (area.new_flg == 1 || area.new_flg == 2);

                            mAreaBannerInfos[tempAreaManagerId][areaCounter].bannerSpriteName = mInfos[tempAreaManagerId].stageSpriteName.areaBanner;
                            mAreaBannerInfos[tempAreaManagerId][areaCounter].bannerOnSpriteName = mInfos[tempAreaManagerId].stageSpriteName.areaOnBanner;
                            mAreaBannerInfos[tempAreaManagerId][areaCounter].bannerSmallSpriteName = mInfos[tempAreaManagerId].stageSpriteName.areaSmallBanner;

                            mAreaBannerInfos[tempAreaManagerId][areaCounter].emergencySpriteName = EmergencySpriteName.areaBanner;
                            mAreaBannerInfos[tempAreaManagerId][areaCounter].emergencyOnSpriteName = EmergencySpriteName.areaOnBanner;
                            mAreaBannerInfos[tempAreaManagerId][areaCounter].emergencySmallSpriteName = EmergencySpriteName.areaSmallBanner;

                            // Keeps the file name up to its first dot, so "bg_forest.png" becomes
                            // "bg_forest". A name without a dot makes IndexOf return -1, and
                            // Substring throws.
                            string backgroundImg = area.background_img.Substring(0, area.background_img.IndexOf("."));
                            mAreaBannerInfos[tempAreaManagerId][areaCounter].backgroundImg = backgroundImg;
                            mAreaBannerInfos[tempAreaManagerId][areaCounter].openDateTime = area.open_datetime;
                            mAreaBannerInfos[tempAreaManagerId][areaCounter].closeDateTime = area.close_datetime;
                            mAreaBannerInfos[tempAreaManagerId][areaCounter].isMoveEmergency = true;
                            mAreaBannerInfos[tempAreaManagerId][areaCounter].recommendRank = area.recommend_rank;

                            if (area.campaign_info != null) {
                                // GetCampaignName returns null for an unknown campaign id, which
                                // leaves campaignName null.
                                mAreaBannerInfos[tempAreaManagerId][areaCounter].campaignName = GetCampaignName(area.campaign_info.campaign_id, area.campaign_info.campaign_value);

                                // Only the campaign whose id equals CampaignStaminaId (default 2)
                                // also stores its raw value as stamina.
                                if (CampaignStaminaId == area.campaign_info.campaign_id) {
                                    mAreaBannerInfos[tempAreaManagerId][areaCounter].campaignStamina = area.campaign_info.campaign_value;
                                }
                            }

                            if (area.map_area_info != null) {
                                var mapAreaInfo = area.map_area_info;
                                mAreaBannerInfos[tempAreaManagerId][areaCounter].chapter = mapAreaInfo.chapter;
                                mAreaBannerInfos[tempAreaManagerId][areaCounter].area = mapAreaInfo.prefecture_name;

                                // A later area with the same map area id overwrites the earlier
                                // entry.
                                areaDic[mapAreaInfo.area_id] = new UnityEngine.Vector2(areaCounter, tempAreaManagerId);

                                parts[areaCounter].areaManagerId = mAreaBannerInfos[tempAreaManagerId][areaCounter].areaManagerId;
                                parts[areaCounter].area = mapAreaInfo.prefecture_name;
                                parts[areaCounter].chapter = mapAreaInfo.chapter;
                                parts[areaCounter].title = area.area_name;
                                parts[areaCounter].recommendRank = area.recommend_rank;

                                // clear_flg 0 means the area is not cleared yet, and that part
                                // gets the current color.
                                if (area.clear_flg == 0) {
                                    parts[areaCounter].SetCurrentColor();
                                }
                                if (area.campaign_info != null && CampaignStaminaId == area.campaign_info.campaign_id) {
                                    parts[areaCounter].campaignStamina = area.campaign_info.campaign_value;
                                }
                                ++counter;
                            }

                            // Only non-story categories are time limited: shown between open and
                            // close time. Open and close time are both checked against server
                            // time.
                            if (0 < tempAreaManagerId) {
                                // Example: opened an hour ago and closing tomorrow gives visible;
                                // not yet open gives false; a close time equal to now still counts
                                // as visible.
                                TimeSpan open = WebAPI.Time.Now - mAreaBannerInfos[tempAreaManagerId][areaCounter].openDateTime;
                                if (0 <= open.TotalMilliseconds) {
                                    TimeSpan closed = mAreaBannerInfos[tempAreaManagerId][areaCounter].closeDateTime - WebAPI.Time.Now;
                                    mAreaBannerInfos[tempAreaManagerId][areaCounter].isVisible = (0 <= closed.TotalMilliseconds);
                                }
                                else {
                                    mAreaBannerInfos[tempAreaManagerId][areaCounter].isVisible = false;
                                }
                            }
                            else {
                                mAreaBannerInfos[tempAreaManagerId][areaCounter].isVisible = true;
                            }

                            mAreaBannerInfos[tempAreaManagerId][areaCounter].title = area.area_name;
                            mAreaBannerInfos[tempAreaManagerId][areaCounter].category = (Category)tempAreaManagerId;
                            areaCounter++;
                        }
                        // Only the story category reads the response-wide vampire_call_flg.
                        // VampireMakie is grayed unless the flag is 1.
                        if (tempAreaManagerId == 0) {
                            mIsStoryVampireMakieEnable = (Scene.context.userAreaListResponse.vampire_call_flg == 1);
                            VampireMakie.SetGray(!mIsStoryVampireMakieEnable);
                        }
                    }
                }

#region Defensea Area Check Mecanim
                // Defense areas attach to banners already built above through areaDic. A defense
                // area whose map area id was never seen raises KeyNotFoundException.
                var defenseAreas = userAreaList.defense_area;
                if (defenseAreas != null) {
                    foreach (var areaManagerId in defenseAreas.Keys) {
                        var defenseArea = defenseAreas[areaManagerId];

                        if (defenseArea.map_area_info != null) {
                            isDefense = true;

                            var parts		= Map.parts;
                            int defenseAreaManagerId	= Int32.Parse(areaManagerId);
                            // x is the banner index and y the category index, matching how the
                            // entry was stored in areaDic.
                            UnityEngine.Vector2 setXY = areaDic[defenseArea.map_area_info.area_id];
                            int x = (int)setXY.x;
                            int y = (int)setXY.y;

                            mAreaBannerInfos[y][x].defenseAreaManagerId = defenseAreaManagerId;
                            mAreaBannerInfos[y][x].defenseStartDate = defenseArea.defense_start_date;
                            mAreaBannerInfos[y][x].defenseEndDate = defenseArea.defense_end_date;
                            mAreaBannerInfos[y][x].recoverEndDate = defenseArea.recover_end_date;
                            // The defense end date replaces the close time that was set from the
                            // area itself.
                            mAreaBannerInfos[y][x].closeDateTime = defenseArea.defense_end_date;
                            mAreaBannerInfos[y][x].isEmergency = true;
                            mAreaBannerInfos[y][x].emergencyTitle = defenseArea.name;
                            mAreaBannerInfos[y][x].isEmergencyNew = (defenseArea.new_flg == 1 || defenseArea.new_flg == 2);
                            mAreaBannerInfos[y][x].emergencyQuestCount = defenseArea.quest_count;
                            mAreaBannerInfos[y][x].emergencyClearedQuestCount = defenseArea.cleared_quest_count;
                            mAreaBannerInfos[y][x].releaseCost = defenseArea.release_cost;
                            mAreaBannerInfos[y][x].emergencyRecommendRank = defenseArea.recommend_rank;
                            parts[x].emergencyRecommendRank = defenseArea.recommend_rank;

                            if (defenseArea.campaign_info != null) {
                                mAreaBannerInfos[y][x].emergencyCampaignName = GetCampaignName(defenseArea.campaign_info.campaign_id, defenseArea.campaign_info.campaign_value);

                                if (CampaignStaminaId == defenseArea.campaign_info.campaign_id) {
                                    mAreaBannerInfos[y][x].emergencyCampaignStamina = defenseArea.campaign_info.campaign_value;
                                    parts[x].emergencyCampaignStamina = defenseArea.campaign_info.campaign_value;
                                }
                            }

                            mAreaBannerInfos[y][x].emergencyArea = defenseArea.map_area_info.prefecture_name;
                            parts[x].emergencyArea = defenseArea.map_area_info.prefecture_name;

                            string backgroundImg = defenseArea.background_img.Substring(0, defenseArea.background_img.IndexOf("."));
                            mAreaBannerInfos[y][x].emergencyBackgroundImage = backgroundImg;

                            parts[x].defenseAreaManagerId = defenseAreaManagerId;
                            parts[x].emergencyTitle = defenseArea.name;
                            parts[x].releaseCost = defenseArea.release_cost;
                            // enemy_type is shifted down by one when cast to
                            // QuestMapParts.EnemyType, so server value 1 becomes enum value 0.
                            parts[x].SetDefenseDate(defenseArea.defense_start_date, 
                                                    defenseArea.defense_end_date, 
                                                    defenseArea.recover_end_date, 
                                                    (QuestMapParts.EnemyType)defenseArea.enemy_type - 1);
                        }
                    }
                }
#endregion

                // Runs once per area_type key, after that key's areas are merged into the shared
                // arrays. A category with no banners has its wheel hidden; each other wheel starts
                // at index 0, and only the current category's wheel is drawn.
                for (int i = 0; i < mInfos.Length; ++i) {
                    if (mAreaBannerInfos[i] == null) {
                        mInfos[i].scrollWheel.SetIsDraw(false);
                        continue;
                    }
                    mInfos[i].scrollWheel.Init(mAreaBannerInfos[i], 0);

                    bool isDraw = (i == (int)mCategory);
                    mInfos[i].scrollWheel.SetIsDraw(isDraw);
                }
                // counter covers only the areas of the current area_type key.
                Map.SetOpenQuestNumber(counter);
            }
        }

        // The voice line plays only after the tutorial's end comment is done; any defense area
        // picks the other line.
        if (TutorialController.IsFinished(TutorialFlag.EndComment)) {
            if (isDefense) {
                SoundManager.Play(SystemVoiceID.v_007_004_001);
            }
            else {
                SoundManager.Play(SystemVoiceID.v_006_004_001);
            }
        }

        CommonUI.Instance.Footer.SetDefenseAlert(isDefense);

        // This broadcast is needed because SetClickEvent returns early for the category already in
        // mCategory. Without it, an initial story selection would never be sent.
        if (ReceiveClickEvents != null) {
            foreach (GameObject receiveClickEvent in ReceiveClickEvents) {
                receiveClickEvent.SendMessage(ClickEventFunction, mCategory);
            }
        }
        // The story target is set first so that InitClickStory can move the story wheel to it.
        SetInitTarget(Category.StoryQuest, tempInitNumbers);

        // A positive context area id overrides the saved prefs: the category where it was found
        // opens and targets that banner. If it was not found, setCategory and setNumber stay 0, so
        // story opens at banner 0.
        if (0 < Scene.context.areaManagerId) {
            if (setCategory == 0) {
                InitClickStory(true);
                mInfos[(int)mCategory].scrollWheel.InitTarget(setNumber);
                InitNotice();
                // Only the story branch applies the saved event target. In the event branch, the
                // event wheel keeps setNumber.
                SetInitTarget(Category.EventQuest, tempInitNumbers);
            }
            else {
                InitClickEvent(true);
                mInfos[(int)mCategory].scrollWheel.InitTarget(setNumber);
            }
        }
        else {
            // With no context area, the saved category picks the tab. A missing or unreadable
            // entry leaves category at StoryQuest, because a failed unpack never assigns it.
            Category category = Category.StoryQuest;
            var byteCategories = Prefs.Load(INIT_CATEGORY_KEY);
            if (byteCategories != null) {
                try {
                    MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
                    category = packer.Unpack<QuestEventButton.Category>(byteCategories);
                }
                catch (Exception) {
                    Prefs.Delete(INIT_CATEGORY_KEY);
                }
            }

            if (byteCategories != null
                && category == Category.EventQuest) {
                InitClickEvent(true);
            }
            else {
                InitClickStory(true);
                InitNotice();
            }
            SetInitTarget(Category.EventQuest, tempInitNumbers);
        }
    }

    private void Awake()
    {
        // The sprite stays hidden until OnInit enables it.
        mSprite = GetComponent<UISprite>();
        mSprite.enabled = false;

        // One Info per enum value, stored at the enum's int value.
        int arrayLength = Enum.GetNames(typeof(Category)).Length;
        mInfos = new Info[arrayLength];
        mInfos[(int)Category.StoryQuest] = StoryQuestInfo;
        mInfos[(int)Category.EventQuest] = EventQuestInfo;
    }

	// Use this for initialization
	void Start ()
    {
        // The wheels stay inactive until OnInit turns them on.
        StoryQuestInfo.scrollWheel.gameObject.SetActive(false);
        EventQuestInfo.scrollWheel.gameObject.SetActive(false);
	}

    /// <summary>
    /// Does nothing if the category got no banners, since its array is null.
    /// </summary>
    private void SetInitTarget(Category category, int[] initNumbers)
    {
        if (mAreaBannerInfos[(int)category] == null) {
            return;
        }
        // Targets the saved index when one was found, otherwise the last banner. For example, 5
        // banners with no saved entry target index 4.
        int number = mAreaBannerInfos[(int)category].Length-1;
        if (0 <= initNumbers[(int)category]) {
            number = initNumbers[(int)category];
        }
        mInfos[(int)category].scrollWheel.InitTarget(number);
    }

    /// <summary>
    /// Clearing mIsInitStory stops later story clicks from calling Notice.Init again through
    /// InitClickStory.
    /// </summary>
    private void InitNotice()
    {
        Notice.Init();
        mIsInitStory = false;
    }

    /// <summary>
    /// isInit true marks a call made from OnInit and suppresses the click sound in SetClickEvent.
    /// </summary>
    private void InitClickStory(bool isInit = false)
    {
        if (mIsInitStory) {
            InitNotice();
        }
        // The story button's collider decides the path. When enabled, the screen switches to story
        // and the story button is locked; when disabled, the event button is enabled but its
        // collider is turned off.
        if (StoryButton.GetComponent<Collider>().enabled) {
            SetClickEvent(Category.StoryQuest, isInit);
            StoryButton.isEnabled = false;
            EventButton.isEnabled = true;
        }
        else {
            EventButton.isEnabled = true;
            EventButton.GetComponent<Collider>().enabled = false;
        }

        VampireMakie.SetGray(!mIsStoryVampireMakieEnable);
        VampireMakie.gameObject.SetActive(true);
        RankingButton.SetActive(true);

        // Moves the story wheel to its target even when no switch took place.
        mInfos[(int)Category.StoryQuest].scrollWheel.MoveTargetNow();
    }

    /// <summary>
    /// Unlike the story path, this always attempts the switch and always hides the vampire and
    /// ranking controls.
    /// </summary>
    private void InitClickEvent(bool isInit = false)
    {
        SetClickEvent(Category.EventQuest, isInit);
        StoryButton.isEnabled = true;
        EventButton.isEnabled = false;

        VampireMakie.gameObject.SetActive(false);
        RankingButton.SetActive(false);
    }

    /// <summary>
    /// The click sound plays even when the switch is then skipped, because the category is already
    /// current or has no banners.
    /// </summary>
    private void SetClickEvent(Category category, bool isInit=false)
    {
        if (!isInit) {
            SoundManager.Play(SoundID.SE_0015);
        }
        if (mCategory == category) {
            return;
        }
        if (mAreaBannerInfos[(int)category] == null) {
            return;
        }

        // Hides the old category's wheel, so this must come before mCategory is reassigned.
        mInfos[(int)mCategory].scrollWheel.SetIsDraw(false);
        mCategory = category;
        mInfos[(int)mCategory].scrollWheel.SetIsDraw(true);
        if (ReceiveClickEvents != null) {
            foreach (GameObject receiveClickEvent in ReceiveClickEvents) {
                receiveClickEvent.SendMessage(ClickEventFunction, mCategory);
            }
        }

        return;
    }

    [SerializeField]
    private QuestMap Map;
    /// <summary>
    /// Method name sent through SendMessage to each ReceiveClickEvents object, with the current
    /// Category as the argument.
    /// </summary>
    [SerializeField]
    private string ClickEventFunction	   = "OnClickEvent";
    [SerializeField]
    private string[] AttributeNames;
    [SerializeField]
    private string EmergencyTitle;
    [SerializeField]
    private StageSpriteName EmergencySpriteName;
    [SerializeField]
    private Info StoryQuestInfo;
    [SerializeField]
    private Info EventQuestInfo;
    [SerializeField]
    private QuestFlashing Flashing;
    [SerializeField]
    private QuestScene Scene;
    [SerializeField]
    private QuestVampireMakie VampireMakie;
    [SerializeField]
    private GameObject RankingButton;
    [SerializeField]
    private GameObject[] ReceiveClickEvents;
    /// <summary>
    /// Goes between titleRight and the area title in story titles.
    /// </summary>
    [SerializeField]
    private string TitleSpace = "  ";
    [SerializeField]
    private GameObject MessageDialogPrefab;
    [SerializeField]
    private string ExpirationCaption;
    [SerializeField]
    private string ExpirationMessage;
    [SerializeField]
    private UIButton StoryButton;
    [SerializeField]
    private UIButton EventButton;
    /// <summary>
    /// Prefs key for the MsgPack-packed int[] of the last area manager id per category, read in
    /// OnInit.
    /// </summary>
    public const string INIT_NUMBER_KEY = "quest_number_key";
    /// <summary>
    /// Prefs key for the MsgPack-packed last Category; OnInit reads it only when the context's area
    /// manager id is not positive.
    /// </summary>
    public const string INIT_CATEGORY_KEY = "quest_category_key";

    [SerializeField]
    private QuestNotice Notice;
    [SerializeField]
    private QuestTutorialController QuestTutorialController;
	
    /// <summary>
    /// Indexed by campaign id; entry 0 is never used, because id 0 returns null. Each entry is a
    /// format string that receives the multiplier text as argument 0.
    /// </summary>
    [SerializeField]
    private string[] CampaignNames = null;
    
	[SerializeField]
    private int CampaignStaminaId = 2;
	
    /// <summary>
    /// True until the first InitNotice call.
    /// </summary>
    private bool mIsInitStory = true;
    /// <summary>
    /// The outer index is the category and the inner index the banner; an inner array stays null
    /// for a category with no areas.
    /// </summary>
    private QuestAreaBanner.Info[][] mAreaBannerInfos;

    private Info[] mInfos;

    private Category mCategory;
    private UISprite mSprite;

    /// <summary>
    /// Set from vampire_call_flg in OnInit and applied again on every story click.
    /// </summary>
    private bool mIsStoryVampireMakieEnable;
}
