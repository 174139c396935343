/*
 * Displays one stage entry in a stage list and starts the quest flow when tapped. SetInfo copies
 * an Info snapshot onto the labels, NEW and clear marks, star icons, attribute markers, limit text
 * and button sprites, and Update keeps the countdown current. OnClick checks stamina and card
 * capacity, then fills a QuestConfirm.Info. During the SelectQuest1 tutorial step it creates the
 * confirm directly; otherwise it goes through the support selection scene first. Much of the data,
 * including the close time and the limit templates, is read from the stage list that the Info
 * points to.
 */
using UnityEngine;
using System;

/// <summary>クエストバナー</summary>
[RequireComponent(typeof(UIButton))]
public class QuestBanner : MonoBehaviour
{
	public enum State
	{
		None,
		Clear,
		New
	}

	/// <summary>
	/// Per-stage display data. stageList, confirm and quest are scene objects that this banner
	/// calls into.
	/// </summary>
	public struct Info
	{
		public string title;						//タイトル
		public State state;							//状態
		public int	battleNumber;					//バトル数
		public int	consumptionStamina;				//消費スタミナ
		public int		evalutionIconNumber;		//評価マーク
		public bool	isAdventAttributesOrange;		//攻略属性オレンジ
		public bool	isAdventAttributesGreen;		//攻略属性	グリーン
		public bool	isAdventAttributesBlue;			//攻略属性	ブルー
		public bool	isAdventAttributesYellow;		//攻略属性	イエロー
		public bool	isAdventAttributesPurple;		//攻略属性	パープル
		public int	condId;
		public int	condParam;
		public DateTime closeDateTime;
		public QuestConfirm confirm;
		public QuestStageList  stageList;
		public GameObject quest;
		public int		questId;					// クエストID (ネットワーク用)
		public int		areaManagerId;				// エリアID (ネットワーク用)
		public string	listBoxSpriteName;			// バナー(素)のスプライト名
		public string	listBoxOnSpriteName;		// バナー(素)押したスプライト名
		public bool		isActiveTime;				// 残り時間取るかどうか			
		public Color    effectColor;    // エフェクトカラー
	}

	[SerializeField]
	private UILabel Title;
	[SerializeField]
	private UILabel BattleNumber;
	[SerializeField]
	private UILabel	ConsumptionStamina;
	[SerializeField]
	private UISprite New;
	[SerializeField]
	private UISprite Clear;
	[SerializeField]
	private UISprite[] EvalutionIcons;
	[SerializeField]
	private string	EvalutionActiveName;
	[SerializeField]
	private GameObject AdventAttributesOrange;
	[SerializeField]
	private GameObject AdventAttributesGreen;
	[SerializeField]
	private GameObject AdventAttributesBlue;
	[SerializeField]
	private GameObject AdventAttributesYellow;
	[SerializeField]
	private GameObject AdventAttributesPurple;
	[SerializeField]
	private UILabel	AttributeLimit;
	[SerializeField]
	private UILabel TimeText;
	[SerializeField]
	private string	RemainingTimeName;
	[SerializeField]
	private string DayName;
	[SerializeField]
	private string HourName;
	[SerializeField]
	private string MinuteName;
	[SerializeField]
	private string SecondName;
	[SerializeField]
	private string StaminaLackCaption;
	[SerializeField]
	[Multiline]
	private string StaminaLackMessage;
	[SerializeField]
	private GameObject MessageDialogPrefab;
	[SerializeField]
	private GameObject TimeSprite;
	
	/// <summary>
	/// Sprite name of the first star icon as set in the scene, captured in Awake and used for
	/// unearned stars.
	/// </summary>
	private string	mDefaultEvalutionName;
	private UIButton mButton;
	private Info	mInfo;
	/// <summary>
	/// Kept as a field so the support-selection return callback, which runs later, can still fill
	/// it and pass it on.
	/// </summary>
	private QuestConfirm.Info	mConfirmInfo;
	/// <summary>
	/// Found by name in the first open callback and reused afterwards; the return callback reads
	/// isReturn from it.
	/// </summary>
	private SupportSelectionScene mSupportSelectionScene;
	private GameObject 	uIRoot;
	private Animator mAnimator;

