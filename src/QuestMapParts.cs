/*
 * A quest map piece that holds quest display data and switches its button sprite and background
 * colour between a normal, a defence and a recovery look. SetDefenseDate stores the emergency
 * period and marks the piece as emergency. It then lets the QuestStageButton decide the current
 * phase. After that, Update re-checks the phase every frame and acts only when it changes: it
 * swaps the look and adds or removes Mask in the QuestLightDark found under the scene root. The
 * normal look is taken from the button and background in Awake, or from SetInitColor, and
 * SetNormalColor puts it back.
 */
using UnityEngine;
using System;

public class QuestMapParts : MonoBehaviour {
	#region 変数
	[SerializeField] private string Title;
	
	[SerializeField] private string Area;
	
	[SerializeField] private int Chapter;
	
	[SerializeField] private bool IsEmergency;
	
	[SerializeField] private bool IsCampaign;
	
	[SerializeField] private UISprite Background;
	
	[SerializeField] private UIButton Button;
	
	[SerializeField] private Info Defense;
	
	[SerializeField] private Info Recover;
	
	[SerializeField] private Info Current;

	[SerializeField] private QuestStageButton StageButton;
	
	[SerializeField] private UISprite Mask;

	private int mAreaManagerId;

	private int mDefenseAreaId;

	private int mDefenseAreaManagerId;

	private int mReleaseCost;

	private string mArea;

	private string mEmergencyArea;

	private string mEmergencyTitle;

	private int mCampaignStamina;

	private int mEmergencyCampaignStamina;

	private int mRecommendRank;
	
	private int mEmergencyRecommendRank;

	private DateTime mDefenseStartDate;

	private DateTime mDefenseEndDate;

	private DateTime mRecoverEndDate;

	private QuestLightDark mLightDark;

	private string mOldBackgroundSpriteName;

	private Color mOldButtonColor;

	/// <summary>
	/// Stays true while a defence or recovery look is shown, and is separate from isEmergency,
	/// which turns on the per-frame checks.
	/// </summary>
	private bool mIsEmergency;
	#endregion

	#region プロパティ
	public string title { get { return Title; } set { Title = value; } }

	public string emergencyTitle { get { return mEmergencyTitle; } set { mEmergencyTitle = value; } }

	public string area{ get { return Area; } set { Area = value; } }

	public string emergencyArea { get { return mEmergencyArea; } set { mEmergencyArea = value; } }

	public int campaignStamina { get { return mCampaignStamina; } set { mCampaignStamina = value; } }

	public int emergencyCampaignStamina { get { return mEmergencyCampaignStamina; } set { mEmergencyCampaignStamina = value; } }

	public int recommendRank { get { return mRecommendRank; } set { mRecommendRank = value; } }

	public int emergencyRecommendRank { get { return mEmergencyRecommendRank; } set { mEmergencyRecommendRank = value; } }

	public int chapter{ get { return Chapter; } set { Chapter = value; } }

	public bool isEmergency{ get { return IsEmergency; } set { IsEmergency = value; } }

	/// <summary>
	/// エリア管理ID
	/// </summary>
	/// <value>The area manager identifier.</value>
	public int areaManagerId { get { return mAreaManagerId; } set { mAreaManagerId = value; } }

	//防衛エリア管理ID
	public int defenseAreaManagerId { get { return mDefenseAreaManagerId; } set { mDefenseAreaManagerId = value; } }
	//復興解放コスト
	public int releaseCost { get { return mReleaseCost; } set { mReleaseCost = value; } }

	public DateTime defenseStartDate { get { return mDefenseStartDate; } }

	public DateTime defenseEndDate { get { return mDefenseEndDate; } }

	public DateTime recoverEndDate { get { return mRecoverEndDate; } }

	public UISprite background { get { return Background; } }
	#endregion

