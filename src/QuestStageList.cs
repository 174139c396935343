/*
 * Drives a quest stage list screen. SetInfo stores a chapter's Info, fills labels and sprites,
 * shows emergency elements for story chapters in Defense or Recover, and picks the highest
 * difficulty that has banners. SetDifficulty marks the chosen tab, writes the recommended rank and
 * rebuilds the banners through SetScrollView. Awake must run before either method, because it
 * caches the title label, level pattern, default rate colour, tab components, disabled sprites and
 * panel clip region that they read. The first banner build records the panel's base position, and
 * later builds reset the panel to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Data.Gen;


public class QuestStageList : MonoBehaviour
{
	[SerializeField]
	private UILabel Area;

	[SerializeField]
	private QuestEventButton EventButton;

	[SerializeField]
	private UISprite Title;

	[SerializeField]
	private UILabel TitleText;

	[SerializeField]
	private UILabel Level;

	[SerializeField]
	private UILabel UsuallyAchievementRate;

	[SerializeField]
	private UILabel SeverityAchievementRate;

	[SerializeField]
	private UILabel DemonAchievementRate;

	[SerializeField]
	private UIButton UsuallyButton;

	[SerializeField]
	private UIButton SeverityButton;

	[SerializeField]
	private UIButton DemonButton;

	[SerializeField]
	private string AchievementRateName;

	[SerializeField]
	private string PercentName;

	[SerializeField]
	private QuestScrollView QuestScrollView;

	[SerializeField]
	private GameObject Quest;

	[SerializeField]
	private QuestConfirm Confirm;

	[SerializeField]
	private GameObject QuestBannerPrefab;

	[SerializeField]
	private GameObject Tab;

	[SerializeField]
	private Color PerfectAchievementColor;

	[SerializeField]
	private QuestScene Scene;

	[SerializeField]
	private GameObject Request;

	[SerializeField]
	private UISprite TopBackground;

	[SerializeField]
	private GameObject Block;

	[SerializeField]
	private QuestCharacterOverDialog CharacterOverDialogPrefab;
    
	[SerializeField]
	private string[] LimitContents;

	[SerializeField]
	private string[] AttributeNames;

	[SerializeField]
	private string[] CharacterNames;

	[SerializeField]
	private string[] RarityNames;

	[SerializeField]
	private string[] ClassNames;

	[SerializeField]
	private GameObject Emergency;

	[SerializeField]
	private QuestRequestButton RequestButton;

	[SerializeField]
	private GameObject TitleFrame;

	/// <summary>
	/// Added to each banner widget's existing depth, together with i times
	/// QuestBannerDepthInterval. For example, a widget at depth 5 in banner 2 ends at 5 + 700 +
	/// 2*100 = 905, so later banners draw above earlier ones.
	/// </summary>
	[SerializeField]
	private int QuestBannerBaseDepth = 700;

	[SerializeField]
	private int QuestBannerDepthInterval = 100;

	[SerializeField]
	private string QuestBannerBaseName = "QuestBanner";

	/// <summary>
	/// Scrolling is enabled only when the banner count is greater than this, so 7 banners stay
	/// fixed and 8 scroll.
	/// </summary>
	[SerializeField]
	private int ScrollNumber = 7;

	/// <summary>
	/// Rates below this use the label's default colour; a rate of 100 or more uses
	/// PerfectAchievementColor.
	/// </summary>
	[SerializeField]
	private int PerfectAchievementNumber = 100;

	/// <summary>
	/// Replace only the y and w of the cached base clip region for Defense chapters; Recover
	/// chapters use the next pair.
	/// </summary>
	[SerializeField]
	private int DefenseClippingY = -5;

	[SerializeField]
	private int DefenseClippingW = 470;

	[SerializeField]
	private int RecoverClippingY = -5;

	[SerializeField]
	private int RecoverClippingW = 470;

	/// <summary>
	/// Copied into mEmergencyOffsetY before the first banner build and used to shift the panel
	/// vertically for emergencies.
	/// </summary>
	[SerializeField]
	private int DifficultyOffsetY = 80;

	[SerializeField]
	private float EmergencyLevelY = 250;

	[SerializeField]
	private int emergencyOffsetX = 110;


	/// <summary>
	/// Values 0 to 2 index mDifficultyTabs and mDisabledSprites; GetDifficulty returns them
	/// 1-based.
	/// </summary>
	public enum Difficulty
	{
		Usually,
		Severity,
		Demon
	}

	public enum State
	{
		Normal,
		Defense,
		Recover
	}

	/// <summary>
	/// The three banner lists must not be null, since SetInfo and SetDifficulty read Count and call
	/// ToArray on them.
	/// </summary>
	public struct Info
	{
		public string area;

		public string title;

		public int usuallyAchievementRate;

		public int severityAchievementRate;

		public int demonAchievementRate;

		public int usuallyRecommendRank;

		public int severityRecommendRank;

		public int demonRecommendRank;

		public List<QuestBanner.Info> usuallyBannerInfos;

		public List<QuestBanner.Info> severityBannerInfos;

		public List<QuestBanner.Info> demonBannerInfos;

		public bool isActiveTab;

		public int areaManagerId;

		public int defenseAreaId;

		public int chapterNo;

		public int releaseCost;

		public string questName;

		public string topBackgroundSpriteName;

		public string listBoxSpriteName;

		public string listBoxOnSpriteName;

		public string titleSpriteName;

		public Color effectColor;

		public Color titleEffectColor;

		public QuestEventButton.Category category;

		public DateTime closeDateTime;

		public DateTime defenseEndDate;

		public State state;
	}

	private UILabel mTitleLabel;

	/// <summary>
	/// Taken from the Level label's initial text and used as a string.Format pattern, with the
	/// recommended rank as argument 0.
	/// </summary>
	private string mLevelName;

	private Info mInfo;
    
	private Color mDefaultAchievementColor;
    
	private QuestDifficultyTab[] mDifficultyTabs;

	/// <summary>
	/// The tabs' original disabled sprites. Needed because the selected tab's disabledSprite is
	/// overwritten with its pressed sprite, and the other tabs must get theirs back.
	/// </summary>
	private string[] mDisabledSprites;

	private QuestBanner[] mQuestBanners;

	private UIPanel mPanel;

	private Vector4 mBaseClipRegion;

	private Vector3 mBaseLocalPosition;

	/// <summary>
	/// False until SetScrollView first builds banners; decides whether the panel position is
	/// recorded or restored.
	/// </summary>
	private bool mIsSetScrollView;

	private float mEmergencyOffsetY;

	private float mLevelDefaultY;

	private Difficulty mDifficulty;

	private float mInitTitleX;
    

	public GameObject block
	{
		get { return Block; }
	}

	public QuestCharacterOverDialog characterOverDialog
	{
		get { return CharacterOverDialogPrefab; }
	}

	public Info info
	{
		get { return mInfo; }
	}

	public QuestEventButton eventButton
	{
		get { return EventButton; }
	}

	/// <summary>
	/// Valid only after Awake has filled mDifficultyTabs.
	/// </summary>
	public string difficultyName
	{
		get { return mDifficultyTabs[(int)mDifficulty].difficultyName; }
	}

	public GameObject titleFrame{
		get { return TitleFrame; }
	}
    
	/// <summary>
	/// Indices at or beyond the array length give an empty string; the next three lookups follow
	/// the same rule.
	/// </summary>
	public string GetLimitContent(int condId)
	{
		if(condId >= LimitContents.Length)
		{
			return string.Empty;
		}
		return LimitContents[condId];
	}

	public string GetAttributeName(int condParam)
	{
		if(condParam >= AttributeNames.Length)
		{
			return string.Empty;
		}
		return AttributeNames[condParam];        
	}

	public string GetCharacterName(int condParam)
	{
		if(condParam >= CharacterNames.Length)
		{
			return string.Empty;
		}
		return CharacterNames[condParam];
	}

	public string GetRarityName(int condParam)
	{
		if(condParam >= RarityNames.Length)
		{
			return string.Empty;
		}
		return RarityNames[condParam];
	}

	/// <summary>
	/// Looks up the MstGrade master record keyed by the number's decimal text and returns its
	/// mgr_name.
	/// </summary>
	public string GetClassName(int condParam)
	{
        return MasterData.Get<MstGrade>(condParam.ToString()).mgr_name;
	}


	public void SetInfo(Info info)
	{
		// Stored first because GetIsEmergency, SetDifficulty and SetScrollView all read mInfo.
		mInfo = info;
		EventButton.questTutorialController.SetNextEvent();   
        
		RequestButton.Init(mInfo.releaseCost);
        
		bool isEmergency = GetIsEmergency();

		if(string.IsNullOrEmpty(mInfo.area))
		{
			Area.gameObject.SetActive(false);
		} 
		else 
		{
			Area.gameObject.SetActive(true);
			Area.text = mInfo.area;
		}

		// Adjusted in both branches and written back after them, so the Level label moves only
		// once.
		Vector3 levelPos = Level.transform.localPosition;
		if(isEmergency)
		{
			levelPos.y = EmergencyLevelY;
			// Only Defense shifts the title right by emergencyOffsetX and shows the Emergency
			// marker; Recover keeps the title at its Awake x.
			if(mInfo.state == State.Defense)
			{
				mTitleLabel.transform.localPosition = new Vector3(mInitTitleX + emergencyOffsetX, mTitleLabel.transform.localPosition.y, mTitleLabel.transform.localPosition.z);
				Emergency.SetActive(true);
			}
			else
			{
				mTitleLabel.transform.localPosition = new Vector3(mInitTitleX, mTitleLabel.transform.localPosition.y, mTitleLabel.transform.localPosition.z);
				Emergency.SetActive(false);
			}

			mTitleLabel.text = mInfo.title;

			Request.SetActive(true); 
		}
		else
		{
				mTitleLabel.transform.localPosition = new Vector3(mInitTitleX, mTitleLabel.transform.localPosition.y, mTitleLabel.transform.localPosition.z);
				levelPos.y = mLevelDefaultY;
				Request.SetActive(false);
				mTitleLabel.text = mInfo.title;
				Emergency.SetActive(false);
		} 

		Level.transform.localPosition = levelPos;
			
		Title.spriteName = mInfo.titleSpriteName;

		TopBackground.spriteName = mInfo.topBackgroundSpriteName;
		TitleText.effectColor = mInfo.titleEffectColor;


		// A rate of 100 shows in the perfect colour, while a rate of 99 keeps the default colour.
		SetAchievementRate(UsuallyAchievementRate, mInfo.usuallyAchievementRate);
		SetAchievementRate(SeverityAchievementRate, mInfo.severityAchievementRate);
		SetAchievementRate(DemonAchievementRate, mInfo.demonAchievementRate);

		// These enabled states decide the default tab below. For example, banners for Usually and
		// Severity but none for Demon select Severity.
		SetDisabledButton(UsuallyButton, mInfo.usuallyBannerInfos);
		SetDisabledButton(SeverityButton, mInfo.severityBannerInfos);
		SetDisabledButton(DemonButton, mInfo.demonBannerInfos);
        Debug.Log("SeverityButton.isEnabled : " + SeverityButton.isEnabled);
		if(DemonButton.isEnabled)
		{
			SetDifficulty(Difficulty.Demon);
		}
		else if(SeverityButton.isEnabled)
		{
			SetDifficulty(Difficulty.Severity);
		}
		else
		{
			SetDifficulty(Difficulty.Usually);
		}

		// Difficulty tabs are hidden during an emergency; SetDifficulty also hides the three
		// buttons then.
		Tab.SetActive(!isEmergency);
	}

	/// <summary>
	/// Resets all three buttons to enabled, then disables the selected one so that it shows its
	/// disabled sprite, which is set to its pressed look. Higher tabs are enabled only when their
	/// banner list is non-empty, and lower tabs always are.
	/// </summary>
	public void SetDifficulty(Difficulty difficulty)
	{
		mDifficulty = difficulty;

		bool isEmergency = GetIsEmergency();

		DemonButton.gameObject.SetActive(!isEmergency);
		SeverityButton.gameObject.SetActive(!isEmergency);
		UsuallyButton.gameObject.SetActive(!isEmergency);
		DemonButton.isEnabled = true;
		SeverityButton.isEnabled = true;
		UsuallyButton.isEnabled = true;

		switch(difficulty)
		{
		case Difficulty.Demon:
			DemonButton.disabledSprite = DemonButton.pressedSprite;
			SeverityButton.disabledSprite = mDisabledSprites[(int)Difficulty.Severity];
			UsuallyButton.disabledSprite = mDisabledSprites[(int)Difficulty.Usually];
			Level.text = string.Format(mLevelName, mInfo.demonRecommendRank);
			DemonButton.isEnabled = false;
			SeverityButton.isEnabled = true;
			UsuallyButton.isEnabled = true;
			// List.ToArray hands SetScrollView a new array, whose elements it fills in before
			// passing them to the banners.
			SetScrollView(mInfo.demonBannerInfos.ToArray());
			break;
            
		case Difficulty.Severity:
			DemonButton.disabledSprite = mDisabledSprites[(int)Difficulty.Demon];
			SeverityButton.disabledSprite = SeverityButton.pressedSprite;
			UsuallyButton.disabledSprite = mDisabledSprites[(int)Difficulty.Usually];
			Level.text = string.Format(mLevelName, mInfo.severityRecommendRank);
			SeverityButton.isEnabled = false;
			DemonButton.isEnabled = (mInfo.demonBannerInfos.Count == 0) ? false : true;
			UsuallyButton.isEnabled = true;
			SetScrollView(mInfo.severityBannerInfos.ToArray());
			break;
            
		case Difficulty.Usually:
			DemonButton.disabledSprite = mDisabledSprites[(int)Difficulty.Demon];
			SeverityButton.disabledSprite = mDisabledSprites[(int)Difficulty.Severity];
			UsuallyButton.disabledSprite = UsuallyButton.pressedSprite;
			Level.text = string.Format(mLevelName, mInfo.usuallyRecommendRank);
			UsuallyButton.isEnabled = false;
			DemonButton.isEnabled = (mInfo.demonBannerInfos.Count == 0) ? false : true;
			SeverityButton.isEnabled = (mInfo.severityBannerInfos.Count == 0) ? false : true;
			SetScrollView(mInfo.usuallyBannerInfos.ToArray());
			break;
		}

	}
    
	/// <summary>
	/// True only for a story chapter in the Recover state.
	/// </summary>
	public bool GetStruggle()
	{
		if(mInfo.category == QuestEventButton.Category.StoryQuest && mInfo.state == State.Recover)
		{
			return true;
		}
		
		return false;
	}

	public bool GetIsDefense()
	{
		if(mInfo.category == QuestEventButton.Category.StoryQuest && mInfo.state == State.Defense)
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Only the story category can be in an emergency. Other categories return false in any state.
	/// </summary>
	public bool GetIsEmergency()
	{
		if(mInfo.category != QuestEventButton.Category.StoryQuest)
		{
			return false;
		}

		if(mInfo.state == State.Defense || mInfo.state == State.Recover)
		{
			return true;
		}
				
		return false;
	}

	public int GetDifficulty()
	{
		// One-based: Usually gives 1 and Demon gives 3.
		return (int)mDifficulty+1;
	}

	/// <summary>
	/// Captures the layout values that SetInfo restores, such as title x, level y and the default
	/// rate colour, before anything changes them.
	/// </summary>
	void Awake()
	{
		mTitleLabel = Title.GetComponentInChildren<UILabel>();

		mLevelName = Level.text;

		mDefaultAchievementColor = UsuallyAchievementRate.color;

		mInitTitleX = mTitleLabel.transform.localPosition.x;

		mLevelDefaultY = Level.transform.localPosition.y;

		// Sizes the lookup arrays from the enum, giving three entries.
		int difficulties = System.Enum.GetNames(typeof(Difficulty)).Length;        
		mDifficultyTabs = new QuestDifficultyTab[difficulties];
		mDifficultyTabs[(int)Difficulty.Usually] = UsuallyButton.GetComponent<QuestDifficultyTab>();
		mDifficultyTabs[(int)Difficulty.Severity] = SeverityButton.GetComponent<QuestDifficultyTab>();
		mDifficultyTabs[(int)Difficulty.Demon] = DemonButton.GetComponent<QuestDifficultyTab>();
        
		mDisabledSprites = new string[difficulties];
		mDisabledSprites[(int)Difficulty.Usually] = UsuallyButton.disabledSprite;
		mDisabledSprites[(int)Difficulty.Severity] = SeverityButton.disabledSprite;
		mDisabledSprites[(int)Difficulty.Demon] = DemonButton.disabledSprite;

		mPanel = QuestScrollView.GetComponent<UIPanel>();
		// Kept unmodified so each banner build can start from it and override only y and w.
		mBaseClipRegion = mPanel.baseClipRegion;
	}

	void Start()
	{
		// Hides the list after Awake has cached its values.
		gameObject.SetActive(false);
	}

	private void SetDisabledButton(UIButton button, List<QuestBanner.Info> bannerInfos)
	{
		button.isEnabled = (bannerInfos.Count == 0) ? false : true;
	}
    
	private void SetAchievementRate(UILabel label, int achivementRate)
	{
		// A rate of 85 gives AchievementRateName, then "85", then PercentName.
		label.text = AchievementRateName + achivementRate + PercentName;
		label.color = (achivementRate < PerfectAchievementNumber) ? mDefaultAchievementColor : PerfectAchievementColor;
	}

	/// <summary>
	/// Sets the scroll view.
	/// </summary>
	/// <param name="bannerInfos">Banner infos.</param>
	private void SetScrollView(QuestBanner.Info[] bannerInfos)
	{
		// Old banners are always deleted, even when the new array is empty. In that case nothing
		// else changes, so the clip region, position and scroll state stay as before.
		UIScrollView scrollView = QuestScrollView.GetComponent<UIScrollView>();
        
		this.QuestScrollView.Delete();

		// QuestBannerをつくる
		if(bannerInfos.Length > 0)
		{
			// The offset is captured only before the first build, so changes to DifficultyOffsetY
			// after that have no effect.
			if(!mIsSetScrollView)
			{
				mEmergencyOffsetY = DifficultyOffsetY;
			}
            
			// Story chapters in Defense or Recover get their own clip height; all other chapters
			// go back to the base region.
			if(mInfo.category == QuestEventButton.Category.StoryQuest && mInfo.state == State.Defense)
			{
				Vector4 region = mBaseClipRegion;
				region.y = DefenseClippingY;
				region.w = DefenseClippingW;
				mPanel.baseClipRegion = region;
			}
			else if(mInfo.category == QuestEventButton.Category.StoryQuest && mInfo.state == State.Recover)
			{
				Vector4 region = mBaseClipRegion;
				region.y = RecoverClippingY;
				region.w = RecoverClippingW;
				mPanel.baseClipRegion = region;
			}
			else
			{
				mPanel.baseClipRegion = mBaseClipRegion;
			}   

			
				// ここでバナーを作る
				GameObject[] instances = this.QuestScrollView.Create(QuestBannerPrefab, bannerInfos.Length);

                // The tutorial controller receives all new banner objects, with the first one
                // passed separately.
                EventButton.questTutorialController.SetBannerCollider(instances, instances[0]);
            
			mQuestBanners = new QuestBanner[instances.Length];

			for(int i=0; i<instances.Length; i++)
			{
                mQuestBanners[i] = instances[i].GetComponent<QuestBanner>();

				bannerInfos[i].listBoxSpriteName = mInfo.listBoxSpriteName;
				bannerInfos[i].listBoxOnSpriteName = mInfo.listBoxOnSpriteName;
				bannerInfos[i].effectColor = mInfo.effectColor;
				bannerInfos[i].confirm = Confirm;
				bannerInfos[i].quest = Quest;
				bannerInfos[i].stageList = this;
				mQuestBanners[i].gameObject.name = QuestBannerBaseName + i;

				// Timed display is off only for story chapters outside Defense and Recover.
				if(mInfo.category == QuestEventButton.Category.StoryQuest && !GetIsEmergency())
				{
					bannerInfos[i].isActiveTime = false;
				}
				else
				{
					bannerInfos[i].isActiveTime = true;
				}

				// Inactive children are included, so hidden widgets also get the depth offset.
				UIWidget[] widgets = instances[i].GetComponentsInChildren<UIWidget>(true);
				foreach(UIWidget widget in widgets)
				{
					widget.depth += QuestBannerBaseDepth + (i*QuestBannerDepthInterval);
				}
                
                mQuestBanners[i].SetInfo(bannerInfos[i]);                
            }

			// Later builds return the panel to the recorded base and add the offset back for
			// emergencies. The clip offset y is set to the negative of the panel y, which keeps
			// the visible area fixed while the panel moves. For example, with a base of -80 and an
			// offset of 80, an emergency puts the panel at 0 with clip offset 0, and a normal
			// chapter puts it at -80 with clip offset 80.
			if(mIsSetScrollView)
			{
				mPanel.transform.localPosition = mBaseLocalPosition;

				if(GetIsEmergency())
				{
					Vector3 temp = mPanel.transform.localPosition;
					temp.y += mEmergencyOffsetY;
					mPanel.transform.localPosition = temp;
				}

				Vector2 co = mPanel.clipOffset;
				co.y = -mPanel.transform.localPosition.y;
				mPanel.clipOffset = co;
			}
			else
			{
				// On the first build the panel is left where it is. If it opens in an emergency,
				// the offset is subtracted from the recorded base, so later rebuilds can add it
				// back.
				mBaseLocalPosition = mPanel.transform.localPosition;

				if(GetIsEmergency())
				{
					mBaseLocalPosition.y -= mEmergencyOffsetY;
				}

				mIsSetScrollView = true;
			}

			scrollView.enabled = (bannerInfos.Length > ScrollNumber) ? true : false;

		}
    }
}