	/// <summary>情報を設定する</summary>
	public void SetInfo(Info info)
	{
		mInfo = info;
		Title.text = info.title;
        Title.effectColor = info.effectColor;
		BattleNumber.text = info.battleNumber.ToString();
		ConsumptionStamina.text = info.consumptionStamina.ToString();
		switch (info.state)
		{
			case State.None :
				New.gameObject.SetActive(false);
				Clear.gameObject.SetActive(false);
				// The animator plays only for NEW stages; None and Clear switch it off.
				mAnimator.enabled = false;
				break;
			case State.Clear :
				New.gameObject.SetActive(false);
				Clear.gameObject.SetActive(true);
				mAnimator.enabled = false;
				break;
			case State.New :
				New.gameObject.SetActive(true);
				Clear.gameObject.SetActive(false);
				mAnimator.enabled = true;
				break;
		}
		// Star ratings show only on a normal stage list; in Defense and Recover all icons are
		// hidden, and they are never reactivated here.
		if (mInfo.stageList.info.state == QuestStageList.State.Normal) 
		{
			for (int i = 0; i < EvalutionIcons.Length; i++) {
				// A star is lit while its index is below the rating; e.g. rating 2 with three
				// icons lights icons 0 and 1 and resets icon 2 to the default sprite.
				EvalutionIcons [i].spriteName = info.evalutionIconNumber > i ? EvalutionActiveName : mDefaultEvalutionName;
			}
		}
		else 
		{
			for (int i = 0; i < EvalutionIcons.Length; i++) {
				EvalutionIcons [i].gameObject.SetActive(false);
			}
		}
		
		if (info.isActiveTime == true) {
			// The text is filled before the label and its icon are shown.
			SetTime ();
			TimeText.gameObject.SetActive (true);
			TimeSprite.SetActive (true);
		}
		else 
		{
			TimeText.gameObject.SetActive (false);
			TimeSprite.SetActive (false);
		}

		//制限なし
		if (info.condId == 0) 
		{
			AttributeLimit.gameObject.SetActive(false);
		} 
		else 
		{
			AttributeLimit.gameObject.SetActive(true);
			// The stage list supplies a format template for each condition, and GetCondName fills
			// its {0}; e.g. condition 4 with parameter 50 inserts the plain number 50.
			AttributeLimit.text = string.Format(mInfo.stageList.GetLimitContent(info.condId), GetCondName(info.condId, info.condParam));
		}
		
		AdventAttributesOrange.SetActive(info.isAdventAttributesOrange);
		AdventAttributesBlue.SetActive(info.isAdventAttributesBlue);
		AdventAttributesGreen.SetActive(info.isAdventAttributesGreen);
		AdventAttributesPurple.SetActive(info.isAdventAttributesPurple);
		AdventAttributesYellow.SetActive(info.isAdventAttributesYellow);
		//ListBox(素クエスト)と合わせる
		mButton.normalSprite 	= mInfo.listBoxSpriteName;
		mButton.hoverSprite 	= mInfo.listBoxSpriteName;
		mButton.pressedSprite 	= mInfo.listBoxOnSpriteName;
		mButton.disabledSprite 	= mInfo.listBoxSpriteName;
	}
	
	private void Update()
	{
		// Runs every frame even when isActiveTime is false, so the hidden label is kept current as
		// well.
		SetTime();
	}

	private void OnClick()
	{
		SoundManager.Play (SoundID.SE_0002);
        // The tutorial is advanced on every tap, before any check below, including when the tap
        // ends in the stamina dialog.
        mInfo.stageList.eventButton.questTutorialController.SetNextEvent();

		// Compares the stage cost with the player's maximum AP, not the current AP.
		if (PlayerData.Status.MaxAP >= mInfo.consumptionStamina) 
		{
			if(PlayerData.Card.Count > PlayerData.Status.CardCapacity)
			{
				// Holding more cards than capacity opens a dialog instead of the quest flow. This
				// banner's transform is passed so the dialog can hand its root to the expansion
				// scene.
				QuestCharacterOverDialog characterOverDialog = CommonUI.OpenDialog(mInfo.stageList.characterOverDialog.gameObject, null, true).GetComponent<QuestCharacterOverDialog>();
				characterOverDialog.Init(transform);
			}
			else
			{
                mConfirmInfo.title = mInfo.stageList.info.title;
				mConfirmInfo.consumptionStamina = mInfo.consumptionStamina;
                mConfirmInfo.questId = mInfo.questId;
                mConfirmInfo.areaManagerId = mInfo.areaManagerId;
                mConfirmInfo.difficulty = mInfo.stageList.difficultyName;
                mConfirmInfo.questName = mInfo.title;
                mConfirmInfo.condId = mInfo.condId;
                mConfirmInfo.condParam = mInfo.condParam;
                // The limit text is copied from the label that SetInfo already formatted.
                mConfirmInfo.condName = AttributeLimit.text;
				 //サポート呼ばない

				//チュートリアル空になるので
				if(mInfo.stageList.eventButton.questTutorialController.tutorialFlag == TutorialFlag.SelectQuest1)
				{
					// In the SelectQuest1 tutorial step, the support selection scene is skipped
					// and the confirm is created at once; the quest object is hidden and the
					// tutorial advances a second time.
					mInfo.confirm.Create(mConfirmInfo);
					mInfo.quest.SetActive(false);
					
					mInfo.stageList.eventButton.questTutorialController.SetNextEvent();
				}
				else
				{
					//サポート選択画面を開いてから情報を渡す
					SupportSelectionScene.Open(() =>
					                           {
						// This first callback runs once the support scene is open; it caches that
						// scene and hides the stage list and its title frame behind it.
						if(mSupportSelectionScene == null)
						{
							mSupportSelectionScene = GameObject.Find("SupportSelectionScene").GetComponent<SupportSelectionScene>();
						}
						//ListBox非表示
						mInfo.stageList.gameObject.SetActive(false);
						mInfo.stageList.titleFrame.SetActive(false);
						},
						() =>
					{
						//戻る処理
						//ListBox表示
						mInfo.stageList.gameObject.SetActive(true);
						mInfo.stageList.titleFrame.SetActive(true);
						//閉じる(戻る)のではなく開始を押したときすべて閉じる
						//移動後次のシーンのアニメーションが
						//実行されるのでまとめて閉じる
						if(mSupportSelectionScene.isReturn == false)
						{
							// isReturn false means the player pressed start rather than back, so
							// the chosen support is attached and the confirm is created. On back,
							// only the stage list is restored.
							mConfirmInfo.supportSelectionScene = mSupportSelectionScene;
							mInfo.confirm.Create(mConfirmInfo);
							mInfo.quest.SetActive(false);

							mInfo.stageList.eventButton.questTutorialController.SetNextEvent();
						}
					});
				}
			}
		} 
		else 
		{
			MessageDialog dialog = CommonUI.OpenDialog(MessageDialogPrefab, null, true).GetComponent<MessageDialog>();
			dialog.SetMessage (StaminaLackCaption, StaminaLackMessage);
			dialog.AddButton("OK", OnOk, "bule");
		}
	}
	