	public void SetDefenseDate( DateTime defenseStartDate,
					            DateTime defenseEndDate,
	                            DateTime recoverEndDate,
	                            EnemyType enemyType )
	{

		mDefenseStartDate = defenseStartDate;
		mDefenseEndDate = defenseEndDate;
		mRecoverEndDate = recoverEndDate;
		// This turns on the phase checks in Update. Nothing in this class sets it back to false.
		isEmergency = true;

		StageButton.MoveEmergency( defenseStartDate, defenseEndDate, recoverEndDate );

		// Only Defense and Recover change the look here. Any other state leaves the current look
		// as it is.
		switch( StageButton.state )
		{
			case QuestStageButton.State.Defense:
				// The light/dark mask is applied only during the defence phase. Recovery takes it
				// out again.
				mLightDark.Add( Mask );
				SetDefenseColor();
				break;
			case QuestStageButton.State.Recover:
				mLightDark.Remove( Mask );
				SetRecoverColor();
				break;
		}
	}

	public void SetCurrentColor()
	{
		SetColor( Current.spriteName, Current.color );
	}

	public void SetInitColor( string spriteName, Color color )
	{
		// The new normal look is applied at once only when no emergency look is showing. Otherwise
		// it waits until the phase goes back to Normal.
		mOldBackgroundSpriteName = spriteName;
		mOldButtonColor = color;
		if( !mIsEmergency )
		{
			SetNormalColor();
		}
	}
	
	private void Awake()
	{
		mOldBackgroundSpriteName = Button.normalSprite;
		mOldButtonColor = Background.color;

		// Searches the whole hierarchy under the root, so a single shared QuestLightDark is
		// expected there.
		mLightDark = transform.root.GetComponentInChildren< QuestLightDark >();
	}

	private void Update()
	{
		if( !isEmergency )
		{
			return;
		}

		// Reading the state before and after MoveEmergency lets the look change only on a phase
		// change, not on every frame.
		QuestStageButton.State oldStageState = StageButton.state;
		StageButton.MoveEmergency( mDefenseStartDate, mDefenseEndDate, mRecoverEndDate );
		QuestStageButton.State nowStageState = StageButton.state;

		if( oldStageState != nowStageState )
		{
			// Leaving the defence phase removes the mask that was added on entering it, so each
			// Add has a matching Remove.
			if( oldStageState == QuestStageButton.State.Defense )
			{
				mLightDark.Remove( Mask );
			}
			// Going back to Normal restores the normal look, since the defence or recovery colour
			// would otherwise remain.
			if( ( oldStageState != QuestStageButton.State.Normal )
			   &&
			   ( nowStageState == QuestStageButton.State.Normal ) )
			{
				SetNormalColor();
			}
			// Entering the defence phase sets the colour and then adds the mask, the same steps
			// SetDefenseDate takes.
			if( nowStageState == QuestStageButton.State.Defense )
			{
				SetDefenseColor();
				mLightDark.Add( Mask );
			}
			else if( nowStageState == QuestStageButton.State.Recover )
			{
				SetRecoverColor();
			}
		}
	}

	private void SetColor( string spriteName, Color color )
	{
		// All four button states get the same sprite, so the piece keeps its look on hover, press
		// or disable.
		Button.normalSprite = spriteName;
		Button.hoverSprite = spriteName;
		Button.pressedSprite = spriteName;
		Button.disabledSprite = spriteName;
		Background.color = color;
	}

	private void SetDefenseColor()
	{
		mIsEmergency = true;
		SetColor( Defense.spriteName, Defense.color );
	}

	private void SetRecoverColor()
	{
		mIsEmergency = true;
		SetColor( Recover.spriteName, Recover.color );
	}

	private void SetNormalColor()
	{
		mIsEmergency = false;
		SetColor( mOldBackgroundSpriteName, mOldButtonColor );
	}


	#region　公開構造体
	/// <summary>
	/// ボタンを構成するための
	/// 背景の色とボタンの種類
	/// </summary>

	[Serializable]
	public struct Info{
		public string spriteName;
		public Color color;
	}

	public enum EnemyType{
		Vampire,
		Knight
	}
	#endregion

 }
