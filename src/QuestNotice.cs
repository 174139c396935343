/*
 * Runs the notice sequence once when the quest scene opens. Init sets Ready. The next Update picks
 * a notice: direction_status 1 in the area list response gives defence success, 2 gives recapture
 * success, and a new area outside the first tutorial step gives the new-area notice. SetNotice
 * then either plays a result effect or goes straight to the reward dialog. While a result plays,
 * scrolling is off and input is masked and locked. UpdateResult waits for the display time or for
 * the animator to reach idle, and then SetRewardDialog unlocks and shows the reward. Finally
 * SetTutorial hands over to the tutorial controller and sets None.
 */
using UnityEngine;

public class QuestNotice : MonoBehaviour
{
	#region 変数

	[SerializeField] private UnityEngine.Animation NewAreaOpen;

	[SerializeField] private Animator EffectAnimator;

	/// <summary>
	/// This field is serialized, so when none of the three conditions in Ready holds, the value set
	/// in the inspector decides the notice.
	/// </summary>
	[SerializeField] private Notice NoticeNumber;

	[SerializeField] private string[] DifficultyName;

	[SerializeField] private QuestScene Scene;

	[SerializeField] private GameObject MessageDialogPrefab;

	[SerializeField] private QuestTutorialController TutorialController;

	[SerializeField] private float ResultDisplayTime = 5.0f;

	[SerializeField] private int AddDepth = 10000;

	[SerializeField] private Collider Mask;

	[SerializeField] private GameObject RewardDialog;

	private float mOldTime;

	private bool mIsAchievementRate;

	private QuestScrollWheel[] mScrollWheels;

	private State mState;

	private System.IDisposable maskToken;
	#endregion

	public void Init()
	{
		this.TutorialController.SetUp();
		mState = State.Ready;
	}
	
	void Awake()
	{
		mScrollWheels = transform.root.GetComponentsInChildren<QuestScrollWheel>();
	}

	void Update()
	{
		switch( mState )
		{
			case State.Result:
				UpdateResult();
				break;
			case State.Ready:

				if( Scene.context.userAreaListResponse.defense_status != null
				    &&
				    Scene.context.userAreaListResponse.defense_status.direction_status == 1 )
				{
					NoticeNumber = Notice.DefenseSuccess;
				}else if( Scene.context.userAreaListResponse.defense_status != null
				         &&
				         Scene.context.userAreaListResponse.defense_status.direction_status == 2 )
				{
					NoticeNumber = Notice.RecaptureSuccess;
				}else if ( Scene.context.isNew && this.TutorialController.tutorialFlag != TutorialFlag.SelectQuest1 )
				{
					NoticeNumber = Notice.NewAreaOpen;
				}
				
				// Ready is handled only once. SetNotice always leaves that state, through Result,
				// AchievementPerfect or None.
				SetNotice();

				break;
		}
	}
	#region ローカル

	/// <summary>
	/// Notice型によって演出
	/// </summary>
	private void SetNotice()
	{
		switch( NoticeNumber )
		{
			case Notice.None:

				SetRewardDialog();

			break;
			case Notice.DefenseSuccess:

				SetResult();

			break;
			case Notice.RecaptureSuccess:

				SetResult();

			break;
			case Notice.NewAreaOpen:

				SetResult();

			break;
			default:

				SetRewardDialog();

			break;
		}
	}

	/// <summary>
	/// リザルト演出中
	/// </summary>
	private void UpdateResult()
	{
		switch( NoticeNumber )
		{
			case Notice.NewAreaOpen:

				// The time is measured from mOldTime, set in SetResult. Example: with the default
				// 5 s and a start at 12.0, the notice ends on the first frame at or after 17.0.
				if( Time.time - mOldTime >= ResultDisplayTime )
				{
					foreach( QuestScrollWheel scrollWheel in mScrollWheels )
					{
						scrollWheel.isScroll = true;
					}
					NewAreaOpen.gameObject.SetActive( false );
					SetRewardDialog();
				}

			break;
			case Notice.DefenseSuccess: case Notice.RecaptureSuccess:
			AnimatorStateInfo animatorState = EffectAnimator.GetCurrentAnimatorStateInfo( 0 );
			// The defence and recapture effects end once layer 0 of the animator is in the idle
			// state.
			if ( animatorState.nameHash == Animator.StringToHash("Base Layer.idle") )
				{
				foreach( QuestScrollWheel scrollWheel in mScrollWheels )
				{
					scrollWheel.isScroll = true;
				}

					EffectAnimator.gameObject.SetActive( false );
					SetRewardDialog();
				}

			break;
		}
	}