	private void OnOk()
	{
		// After the stamina dialog, every scroll wheel in the scene is made scrollable again and
		// the stage list is closed.
		var scrolles = GameObject.FindObjectsOfType<QuestScrollWheel>();
		foreach(var scroll in scrolles)
		{
			scroll.isScroll = true;
		}
		
		mInfo.stageList.gameObject.SetActive(false);
	}

	private void Awake()
	{
		// Needs at least one star icon; the first icon's scene sprite becomes the default unlit
		// sprite, so Awake must run before SetInfo.
		mDefaultEvalutionName = EvalutionIcons[0].spriteName;
		mButton = GetComponent<UIButton>();
		mAnimator = GetComponent<Animator>();
	}
	
	private void OnEnable()
	{
		mAnimator.SetTrigger("Dummy");
	}
	
	/// <summary>ステージの制限の名前を取得する</summary>
	private string GetCondName(int condId, int condParam)
	{
		// Ids 4 to 6 show the raw parameter, 7 and 8 share the rarity lookup, and any other id, 2
		// included, gives an empty name.
		switch (condId)
		{
		case 1:		// 属性
			return mInfo.stageList.GetAttributeName(condParam);
		case 3:		// キャラクター
			return mInfo.stageList.GetCharacterName(condParam);
		case 4:		// カードレベル
		case 5:		// カード所持レアリティ
		case 6:		// カード所持国家
			return condParam.ToString();
		case 7:		// カードレアリティ
		case 8:		// 指定レアリティ
			return mInfo.stageList.GetRarityName(condParam);
		case 9:		// ジョブ
			return mInfo.stageList.GetClassName(condParam);
		}
		return string.Empty;
	}

	/// <summary>時間の設定</summary>
	private void SetTime ()
	{
		// Reads the stage list's close time rather than this Info's, so every banner of one list
		// counts down to the same moment; rounding and colour tags match QuestAreaBanner.SetTime.
		DateTime closeDateTime = mInfo.stageList.info.closeDateTime;
		
		TimeSpan span = closeDateTime - WebAPI.Time.Now;
		
		int minute = Mathf.CeilToInt ((float)span.TotalMinutes);
		if (minute <= 60) {
			// E.g. 45.5 minutes left shows 46, and a past close time is clamped to 0.
			if (minute < 0) {
				minute = 0;
			}
			TimeText.text = RemainingTimeName + "[FF0000]" + minute + "[-]" + MinuteName;
			return;
		}
		
		int hour = Mathf.CeilToInt ((float)span.TotalHours);
		if (hour <= 24) {
			TimeText.text = RemainingTimeName + "[FF0000]" + hour + "[-]" + HourName;
			return;
		}
		
		int day = Mathf.CeilToInt ((float)span.TotalDays);
		TimeText.text = RemainingTimeName + "[FF0000]" + day + "[-]" + DayName;
	}
}
