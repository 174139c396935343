/*
 * Drives one quest area banner. SetInfo stores an Info snapshot, sets the linked stage button's
 * emergency timing, then lays out the banner for the Normal, Defense or Recover state that the
 * button reports. Each frame, Update has the button recompute its state from the defense and
 * recover dates, rebuilds the layout only when that state changes, and refreshes the
 * remaining-time label. The three Set*State methods share the label, sprite and animator fields,
 * and IsCenter chooses between the full large-banner layout and the small one. SetAnimator and
 * OnEnable share mAnimatorName, so a re-enabled banner replays its last trigger.
 */
using UnityEngine;
using System;

/// <summary>クエストのエリアバナー</summary>
public class QuestAreaBanner : MonoBehaviour
{
	/// <summary>
	/// Snapshot of one area's display data. The plain fields drive the Normal layout, and the
	/// emergency-prefixed fields drive the Defense and Recover layouts.
	/// </summary>
	public struct Info
	{
		public int chapter;							// 章
		public string title;						// タイトル
		public string area;							// エリア
		public int questNumber;						// クエスト数
		public int level;							// 強さ
		public bool isNew;							// NEWマーク
		public bool isEmergency;					// 緊急クエストフラグ
		public int areaManagerId;					// エリアID
		public int defenseAreaManagerId;			// 防衛側のエリアID
		public int releaseCost;						// 解放必要コストG
		public string backgroundImg;                // 背景
		public string bannerSpriteName;				// バナーのスプライト名
		public string bannerOnSpriteName;			// バナーのしたへんスプライト名
		public string bannerSmallSpriteName;		// バナーのスプライト名
		public string emergencySpriteName;			// 緊急クエストバナーのスプライト名
		public string emergencyOnSpriteName;		// 緊急クエストバナーのしたへんスプライト名
		public string emergencySmallSpriteName;		// 緊急クエストバナーのスプライト名
		public int clearedQuestCount;				// クリアしたクエストの数
		public bool isVisible;						// バナーの表示フラグ
		public string emergencyTitle;				// 緊急クエストのタイトル
		public string emergencyBackgroundImage;		// 緊急クエストの背景
		public string campaignName;					// キャンペーン名
		public string emergencyCampaignName;		// 緊急クエストのキャンペーン名
		public int campaignStamina;					// キャンペーンの消費AP割引
		public int emergencyCampaignStamina;		// 緊急クエスト消費AP割引(上映会用)
		public int recommendRank;					// 推奨ランク
		public int emergencyRecommendRank;			// 緊急クエスト推奨ランク
		public bool isEmergencyNew;					// 緊急クエストのNEWマーク
		public int emergencyQuestCount;				// 緊急クエストのクエスト数
		public int emergencyClearedQuestCount;		// 緊急クエストクリアしたクエストの数
		public string emergencyArea;				// 緊急クエストのエリア
		public DateTime openDateTime;				// クエスト開始時間
		public DateTime closeDateTime;				// クエスト終了時間
		public DateTime defenseStartDate;			// 防衛開始時間
		public DateTime defenseEndDate;				// 防衛終了時間
		public DateTime recoverEndDate;             // 攻略終了時間
		public QuestEventButton.Category category;  // 所属カテゴリ
		/// <summary>
		/// Read only in SetInfo: true restarts the stage button's emergency processing, and false
		/// stops it at stopDateTime.
		/// </summary>
		public bool isMoveEmergency;				// 緊急クエストを動かすかどうか
		public DateTime stopDateTime;				// 緊急クエスト処理が止まっている時間
	}

	[SerializeField]
	private UILabel Title;										// タイトル
	[SerializeField]
	private UILabel Area;										// エリア
	[SerializeField]
	private GameObject New;										// NEW
	[SerializeField]
	private GameObject Clear;									// クリアアイコン
	[SerializeField]
	private UILabel	Campaign;									//キャンペーン名
	[SerializeField]
	private UILabel	QuestNumber;							    //クエストの数
	[SerializeField]
	private UILabel	TimeText;									//残り時間
	[SerializeField]
	private GameObject Raid;									// 防衛マーク
	[SerializeField]
	private string	ChaperLeft;									// チャプター左の文字
	[SerializeField]
	private string	ChaperRight;								// チャプター右の文字
	[SerializeField]
	private string	RemainingTimeName;							// 残り時間の名前
	[SerializeField]
	private string DayName;										// 日
	[SerializeField]
	private string HourName;									// 時間
	[SerializeField]
	private string MinuteName;									// 分
	[SerializeField]
	private string SecondName;									// 秒
	[SerializeField]
	private bool IsCenter;										// 中央に位置しているバナーかどうか
	[SerializeField]
	private QuestStageButton StageButton;						// クエスト選択ボタン
	/// <summary>
	/// Optional object shown and hidden together with TimeText in the Normal layout; each use is
	/// null-checked.
	/// </summary>
	[SerializeField]
	private GameObject Timelc;
	