	private void SetRewardDialog()
	{
		Mask.gameObject.SetActive( false );
		
		// Releases the UI lock taken in SetResult. Setting the token to null stops a later call
		// from disposing it twice.
		if( maskToken != null )
		{
			maskToken.Dispose();
			maskToken = null;
		}
		
		if( !string.IsNullOrEmpty( Scene.context.areaPrefecture ) )
		{
			SoundManager.Play(SoundID.SE_0004, false, 2);
			// Scrolling stays off while the dialog is open. The close callback turns it back on
			// and then starts the tutorial.
			foreach( QuestScrollWheel scrollWheel in mScrollWheels )
			{
				scrollWheel.isScroll = false;
			}
			
			GameObject des = CommonUI.OpenDialog( RewardDialog, () =>
					{
						foreach( QuestScrollWheel scrollWheel in mScrollWheels )
						{
							scrollWheel.isScroll = true;
						}
						SetTutorial();
					}, true );
					
			
			QuestRewardDialog result = des.GetComponent<QuestRewardDialog>();

			// With no item name, the description text is shown. Otherwise the item name and count
			// are shown.
			if( string.IsNullOrEmpty(Scene.context.itemName) )
			{
				result.Init( Scene.context.areaPrefecture,
				            DifficultyName[ Scene.context.difficulity ],
				            Scene.context.description );
			}
			else
			{
				result.Init( Scene.context.areaPrefecture,
				            DifficultyName[ Scene.context.difficulity ],
				            Scene.context.itemName,
				            Scene.context.itemCount );
			}
			// Update does nothing in AchievementPerfect, so the sequence waits here for the
			// dialog's close callback.
			mState = State.AchievementPerfect;
		}
		else
		{
			SetTutorial();
		}
	}

	private void SetTutorial()
	{
		this.TutorialController.Init();	
		
		mState = State.None;
	}

	/// <summary>
	/// リザルト演出表示
	/// </summary>
	private void SetResult()
	{
		foreach( QuestScrollWheel scrollWheel in mScrollWheels )
		{
			scrollWheel.ClearTouch();
			scrollWheel.isScroll = false;
		}
		switch( NoticeNumber )
		{
			case Notice.NewAreaOpen:
				NewAreaOpen.gameObject.SetActive( true );
			break;
			case Notice.DefenseSuccess:
				EffectAnimator.enabled = true;
				EffectAnimator.SetTrigger( "DeffenseSuccess" );
			break;
			case Notice.RecaptureSuccess:
				EffectAnimator.enabled = true;
				EffectAnimator.SetTrigger( "RecaptureSuccess" );
			break;
		}
		Mask.gameObject.SetActive( true );
		maskToken = CommonUI.UILock();
		// Sprites under NewAreaOpen, inactive ones included, are raised by AddDepth for every
		// notice kind. Each call adds the amount again.
		UIBasicSprite[] sprites = NewAreaOpen.GetComponentsInChildren<UIBasicSprite>( true );
		foreach( UIBasicSprite sprite in sprites )
		{
			sprite.depth += AddDepth;
		}

		mState = State.Result;
		// This is the start time for the NewAreaOpen display timer in UpdateResult.
		mOldTime = Time.time;
	}
	#endregion

#region 公開 列挙型

	public enum Notice{
		None,
		DefenseSuccess,
		RecaptureSuccess,
		NewAreaOpen
	}

	public enum State
	{
		None,
		Result,
		AchievementPerfect,
		Ready
	}

	#endregion
}