	/// <summary>
	/// Working copy of the last Info passed to SetInfo. SetRecoverState overwrites its
	/// closeDateTime, so the info property can differ from what was passed in.
	/// </summary>
	private Info mInfo;
	/// <summary>
	/// Prefix text captured from the QuestNumber label in Awake, before any count is appended, so
	/// later layouts can rebuild the label as prefix plus count.
	/// </summary>
	private string mQuestNumberName;							//クエストの数の名前
	private UISprite mSprite;
	private UIButton mButton;
	private Animator mAnimator;
	/// <summary>
	/// Name of the last trigger fired by SetAnimator, replayed by OnEnable; it stays null until
	/// SetAnimator runs.
	/// </summary>
	private string mAnimatorName;
	public Info info { get { return mInfo; } }
	
	/// <summary>情報を設定</summary>
	public void SetInfo(Info info)
	{
		mInfo = info;
		// The stop or restart choice is made before MoveEmergency, so the button's emergency
		// timing is settled before its state is read below.
		if (mInfo.isMoveEmergency)
		{
			StageButton.SetReStartEmergency();
		}
		else
		{
			StageButton.SetStopEmergency(mInfo.stopDateTime);
		}

		if (mInfo.isEmergency)
		{
			// MoveEmergency updates StageButton.state from the three dates, and the switch then
			// picks the layout for whichever state results.
			StageButton.MoveEmergency(mInfo.defenseStartDate, mInfo.defenseEndDate, mInfo.recoverEndDate);
			switch (StageButton.state)
			{
				case QuestStageButton.State.Normal :
					SetNormalState();
					break;
				case QuestStageButton.State.Defense :
					SetDefenseState();
					break;
				case QuestStageButton.State.Recover :
					SetRecoverState();
					break;
			}
		}
		else
		{
			// Non-emergency banners are forced to Normal, so GetIsDefense and later reads of the
			// button's state do not keep an earlier Defense or Recover value.
			StageButton.state = QuestStageButton.State.Normal;
			SetNormalState();
		}
	}
	
	/// <summary>防衛状態かどうか判定する</summary>
	public bool GetIsDefense()
	{
		// Recover counts as well as Defense: any non-Normal state of an emergency banner returns
		// true, which QuestBackground uses to pick the emergency background.
		if (mInfo.isEmergency == true && StageButton.state != QuestStageButton.State.Normal)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	private void Awake()
	{
		if (QuestNumber != null)
		{
			// Read once, so Awake must run before any Set*State call for the prefix to hold the
			// scene's text rather than an earlier count.
			mQuestNumberName = QuestNumber.text;
		}
		mSprite = GetComponent<UISprite>();
		mButton = GetComponent<UIButton>();
		// All three components are fetched from this same GameObject; the state methods use
		// mAnimator, and SetSprite uses the other two.
		mAnimator = GetComponent<Animator>();
	}
	
	private void Update()
	{
		if (mInfo.isEmergency == true)
		{
			// The state before recomputing is kept, so the layout, and with it the animator reset,
			// is redone only on a transition rather than every frame.
			var state = StageButton.state;
			StageButton.MoveEmergency(mInfo.defenseStartDate, mInfo.defenseEndDate, mInfo.recoverEndDate);
			if (state != StageButton.state)
			{
				switch (StageButton.state)
				{
					case QuestStageButton.State.Normal:
						SetNormalState();
						break;
					case QuestStageButton.State.Defense:
						SetDefenseState();
						break;
					case QuestStageButton.State.Recover:
						SetRecoverState();
						break;
				}
			}
		}

		// Runs every frame, for non-emergency banners too, so the countdown stays current.
		SetTime();
	}

	private void OnEnable()
	{
		// Skips the replay while the animator is off. That is also the case during SetAnimator's
		// own deactivate and reactivate, so the trigger is not fired twice there.
		if (mAnimator.enabled == true)
		{
			mAnimator.SetTrigger(mAnimatorName);
		}
	}

	/// <summary>時間の設定</summary>
	private void SetTime()
	{
		if (TimeText == null)
		{
			return;
		}
		
		DateTime closeDateTime = mInfo.closeDateTime;
		
		// Time left until closeDateTime, measured against the WebAPI clock; in Recover this is the
		// recover end date.
		TimeSpan span = closeDateTime - WebAPI.Time.Now;
		
		// Each unit is rounded up, so 59.2 minutes left shows 60 minutes, and 61 minutes left
		// falls through to hours.
		int minute = Mathf.CeilToInt((float)span.TotalMinutes);
		if (minute <= 60)
		{
			// An expired close time gives a negative count, which is shown as 0 minutes instead.
			if (minute < 0)
			{
				minute = 0;
			}
			// Only the number sits inside the NGUI colour tags [FF0000] and [-], so only it is
			// drawn red.
			TimeText.text = RemainingTimeName + "[FF0000]" + minute + "[-]" + MinuteName;
			return;
		}
		
		// Example: 90 minutes left is above 60, so hours = ceil(1.5) = 2 and the label reads 2
		// hours.
		int hour = Mathf.CeilToInt((float)span.TotalHours);
		if (hour <= 24)
		{
			TimeText.text = RemainingTimeName + "[FF0000]" + hour + "[-]" + HourName;
			return;
		}
		
		// Example: 30 hours left is above 24, so days = ceil(1.25) = 2.
		int day = Mathf.CeilToInt((float)span.TotalDays);
		TimeText.text = RemainingTimeName + "[FF0000]" + day + "[-]" + DayName;
	}
	
	/// <summary>防衛状態を設定する</summary>
	private void SetDefenseState()
	{
		if (Area != null)
		{
			Area.text = info.emergencyArea;
		}
		if (QuestNumber != null)
		{
			QuestNumber.text = mQuestNumberName + info.emergencyQuestCount;
		}
		Raid.SetActive(true);
		New.SetActive(false);
		// The animator is turned off first so the NEW animation stops; SetAnimator then resets it,
		// re-enables it and fires the Raid trigger.
		mAnimator.enabled = false;
		SetAnimator("Raid");
		Clear.SetActive(false);
		// Center banners get the full emergency layout with the pressed-state sprite. Side banners
		// only get a title and the small sprite, with the campaign label hidden.
		if (IsCenter == true)
		{
			SetSprite(info.emergencySpriteName, info.emergencyOnSpriteName);
			TimeText.gameObject.SetActive(true);
			if (string.IsNullOrEmpty(mInfo.emergencyArea) == true)
			{
				Area.gameObject.SetActive(false);
			}
			else
			{
				Area.gameObject.SetActive(true);
				Area.text = mInfo.emergencyArea;
			}
			// A chapter of 0 or less means no chapter prefix; e.g. chapter 3 yields ChaperLeft + 3
			// + ChaperRight + the emergency title.
			if (mInfo.chapter > 0)
			{
				Title.text = ChaperLeft + mInfo.chapter + ChaperRight + mInfo.emergencyTitle;
			}
			else
			{
				Title.text = info.emergencyTitle;
			}
			QuestNumber.gameObject.SetActive(true);
			
			Campaign.text = mInfo.emergencyCampaignName;
			Campaign.gameObject.SetActive(!string.IsNullOrEmpty(mInfo.emergencyCampaignName));
		}
		else
		{
			Title.text = info.emergencyTitle;
			SetSprite(info.emergencySmallSpriteName, info.emergencySmallSpriteName);
			Campaign.gameObject.SetActive(false);
		}
	}
	
	private void SetRecoverState()
	{
		// The countdown switches to the recover end date by overwriting mInfo, so SetTime shows
		// time left in recovery. A later SetInfo call restores the close time that is passed in.
		mInfo.closeDateTime = mInfo.recoverEndDate;
		if (Area != null)
		{
			Area.text = info.emergencyArea;
		}
		if (QuestNumber != null)
		{
			QuestNumber.text = mQuestNumberName + info.emergencyQuestCount;
		}
		Raid.SetActive(false);
		Clear.SetActive(false);
		New.SetActive(false);
		// Unlike Defense, Recover calls no SetAnimator, so the animator simply stays off and no
		// raid mark is shown.
		mAnimator.enabled = false;
		if (IsCenter == true)
		{
			SetSprite(info.emergencySpriteName, info.emergencyOnSpriteName);
			TimeText.gameObject.SetActive(true);
			if (string.IsNullOrEmpty(mInfo.emergencyArea) == true)
			{
				Area.gameObject.SetActive(false);
			}
			else
			{
				Area.gameObject.SetActive(true);
				Area.text = mInfo.emergencyArea;
			}
			if (mInfo.chapter > 0) 
			{
				Title.text = ChaperLeft + mInfo.chapter + ChaperRight + mInfo.emergencyTitle;
			} 
			else 
			{
				Title.text = info.emergencyTitle;
			}
			
			QuestNumber.gameObject.SetActive(true);
			
			Campaign.text = mInfo.emergencyCampaignName;
			Campaign.gameObject.SetActive(!string.IsNullOrEmpty(mInfo.emergencyCampaignName));
		}
		else
		{
			Title.text = info.emergencyTitle;
			SetSprite(info.emergencySmallSpriteName, info.emergencySmallSpriteName);
			Campaign.gameObject.SetActive(false);
		}
	}
	
	private void SetNormalState()
	{
		if (Area != null)
		{
			Area.text = info.area;
		}
		if (QuestNumber != null)
		{
			QuestNumber.text = mQuestNumberName + info.questNumber;
		}
		Raid.SetActive(false);
		// Cleared means the cleared count equals the quest count; an area with 0 quests and 0
		// cleared also counts as cleared.
		bool isCleared = info.clearedQuestCount == info.questNumber;
		Clear.SetActive(isCleared);
		if (isCleared)
		{
			New.SetActive(false);
			mAnimator.enabled = false;
		}
		else
		{
			New.SetActive(info.isNew);
			// The NEW animation runs only for new areas that are not cleared; enabling it here
			// also fires the New trigger through SetAnimator.
			mAnimator.enabled = info.isNew;
			if (mAnimator.enabled == true)
			{
				SetAnimator("New");
			}
		}

		if(TimeText != null)
		{
            // Story quests hide the countdown and its companion object; other categories show
            // both.
            if (mInfo.category == QuestEventButton.Category.StoryQuest)
            {
		         TimeText.gameObject.SetActive(false);
                  if (Timelc != null)
                  {
                      Timelc.SetActive(false);
                  }
            }
            else
            {
                TimeText.gameObject.SetActive(true);
                  if (Timelc != null)
                  {
                      Timelc.SetActive(true);
                  }
            }
		}
		
		if (IsCenter == true)
		{
			SetSprite(info.bannerSpriteName, info.bannerOnSpriteName);
			
			if (string.IsNullOrEmpty(info.area) == true) 
			{
				Area.gameObject.SetActive(false);
			} 
			else 
			{
				Area.gameObject.SetActive(true);
				Area.text = info.area;
			}
			if (mInfo.chapter > 0) 
			{
				Title.text = ChaperLeft + mInfo.chapter + ChaperRight + mInfo.title;
			} 
			else 
			{
				Title.text = mInfo.title;
			}
			
			QuestNumber.gameObject.SetActive(true);
			
			Campaign.text = mInfo.campaignName;
			Campaign.gameObject.SetActive(!string.IsNullOrEmpty(mInfo.campaignName));
		}
		else
		{
			Title.text = mInfo.title;
			// Side banners use the small sprite for both the normal and the pressed state, so
			// pressing shows no change.
			SetSprite(info.bannerSmallSpriteName, info.bannerSmallSpriteName);
			Campaign.gameObject.SetActive(false);
		}
	}
	
	private void SetAnimator(string name)
	{
		// Deactivating and reactivating the GameObject resets the animator. Because mAnimator is
		// disabled at that moment, OnEnable fires nothing, and the trigger is fired once after
		// re-enabling.
		mAnimator.enabled = false;
		gameObject.SetActive(false);
		gameObject.SetActive(true);
		mAnimator.enabled = true;
		// Stored before the trigger so a later OnEnable replays the same animation.
		mAnimatorName = name;
		mAnimator.SetTrigger(mAnimatorName);
	}

	private void SetSprite(string spriteName, string spriteOnName)
	{
		// The sprite is set on the UISprite and on every UIButton state so no button state keeps
		// an older sprite; only the pressed state uses spriteOnName.
		mSprite.spriteName = spriteName;
		mButton.normalSprite = spriteName;
		mButton.pressedSprite = spriteOnName;
		mButton.hoverSprite = spriteName;
		mButton.disabledSprite = spriteName;
	}
}
