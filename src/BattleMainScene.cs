/*
 * Runs one battle: the player places roster characters on six standing positions of a Circle
 * object while a queue of enemies advances along a way of fixed length. The battle is normally
 * lost when the current enemy reaches the end of that way. SetContext copies the preloaded context
 * and restores any interrupted state, Init finds the scene objects and calls StartBattle, and
 * Update drives UpdateBattle, a state machine over GameState that moves enemies, fills the summon
 * and unison gauges and runs queued actions each frame. Input methods only set request flags and
 * start cutins; the Exec methods carry them out on later frames once the cutin has played, and
 * animation event callbacks apply hits, moves and drops. Progress lives in the shared SaveInfos
 * object, which SaveData writes to local prefs at key moments so a battle can resume, and WinImpl
 * or LoseImpl finish through server calls before GotoNextscene changes scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
using UniRx;
using Battle;
using Battle.Main;

/// <summary>
/// Only one instance is expected at a time: Awake stores it in the static mInstance, which other
/// code and the static CallEndBattle reach through Instance.
/// </summary>
public class BattleMainScene : MonoBehaviour, IScene, IScene<BattleMainSceneContext>
{
    protected const int ENEMY_DEPTH_BASE = 120;

    #region SerializeField

    [SerializeField]
    public Camera MainCamera;

    /// <summary>
    /// CreateFieldEnemyObject instantiates this aura effect for enemies whose Race is 0;
    /// FxEnemyAttributeLarge is used for every other race.
    /// </summary>
    [SerializeField]
    public GameObject FxEnemyAttributeSmall;

    [SerializeField]
    public GameObject FxEnemyAttributeLarge;

    /// <summary>
    /// Handed to DamagePopupManager in InitializeBattle; the manager hands out pooled instances,
    /// and FreeObjects destroys both the used and the pooled ones.
    /// </summary>
    [SerializeField]
    protected GameObject DamagePopupPrefab;

    [SerializeField]
    protected GameObject DamageEffectPrefab;

    [SerializeField]
    protected GameObject ParamFluctuateEffectPrefab;

    [SerializeField]
    protected GameObject EnemyPositionIconPrefab;

    [SerializeField]
    protected GameObject PlayerPositionIconPrefab;

    /// <summary>
    /// Receives the "DamageEffect" trigger when a player animation sends the "SpecialAttackHit"
    /// event.
    /// </summary>
    [SerializeField]
    protected Animator PlayerSpecialAttackEffect;

    /// <summary>
    /// Parent of the player position icon and every enemy position icon, which together show
    /// progress along the way.
    /// </summary>
    [SerializeField]
    protected Transform RestGaugeTransform;

    [SerializeField]
    protected UITexture GroundTexture1;

    [SerializeField]
    protected UITexture GroundTexture2;

    /// <summary>
    /// Full-screen effect animator; the code sets BattleStartTap, BattleStart, RoundStart,
    /// Continue, BattleAlert, Win, Lose, BreakFormation and UnisonAttackFont triggers on it.
    /// </summary>
    [SerializeField]
    protected Animator ScreenEffectAnimator;

    /// <summary>
    /// Switched between Idle, WarningYellow and Warning at the end of UpdateBattle according to how
    /// much of the way remains.
    /// </summary>
    [SerializeField]
    protected Animator WarningEffectAnimator;

    [SerializeField]
    protected Animator CameraWiggleAnimator;

    /// <summary>
    /// Parent under which InitializeBattle instantiates each player's and the supporter's skill
    /// cutin prefab.
    /// </summary>
    [SerializeField]
    protected GameObject CutinRoot;

    [SerializeField]
    protected GameObject MessageDialogPrefab;

    /// <summary>
    /// DrawLogoEffect passes it the total enemy count and the 1-based number of the current enemy
    /// at each round start.
    /// </summary>
    [SerializeField]
    protected RoundNumber RoundNumber;

    [SerializeField]
    protected GameObject InviteFriendDialogPrefab;

    [SerializeField]
    protected UITexture EnemyFaceIcon;

    [SerializeField]
    public GameObject BodyObject;

    [SerializeField]
    protected UIButton MenuButton;

    [SerializeField]
    public GameObject FxAttributeEffectRoot;

    /// <summary>
    /// Plays the chest animation chosen by drop rank; its "BoxIn" animation event is where the drop
    /// is actually counted in SaveInfos.DropItem.
    /// </summary>
    [SerializeField]
    protected Animator ItemDropEffectAnimator;

    [SerializeField]
    protected UILabel WinConditionsLabel;

    /// <summary>
    /// Charge gauge animator; the code sets Full, Warning, Damage, Break and Failed triggers on it.
    /// </summary>
    [SerializeField]
    protected Animator ChargeGaugeAnimator;

    [SerializeField]
    protected GameObject BgMask;

    /// <summary>
    /// Bit i of MaskUI enables or disables Colliders[i] (see UpdateUiMask). Slots from index 7 on
    /// are overwritten at runtime by UpdateCharacterInfoPanel with the collider of the panel whose
    /// Id is index minus 7.
    /// </summary>
    [SerializeField]
    protected Collider[] Colliders;

    /// <summary>
    /// Opened by ContinueBattle when the stone exchange fails with one specific API error code;
    /// closing it lets the continue button work again.
    /// </summary>
    [SerializeField]
    protected BattleShortageDialog ShortagePrefab;

    /// <summary>
    /// One object per RunSpeed value, indexed by its int value; UpdateSpeedButton shows only the
    /// one for the current speed.
    /// </summary>
    [SerializeField]
    protected GameObject[] SpeedButton;

    [SerializeField]
    public GameObject[] DamagePopRoot;

    /// <summary>
    /// Passed to the shortage dialog's Init when it is opened from ContinueBattle.
    /// </summary>
    [SerializeField]
    protected GameObject[] BattleScaneCameras;

    #endregion

    #region Field

    /// <summary>
    /// The six place ids, equal to the PositionName values below MAX; used to search for empty
    /// places and in the set arithmetic of ExecShuffle.
    /// </summary>
    public static readonly short[] PLACE_LIST = new short[] { 0, 1, 2, 3, 4, 5 };

    /// <summary>
    /// Keyed by the enemy's attribute; PlayerDamage appends "L", "S" or "M" to the name, so a FIRE
    /// enemy hitting a player with compatibility 2 plays "DamageFireL".
    /// </summary>
    protected readonly Dictionary<int, string> ATTR_TO_DAMAGE_EFFECT_NAME
        = new Dictionary<int, string> {
                { (int)CharaAttribute.FIRE, "DamageFire" },
                { (int)CharaAttribute.WATER, "DamageWater" },
                { (int)CharaAttribute.TREE, "DamageTree" },
                { (int)CharaAttribute.LITE, "DamageLite" },
                { (int)CharaAttribute.DARKNESS, "DamageDarkness" },
    };

    /// <summary>
    /// Indexed by drop rank minus one, so ranks 1 to 4 select DropN to DropSSR; other ranks play
    /// nothing.
    /// </summary>
    protected string[] mItemDropAnimatorTrigger = new string[] {
            "DropN", "DropR", "DropSR", "DropSSR"
    };

    /// <summary>
    /// Indexed by enemy attribute 0 to 4 in CharaAttribute order; attribute NONE (5) is never
    /// looked up because UpdateBattle checks it first.
    /// </summary>
    protected string[] mEnemyAttributeEffectTrigger
        = new string[]{ "FxEnemyAuraFire",
                        "FxEnemyAuraWater",
                        "FxEnemyAuraLeaf",
                        "FxEnemyAuraLight",
                        "FxEnemyAuraDark" };

    /// <summary>
    /// Indexed by SpecialSkill.EffectType; Awake fills it with the five SpecialSkiilDelegate
    /// methods in order, so effect type 0 runs SpecialSkiilDelegate1.
    /// </summary>
    protected System.Action<PlayerStatus>[] mPlayerSpecialSkillDelegateList;

    protected static BattleMainScene mInstance;

    protected BattleMainSceneContext mContext;

    /// <summary>
    /// Kept for the whole scene, including after FreeObjects disposes mContext, because result and
    /// lose handling still read StageInfo, QuestInfo and SupporterStatus from it.
    /// </summary>
    protected BattleMainSceneContext.ContextResult mContextResult;

    protected UIPanel mUIRootPanel;

    protected Header mCommonHeader;
    protected Footer mCommonFooter;

    /// <summary>
    /// Holds the subscriptions returned by the UI widgets' StartListening and the delayed win and
    /// lose timers, so FreeObjects can end them all at once.
    /// </summary>
    protected UniRx.CompositeDisposable mEventResources
        = new UniRx.CompositeDisposable();

    protected List<CharacterInfoPanel> mCharacterInfoPanelList
        = new List<CharacterInfoPanel>();

    protected UnisonCutin mUnionCutin;

    protected MenuScreen mMenuScreen;
    protected ContinueScreen mContinueScreen;
    protected Battle.Main.ExpResultScreen mQuestResultScreen;
    protected Battle.Main.RewardResultScreen mQuestRewardScreen;
    protected Battle.Main.BattleRewardScreen mBattleRewardScreen;

    protected TutorialPlayer mTutorialPlayer;

    protected Action mOnClose;
    protected bool mChangeSceneDone;
    protected bool mIsTutorialLock;

    protected Action mOnSpecialSkillDelegate;
    protected Action mOnEnemyMove;
    protected Action mOnAttack;

    /// <summary>
    /// The fast-mode flags scale gauges in UpdateBattle: unison fills 10 times faster, summon
    /// points 3 times and the enemy move gauge 5 times; mIsChainAttackCertainty makes MoveBreak
    /// always succeed.
    /// </summary>
    protected bool mIsUnisonPointFastMode;
    protected bool mIsSummonPointFastMode;
    protected bool mIsMoveGaugeFastMode;
    protected bool mIsChainAttackCertainty;
    protected bool mIsBlockSpecialSkillEffect;

    protected WebAPI.Gen.EndBattle.EndBattleResponse.ResultCompRewardInfo mResultCompRewardInfo;

    protected bool mIsLockDialog;

    protected RunSpeed mSpeed;
    /// <summary>
    /// Unity time scale chosen by SetSpeed; the TimeScale property reports 0.1 instead while the
    /// boss-dead slow motion runs.
    /// </summary>
    protected float mTimeScale;

    protected bool mIsDraggingCharacter;
    protected int mDraggingCharacterId;
    protected int mDraggingHitCircleId;

    /// <summary>
    /// Indexed by PlayerStatus.ListId; ClearFieldEnemyInfo plays a finish voice for each flagged
    /// player and then resets every flag to false.
    /// </summary>
    protected bool[] mLastAttackVoice = new bool[5];

    protected Battle.Main.SaveInfos mSaveInfos;

    /// <summary>
    /// Set while a skill or result sequence runs; input handlers check it and reject requests with
    /// the error sound.
    /// </summary>
    protected bool mIsBlockUI;

    protected SummonRankButton mSummonRankButton;
    protected SupportButton mSupporterButton;

    protected Circle mCircleObject;
    /// <summary>
    /// One timestamp shared by the cutin waits, the logo effects and the move scroll; each starter
    /// overwrites it, so these sequences rely on not overlapping.
    /// </summary>
    protected float mAnimStartTime;

    protected UICamera mCommonCamera;
    /// <summary>
    /// One bit per entry of Colliders; a set bit disables that collider, see UpdateUiMask.
    /// </summary>
    protected uint mMaskUI;
    /// <summary>
    /// Guards the continue and retire buttons against repeated taps until the running request
    /// finishes or its dialog closes.
    /// </summary>
    protected bool mIsViewContinueDialog;
    /// <summary>
    /// The warning trigger last sent, so the warning sound and trigger fire only when the band
    /// changes, not every frame.
    /// </summary>
    protected string mWarningAnimationTrigger;

    /// <summary>
    /// Enemy position icons ordered front first; index 0 belongs to the enemy currently fighting or
    /// about to sortie.
    /// </summary>
    protected List<GameObject> mEnemyPositionIcon = new List<GameObject>();

    protected GameObject mEnemyStandingPositionObject;
    protected Animator mGroundAnimator;
    protected Ground mGround;

    protected bool mIsDrawEffect;

    protected DamagePopupManager mDamagePopupManager;
    protected DamageEffectManager mDamageEffectManager;
    protected ParamFluctuateEffectManager mParamFluctuateEffectManager;

    protected GameState mGameState;

    /// <summary>
    /// Enemy index at the moment a skill chain was requested; ExecSkillChain cancels the chain if
    /// the current enemy has changed by the time the cutin ends.
    /// </summary>
    protected int mSkillChainTargetEnemyIndex;

    protected float mStageWayLength;

    protected bool mIsUsingItemTablet;
    protected bool mIsUsingItemProtection;
    protected float mTabletStatusUpValue;

    protected bool mIsWin;

    protected string mMainBgmId;

    /// <summary>
    /// Drop rank set from outside through EnemyDropItemRank; only values 1 to 4 produce a drop
    /// effect and count.
    /// </summary>
    protected int mEnemyDropItemRank = 0;

    protected bool mIsBossDeadSlow;

    /// <summary>
    /// Indexed by PositionName (0 to 5); null marks an empty place.
    /// </summary>
    public PlayerStatus[] mFieldInfo;
    public List<PlayerStatus> mPlayerStatusList;
    public List<EnemyStatus> mEnemyStatusList;

    protected bool mIsJumpingEnemy;
    protected int mSpecialSkillCutinId;
    protected bool mIsExecShuffle;
    protected bool mIsShuffling;
    protected bool mIsMovingReverse;
    protected bool mIsExecResetMovePoint;
    protected int mSpecialSkillSetId;
    protected bool mIsRotating;
    protected bool mIsMoveGaugeWarning;
    /// <summary>
    /// Minimum gap kept between consecutive enemies and the distance threshold used when deciding
    /// positions after an enemy is cleared.
    /// </summary>
    protected int mCharacterLowestDistance;
    protected bool mIsExecSpecialSkillAttack;
    protected bool mIsSpecialSkillAttacking;
    protected bool mIsDrawSpecialSkillCutin;
    protected float mMoveAttackTimer;
    /// <summary>
    /// Sum of field players' resist values, subtracted from the enemy's move point gain each frame;
    /// recomputed by UpdateMovePointDecrease.
    /// </summary>
    protected int mMovePointDecreaseValue;
    protected bool mIsExecSupporterSkill;
    protected bool mIsSupporterSkillInvoking;
    protected bool mReverseScrollSkip;
    protected bool mIsExecSkillChain;
    protected bool mIsSkillChainAttacking;
    /// <summary>
    /// The non-null entries of mFieldInfo in place order, rebuilt whenever a player enters or
    /// leaves a place.
    /// </summary>
    protected List<PlayerStatus> mFieldPlayers;
    /// <summary>
    /// Maps a source place id to a destination place id for the pending shuffle.
    /// </summary>
    protected Dictionary<short, short> mShufflePositionList;
    protected PlayerPositionIcon mPlayerPositionIcon;
    protected bool mIsPlayersStateAllWait;
    protected bool mIsExecEnemyMove;
    protected EnemyStatus mFieldEnemy;
    /// <summary>
    /// Set at the enemy's MoveStart event so the move covers mDecreasedMoveDistance in 1.75
    /// seconds; mMovePositionResult is where that move stops.
    /// </summary>
    protected float mEnemyMoveSpeed;
    protected bool mIsEnemyMoveScroll;
    protected int mMovePositionResult;
    protected bool mIsEnemyStateWait;
    /// <summary>
    /// Bond level rows sorted by level ascending, so level n is read from index n - 1.
    /// </summary>
    protected Data.Gen.MstBattleBondsLevel[] mMstSummonLevel;
    protected int mNextSummonCost;
    protected int mSummonCostUpRate;
    protected int mMaxSummonPoints;
    protected int mMaxUnisonPoints;
    protected int mUnisonCountUpRate;
    protected string mUnisonRankName;
    /// <summary>
    /// The enemy's move distance after any ENEMY_MOVE_DECRESE leader skill, recomputed every
    /// ON_GAME frame and never below 1.
    /// </summary>
    protected int mDecreasedMoveDistance;
    protected Battle.Main.LeaderSkill mLeaderSkill;
    protected Battle.Main.LeaderSkill mSupporterSkill;

    #endregion

    #region Property

    public static BattleMainScene Instance
    {
        get { return mInstance; }
    }

    public BattleMainSceneContext.ContextResult Context
    {
        get { return mContextResult; }
    }

    public bool IsBlockUI
    {
        get { return mIsBlockUI; }
        set { mIsBlockUI = value; }
    }

    public Battle.Main.SaveInfos SaveInfos
    {
        get { return mSaveInfos; }
    }

    public bool IsJumpingEnemy
    {
        get { return mIsJumpingEnemy; }
        set { mIsJumpingEnemy = value; }
    }

    public GameState GameStatus
    {
        get { return mGameState; }
        set { mGameState = value; }
    }

    public float TimeScale
    {
        // Returns 0.1 while the boss-dead slow motion is active, whatever speed the player chose.
        get { return !mIsBossDeadSlow ? mTimeScale : 0.1f; }
    }

    public int SummonLevel
    {
        // Like the other SaveInfos-backed getters here, yields 0 before SetContext has assigned
        // mSaveInfos.
        get { return null != mSaveInfos ? mSaveInfos.SummonLevel : 0; }
    }

    public int NextSummonCost
    {
        get { return mNextSummonCost; }
    }

    public int SummonPoints
    {
        // SummonPoints is stored as a float in SaveInfos; the getter truncates it, so 12.9 points
        // reads as 12.
        get { return null != mSaveInfos ? (int)mSaveInfos.SummonPoints : 0; }
        set { mSaveInfos.SummonPoints = value; }
    }

    public int MaxSummonPoints
    {
        get { return mMaxSummonPoints; }
    }

    public int UnisonPoints
    {
        get { return null != mSaveInfos ? (int)mSaveInfos.UnisonPoints : 0; }
    }

    public int MaxUnisonPoints
    {
        get { return mMaxUnisonPoints; }
    }

    public List<PlayerStatus> FieldPlayers
    {
        get { return mFieldPlayers; }
    }

    public bool[] LastAttackVoice
    {
        get { return mLastAttackVoice; }
        set { mLastAttackVoice = value; }
    }

    public List<CharacterInfoPanel> CharacterInfoPanelList
    {
        get { return mCharacterInfoPanelList; }
    }

    public EnemyStatus FieldEnemy
    {
        get { return mFieldEnemy; }
    }

    public PlayerStatus[] FieldInfo
    {
        get { return mFieldInfo; }
    }

    public List<PlayerStatus> PlayerStatusList
    {
        get { return mPlayerStatusList; }
    }

    public List<EnemyStatus> EnemyStatusList
    {
        get { return mEnemyStatusList; }
    }

    public int CurrentEnemyIndex
    {
        get { return null != mSaveInfos ? mSaveInfos.CurrentEnemyIndex : 0; }
    }

    public int EnemyDropItemRank
    {
        set { mEnemyDropItemRank = value; }
    }

    public float WayLength
    {
        get { return mStageWayLength; }
    }

    public Battle.Main.LeaderSkill LeaderSkill
    {
        get { return mLeaderSkill; }
    }

    public float CurrentPosition
    {
        get { return null != mSaveInfos ? mSaveInfos.StageCurrentPostion : 0f; }
    }

    public int CharacterLowestDistance
    {
        get { return mCharacterLowestDistance; }
    }

    public float RestDistance
    {
        // Distance the enemy still has to cover before reaching the end; with a way of 1000 and a
        // current position of 650 it returns 350.
        get { return mStageWayLength - (null != mSaveInfos ? mSaveInfos.StageCurrentPostion : 0f); }
    }

    public bool IsBossDeadSlow
    {
        get { return mIsBossDeadSlow; }
        set { mIsBossDeadSlow = value; }
    }

    public bool IsExecEnemyMove
    {
        get { return mIsExecEnemyMove; }
    }

    public bool IsExecShuffle
    {
        get { return mIsExecShuffle; }
    }

    public bool IsSupporterSkillInvoking
    {
        get { return mIsSupporterSkillInvoking; }
        set { mIsSupporterSkillInvoking = value; }
    }

    public int DecreasedMoveDistance
    {
        get { return mDecreasedMoveDistance; }
    }

    public float HarfCostCount
    {
        get { return mSaveInfos.SkillHarfCostCount; }
    }

    public float HarfCostRate
    {
        get { return mSaveInfos.SkillHarfCostRate; }
    }

    public bool IsExecSkillChain
    {
        get { return mIsExecSkillChain; }
    }

    public bool IsSkipChangeAction
    {
        get
        {
            // True while a chain, an enemy move, a shuffle or a special skill is running.
            return mIsExecSkillChain || mIsExecEnemyMove || mIsShuffling ||
                   mIsExecSpecialSkillAttack || mIsSpecialSkillAttacking;
        }
    }

    public bool IsSpecialSkillAttackSection
    {
        get { return mIsExecSpecialSkillAttack || mIsSpecialSkillAttacking; }
    }

    public bool IsLockAction
    {
        get
        {
            // Blocks player actions during any skill, chain, shuffle or enemy move, and also in
            // ON_GAME when no enemy is on the field, for example between enemies.
            return IsSpecialSkillAttackSection || mIsExecSupporterSkill || mIsSupporterSkillInvoking ||
                   mIsExecSkillChain || mIsSkillChainAttacking || mIsShuffling || mIsExecEnemyMove ||
                   (null == mFieldEnemy && GameState.ON_GAME == mGameState);
        }
    }

    public bool IsLockSortie
    {
        get
        {
            // Same as IsLockAction except that a running shuffle does not block sortie and
            // strengthening.
            return IsSpecialSkillAttackSection || mIsExecSupporterSkill || mIsSupporterSkillInvoking ||
                   mIsExecSkillChain || mIsSkillChainAttacking || mIsExecEnemyMove ||
                   (null == mFieldEnemy && GameState.ON_GAME == mGameState);
        }
    }

    public bool IsLockUpPoint
    {
        get
        {
            // Pauses gauge growth and timers while skills or chains run or the enemy is jumping;
            // unlike the other locks, enemy moves and shuffles do not count.
            return IsSpecialSkillAttackSection || mIsExecSupporterSkill || mIsSupporterSkillInvoking ||
                   mIsExecSkillChain || mIsSkillChainAttacking || mIsJumpingEnemy;
        }
    }

    public bool IsTutorialLock
    {
        get { return mIsTutorialLock; }
        set { mIsTutorialLock = value; }
    }

    public bool IsMoveGaugeFastMode
    {
        set { mIsMoveGaugeFastMode = value; }
    }

    public bool IsSkillChainAttacking
    {
        get { return mIsSkillChainAttacking; }
    }

    public bool IsChainAttackCertainty
    {
        set { mIsChainAttackCertainty = value; }
    }

    public bool IsUnisonPointFastMode
    {
        set { mIsUnisonPointFastMode = value; }
    }

    public bool IsSummonPointFastMode
    {
        set { mIsSummonPointFastMode = value; }
    }

    public bool IsBlockSpecialSkillEffect
    {
        get { return mIsBlockSpecialSkillEffect; }
        set { mIsBlockSpecialSkillEffect = value; }
    }

    public SummonRankButton SummonRankButton
    {
        get { return mSummonRankButton; }
    }

    public int MaxSummonLevel
    {
        // The number of bond level rows, which is also the highest level LevelUpSummonPower
        // allows.
        get { return mMstSummonLevel.Length; }
    }

    public Ground Ground
    {
        get { return mGround; }
    }

    public Circle Circle
    {
        get { return mCircleObject; }
    }

    public GameObject PlayerPositionIconObject
    {
        get { return mPlayerPositionIcon.gameObject; }
    }

    public GameObject FrontEnemyPositionIconObject
    {
        // Null when no enemy icon exists, otherwise the icon of the front enemy.
        get { return 0 == mEnemyPositionIcon.Count ? null : mEnemyPositionIcon[0].gameObject; }
    }

    public DamagePopupManager DamagePopupManager
    {
        get { return mDamagePopupManager; }
    }

    public DamageEffectManager DamageEffectManager
    {
        get { return mDamageEffectManager; }
    }

    public ParamFluctuateEffectManager ParamFluctuateEffectManager
    {
        get { return mParamFluctuateEffectManager; }
    }

    public bool IsDraggingCharacter
    {
        get { return mIsDraggingCharacter; }
        set { mIsDraggingCharacter = value; }
    }

    public int DraggingCharacterId
    {
        get { return mDraggingCharacterId; }
        set { mDraggingCharacterId = value; }
    }

    public bool IsUsingItemTablet
    {
        get { return mIsUsingItemTablet; }
    }

    public bool IsUsingItemProtection
    {
        get { return mIsUsingItemProtection; }
    }

    public float TabletStatusUpValue
    {
        get { return mTabletStatusUpValue; }
    }

    public RunSpeed Speed
    {
        get { return mSpeed; }
    }

    public bool IsMenuOpen
    {
        get { return null != mMenuScreen ? mMenuScreen.IsOpen : false; }
    }

    public bool IsUsedSupportSkill
    {
        get { return mSaveInfos.IsUsedSupportSkill; }
    }

    public int DropGold
    {
        get { return mSaveInfos.DropGold; }
    }

    public int DropExp
    {
        get { return mSaveInfos.DropExp; }
    }

    public int[] DropItem
    {
        get { return mSaveInfos.DropItem; }
    }

    public bool IsMovingReverse
    {
        get { return mIsMovingReverse; }
    }

    public int DraggingHitCircleId
    {
        get { return mDraggingHitCircleId; }
        set { mDraggingHitCircleId = value; }
    }

    public bool IsRotating
    {
        get { return mIsRotating; }
        set { mIsRotating = value; }
    }

    /// <summary>
    /// Bit flags read by the battle logic: 0x100 blocks the speed button, 32 blocks special skills,
    /// 128 keeps a defeated enemy at 1 HP, 4 stops the lose at the end of the way and the warning
    /// effect, 8 stops move point gain and 512 skips saving after an enemy is cleared.
    /// </summary>
    public uint MaskFunction { get; set; }

    public uint MaskUI
    {
        get { return mMaskUI; }
        // Setting the mask applies it to the colliders at once through UpdateUiMask.
        set
        {
            mMaskUI = value;
            UpdateUiMask();
        }
    }

    public TutorialPlayer TutorialPlayer
    {
        get { return mTutorialPlayer; }
    }

    public Action OnSpecialSkill
    {
        // Invoked every frame while a player or supporter cutin is still playing.
        get { return mOnSpecialSkillDelegate; }
        set { mOnSpecialSkillDelegate = value; }
    }

    public Action OnEnemyMove
    {
        // Invoked when the enemy's MoveEnd animation event has committed its new position.
        get { return mOnEnemyMove; }
        set { mOnEnemyMove = value; }
    }

    public Action OnAttack
    {
        // Invoked on each player "AttackHit" animation event, after the hit is handled.
        get { return mOnAttack; }
        set { mOnAttack = value; }
    }

    GameObject IScene.gameObject
    {
        get { return base.gameObject; }
    }

    #endregion

    /// <summary>
    /// Must be called before Init: it stores the context and builds all battle data that Init and
    /// StartBattle read.
    /// </summary>
    public void SetContext(BattleMainSceneContext context)
    {
        mContext = context;
        // Init が読むので、ここで戦闘の情報を用意しておく
        mContextResult = context.Result;
        InitializeBattle();
    }

    /// <summary>
    /// 事前ロードの結果から戦闘の情報を用意する、中断したバトルならその時の状態に戻す
    /// </summary>
    protected void InitializeBattle()
    {
        // Reads only mContextResult, so SetContext must assign it first. The lists are new List
        // instances holding the same PlayerStatus and EnemyStatus objects as the context.
        var result = mContextResult;
        var stageInfo = result.StageInfo;
        var saveInfos = mSaveInfos = result.SaveInfos;
        // 結果画面は FreeObjects で Context を破棄した後にも読むので写しを持つ
        mPlayerStatusList = new List<PlayerStatus>(result.PlayerStatusList);
        mEnemyStatusList = new List<EnemyStatus>(result.EnemyStatusList);
        mFieldInfo = new PlayerStatus[(int)PositionName.MAX];
        mFieldPlayers = new List<PlayerStatus>();
        mLeaderSkill = stageInfo.LeaderSkill;
        mSupporterSkill = stageInfo.SupporterSkill;
        mStageWayLength = stageInfo.Way;
        // Cast to int, so any fraction of the way-length product is dropped.
        mCharacterLowestDistance = (int)(mStageWayLength * Battle.Const.CHARACTER_LOWEST_DISTANCE);
        // Sorting ascending by level lets UpdateSummonParams read level n at index n - 1.
        mMstSummonLevel = MasterData.All<Data.Gen.MstBattleBondsLevel>().OrderBy(l => l.mbbl_level).ToArray();
        mMaxUnisonPoints = Battle.Const.MAX_UNISON_POINT;
        // Requires SummonLevel to be at least 1, since level 1 reads the first row.
        UpdateSummonParams(saveInfos.SummonLevel);

        var speed = DataStorage.Prefs.Load(Battle.Const.KEY_CONFIG_PLAY_SPEED);
        // With no stored speed NORMAL is used; otherwise the first four bytes are read as the
        // RunSpeed int that SetSpeed writes.
        SetSpeed(null != speed ? (RunSpeed)System.BitConverter.ToInt32(speed, 0) : RunSpeed.NORMAL);

        mDamagePopupManager = new DamagePopupManager(DamagePopupPrefab, BodyObject);
        mDamageEffectManager = new DamageEffectManager(DamageEffectPrefab, BodyObject);
        mParamFluctuateEffectManager = new ParamFluctuateEffectManager(ParamFluctuateEffectPrefab, BodyObject);

        // 特技のカットイン
        mPlayerStatusList.ForEach(p => p.SkillCutinAnimator = NGUITools.AddChild(CutinRoot, p.SkillCutinPrefab).GetComponent<Animator>());
        // The supporter is optional; when present it gets its own cutin animator the same way
        // players do.
        if (null != result.SupporterStatus)
        {
            result.SupporterStatus.SkillCutinAnimator = NGUITools.AddChild(CutinRoot, result.SupporterStatus.SkillCutinPrefab).GetComponent<Animator>();
        }

        // 中断データにあるプレイヤーはその時の状態、ほかは全快で出撃できる状態
        for (int i = 0; i < mPlayerStatusList.Count; i++)
        {
            var player = mPlayerStatusList[i];
            // -1 marks every character as off the field; StartBattle later sorties the ones saved
            // on places.
            player.PositionId = -1;
            // The saved arrays are in roster order, as SaveData writes them, so index i restores
            // the same character; characters beyond PlayerCount start fresh.
            if (i < saveInfos.PlayerCount)
            {
                player.StrengthLevel = saveInfos.PlayerStrengthLevel[i];
                player.Hp = saveInfos.PlayerHp[i];
                player.ReturnCount = saveInfos.PlayerReturnCount[i];
                player.CanSortieInterval = saveInfos.PlayerCanSortieInterval[i];
                player.UnisonUpCount = saveInfos.PlayerUnisonUpCount[i];
                player.UnisonUpRate = saveInfos.PlayerUnisonUpRate[i];
                player.Attack = saveInfos.PlayerAttack[i];
                player.Defence = saveInfos.PlayerDefence[i];
                player.Agility = saveInfos.PlayerAgility[i];
            }
            else
            {
                player.Hp = player.MaxHp;
            }
            player.PrevHp = player.Hp;
            // A positive ReturnCount means the character is still waiting to re-sortie.
            player.CanSortie = player.ReturnCount <= 0f;
        }

        // 倒していない敵は全快、場にいた敵は中断時の体力
        mEnemyStatusList.ForEach(e => e.Hp = e.MaxHp);
        // Restores the field enemy's HP only from real saved data: SaveData writes -1 when no
        // enemy was on the field, PlayerCount is positive only once players were saved, and the
        // index must be in range.
        if (0 <= saveInfos.EnemyHp && 0 < saveInfos.PlayerCount && saveInfos.CurrentEnemyIndex < mEnemyStatusList.Count)
        {
            mEnemyStatusList[saveInfos.CurrentEnemyIndex].Hp = saveInfos.EnemyHp;
        }
        // 位置は先頭の敵から（敗北、コンティニュー時は最初の敵から）保存されている
        if (null != saveInfos.EnemyPositon)
        {
            // Positions are saved for the last enemies sortied; with SortieEnemyCount 5 and three
            // saved positions, the offset is 2 and they go to enemies 2, 3 and 4.
            int offset = saveInfos.SortieEnemyCount - saveInfos.EnemyPositon.Length;
            for (int i = 0; i < saveInfos.EnemyPositon.Length; i++)
            {
                mEnemyStatusList[offset + i].CurrentPosition = saveInfos.EnemyPositon[i];
            }
        }
    }

    /// <summary>
    /// Init の後、中断時の配置に戻して戦闘を始める、敗北画面で中断していればコンティニューを待つ
    /// </summary>
    protected void StartBattle()
    {
        // Runs at the end of Init, after mUnionCutin and the panels have been found.
        var saveInfos = mSaveInfos;

        // アニメーションイベントの通知先
        var unisonDispather = mUnionCutin.Amimator.GetComponent<AnimationEventDispather>();
        // Routes the unison cutin's animation events to UnisonCutinAnimationEvent, and below the
        // chest animation's events to ItemDropAnimationEvent.
        if (null != unisonDispather)
        {
            unisonDispather.SetCallback(gameObject, UnisonCutinAnimationEvent);
        }
        var dropDispather = ItemDropEffectAnimator.GetComponent<AnimationEventDispather>();
        if (null != dropDispather)
        {
            dropDispather.SetCallback(gameObject, ItemDropAnimationEvent);
        }

        // A positive PlayerCount means a resumed battle; field places and enemy icons are rebuilt
        // only then.
        if (0 < saveInfos.PlayerCount)
        {
            for (int place = 0; place < mFieldInfo.Length; place++)
            {
                // FieldPlayerIndexes holds a player Id or -1 per place. mGameState is still its
                // default NOP here, so SetFieldInfo does not charge sortie cost for these
                // restores.
                int id = saveInfos.FieldPlayerIndexes[place];
                var player = mPlayerStatusList.Find(p => p.Id == id);
                if (-1 != id && null != player)
                {
                    SortiePlayer(player.ListId, (PositionName)place);
                }
            }
            // Recreates icons for enemies already sortied and not yet defeated; only the current
            // one is flagged as first.
            for (int i = saveInfos.CurrentEnemyIndex; i < saveInfos.SortieEnemyCount; i++)
            {
                CreateEnemyIcon(i == saveInfos.CurrentEnemyIndex, i);
            }
        }
        // Leader and supporter flags must be set before the unison and move point recalculation,
        // which read IsAffectedLeaderSkill; the sorties above ran those updates before the flags
        // existed.
        SetLeaderSkillEffectFlag();
        SetSupporterSkillEffectFlag();
        UpdateUnisonParams();
        UpdateMovePointDecrease();

        // A battle saved on the lose screen resumes there: the enemy is recreated in WAIT, the
        // player icon is added and LOSE makes the next Update play the lose sequence and open the
        // continue screen.
        if (saveInfos.IsLoseScreen)
        {
            mFieldEnemy = mEnemyStatusList[saveInfos.CurrentEnemyIndex];
            CreateFieldEnemyObject(mFieldEnemy, true);
            var obj = NGUITools.AddChild(RestGaugeTransform.gameObject, PlayerPositionIconPrefab);
            NGUITools.SetChildLayer(obj.transform, LayerMask.NameToLayer("BattleFront"));
            mPlayerPositionIcon = obj.GetComponent<PlayerPositionIcon>();
            mPlayerPositionIcon.StartListening();
            mGameState = GameState.LOSE;
        }
        else
        {
            // WAIT plays the battle start animation and then waits for OnClickBattleStartTap.
            mGameState = GameState.WAIT;
        }
    }

    /// <summary>
    /// 毎フレームの戦闘処理
    /// </summary>
    public void Update()
    {
        // Does nothing until SetContext has provided save data.
        if (null != mSaveInfos)
        {
            UpdateBattle();
        }
    }

    /// <summary>
    /// シーンの初期化を行う
    /// </summary>
    /// <returns></returns>
    public System.Collections.IEnumerator Init()
    {
        // 背景位置用オブジェクト
        mCircleObject = FindObjectOfType<Circle>();

        // 敵のstandingPosition
        mEnemyStandingPositionObject = FindObjectOfType<EnemyStandingPositionObject>().gameObject;

        // 名前パネル
        UpdateCharacterInfoPanel();

        // The same lookups as SetupDisplayObjects, except that header and footer come from
        // CommonUI below.
        mGroundAnimator = FindObjectOfType<Ground>().Animator;

        mGround = FindObjectOfType<Ground>();

        // スクリーンオブジェクト
        mMenuScreen = FindObjectOfType<MenuScreen>();
        mContinueScreen = FindObjectOfType<ContinueScreen>();
        mQuestResultScreen = FindObjectOfType<ExpResultScreen>();
        mQuestRewardScreen = FindObjectOfType<RewardResultScreen>();
        mBattleRewardScreen = FindObjectOfType<BattleRewardScreen>();
        // The result, reward, menu and continue screens start hidden and are opened only when
        // needed.
        mMenuScreen.gameObject.SetActive(false);
        mContinueScreen.gameObject.SetActive(false);
        mQuestResultScreen.gameObject.SetActive(false);
        mQuestRewardScreen.gameObject.SetActive(false);
        mBattleRewardScreen.gameObject.SetActive(false);

        mUnionCutin = FindObjectOfType<UnisonCutin>();
        mTutorialPlayer = FindObjectOfType<TutorialPlayer>() as TutorialPlayer;

        // Each widget's StartListening returns a subscription that is added to mEventResources, so
        // FreeObjects ends them together.
        FindObjectOfType<SummonPoints>().StartListening().AddTo(mEventResources);
        FindObjectOfType<SkillChainButton>().StartListening().AddTo(mEventResources);
        FindObjectOfType<EnemyInfoPanel>().StartListening().AddTo(mEventResources);
        FindObjectOfType<WayInfoPanel>().StartListening().AddTo(mEventResources);
        FindObjectOfType<ChargeGauge>().StartListening().AddTo(mEventResources);
        FindObjectOfType<Ground>().StartListening().AddTo(mEventResources);
        mSummonRankButton = FindObjectOfType<SummonRankButton>();
        mSummonRankButton.StartListening().AddTo(mEventResources);
        mSupporterButton = FindObjectOfType<SupportButton>();
        // The supporter status may be null when no supporter joined; it is passed on unchanged.
        mSupporterButton.StartListening(mContextResult.SupporterStatus).AddTo(mEventResources);

        // 前のシーンが隠していても見つかるよう CommonUI のものを使う
        mCommonHeader = CommonUI.Instance.Header;
        mCommonHeader.gameObject.SetActive(false);
        mCommonFooter = CommonUI.Instance.Footer;
        mCommonFooter.gameObject.SetActive(false);

        // Called only after every lookup above, because StartBattle uses the cutin, the circle,
        // the panels and the ground.
        StartBattle();

        // チュートリアルのバトルは台本で進める
        switch (TutorialController.GetInProgressFlag())
        {
            // Tutorial battles run a scripted coroutine alongside the normal battle loop.
            case TutorialFlag.BattleQuest1:
                StartCoroutine(mTutorialPlayer.BattleQuest1());
                break;
            case TutorialFlag.BattleQuest2:
                StartCoroutine(mTutorialPlayer.BattleQuest2());
                break;
        }

        yield break;
    }

    /// <summary>
    /// シーン終了時のメモリ解放を行う
    /// </summary>
    /// <returns></returns>
    public System.Collections.IEnumerator Unload()
    {
        // 強制的にキャラを消す
        mCharacterInfoPanelList.ForEach(p =>
        {
            // Destroys each panel component without first calling StopListening or Dispose.
            Destroy(p);
        });
        mCharacterInfoPanelList.Clear();

        yield break;
    }

    /// <summary>
    /// シーン移動で破棄時のメモリ解放を行う
    /// </summary>
    /// <returns></returns>
    public System.Collections.IEnumerator Dispose()
    {
        // Releases battle objects first, then shows the shared header and footer again that Init
        // hid.
        FreeObjects();

        if (null != mCommonFooter)
        {
            mCommonFooter.gameObject.SetActive(true);
        }
        if (null != mCommonHeader)
        {
            mCommonHeader.gameObject.SetActive(true);
        }

        // TimeScaleを戻しておく
        Time.timeScale = 1f;

        yield break;
    }

    /// <summary>
    /// Releases everything the battle created. It can run several times (Dispose, OnDestroy and
    /// error paths all call it), so each block checks for null and clears what it frees. Afterwards
    /// mFieldInfo, mGround and the effect managers are null and the context is disposed; later code
    /// may only rely on mContextResult, mSaveInfos and the copied status lists.
    /// </summary>
    protected void FreeObjects()
    {
        mCharacterInfoPanelList.ForEach(p =>
        {
            if (null != p)
            {
                p.SDCharacterAnimator = null;
                p.Dispose();
            }
        });

        // Ends every UI subscription and pending win or lose timer registered in mEventResources.
        mEventResources.Dispose();
        mEventResources.Clear();

        if (null != mPlayerPositionIcon)
        {
            Destroy(mPlayerPositionIcon.gameObject);
            mPlayerPositionIcon = null;
        }

        // The field enemy's whole GameObject is destroyed; the loop below destroys only the
        // Controller component of every enemy and clears the reference.
        if (null != this.mFieldEnemy)
        {
            BattleObject controller = mFieldEnemy.Controller;
            if (null != controller)
            {
                controller.StopListening();
                Destroy(controller.gameObject);
            }
        }
        if (null != this.mEnemyStatusList)
        {
            this.mEnemyStatusList.ForEach(e =>
            {
                if (null != e.Controller)
                {
                    Destroy(e.Controller);
                    e.Controller = null;
                }
            });
        }

        this.mGround = null;
        this.mFieldInfo = null;
        if (null != this.mParamFluctuateEffectManager)
        {
            this.mParamFluctuateEffectManager.usingObjects.ForEach(e =>
            {
                Destroy(e);
            });
            this.mParamFluctuateEffectManager.objectsPool.ToList().ForEach(e =>
            {
                Destroy(e);
            });
            this.mParamFluctuateEffectManager = null;
        }
        if (null != this.mDamageEffectManager)
        {
            this.mDamageEffectManager.usingObjects.ForEach(e =>
            {
                Destroy(e);
            });
            this.mDamageEffectManager.objectsPool.ToList().ForEach(e =>
            {
                Destroy(e);
            });
            this.mDamageEffectManager = null;
        }
        if (null != this.mDamagePopupManager)
        {
            this.mDamagePopupManager.usingObjects.ForEach(e =>
            {
                Destroy(e);
            });
            this.mDamagePopupManager.objectsPool.ToList().ForEach(e =>
            {
                Destroy(e);
            });
            this.mDamagePopupManager = null;
        }
        // Disposes the loaded context; mContextResult keeps its own reference for later reads.
        if (null != mContext)
        {
            mContext.Dispose();
            mContext = null;
        }
        if (null != this.mEnemyPositionIcon)
        {
            mEnemyPositionIcon.Clear();
        }

        // Also resets the engine time scale here, because error paths call FreeObjects without
        // going through Dispose.
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Resourceの初期化を行います
    /// </summary>
    public void Awake()
    {
        // Registers the static instance before any other code can ask for it.
        mInstance = this;

        var uiRoot = GameObject.FindObjectOfType<UIRoot>();
        mUIRootPanel = uiRoot.gameObject.GetComponent<UIPanel>();

        // Order matters: SpecialSkillToEnemy calls the entry whose index equals
        // SpecialSkill.EffectType.
        mPlayerSpecialSkillDelegateList = new System.Action<PlayerStatus>[]
        {
            SpecialSkiilDelegate1,
            SpecialSkiilDelegate2,
            SpecialSkiilDelegate3,
            SpecialSkiilDelegate4,
            SpecialSkiilDelegate5,
        };
    }

    /// <summary>
    /// Resourceの解放を行います
    /// </summary>
    public void OnDestroy()
    {
        FreeObjects();

        mInstance = null;
    }

    /// <summary>
    /// アプリがサスペンドになった時のイベントハンドラ
    /// </summary>
    /// <param name="isPause"></param>
    private void OnApplicationPause(bool isPause)
    {
        if (null != mMenuScreen)
        {
            // Auto-opens the menu when the app is suspended, unless it is already open or bit 0 of
            // MaskUI, which LockMenuButton sets, blocks the menu.
            if (isPause && !mMenuScreen.IsOpen && 0u == (MaskUI & 1u))
            {
                OnMenu();
            }
        }
    }

    /// <summary>
    /// 戦闘続行ボタン
    /// </summary>
    public void OnClickContinueButton()
    {
        // The guard is cleared again by ContinueBattle on success or by the shortage dialog's
        // close callback.
        if (!mIsViewContinueDialog)
        {
            mIsViewContinueDialog = true;
            // Errors from ContinueBattle, including the rethrown exchange failure, free the battle
            // objects and go to the global error handler.
            Observable.FromCoroutine(ContinueBattle).Subscribe(_ => { }, ex =>
            {
                FreeObjects();
                SceneManager.ErrorHandler(ex);
            });
        }
    }

    /// <summary>
    /// Shares the continue guard so retire and continue cannot both start; Lose then asks for
    /// confirmation.
    /// </summary>
    public void OnClickEliminatedBattle()
    {
        if (!mIsViewContinueDialog)
        {
            mIsViewContinueDialog = true;
            EliminatedBattle();
        }
    }

    /// <summary>
    /// ポーズメニューボタン
    /// </summary>
    public void OnClickMenuButton()
    {
        // The menu cannot open while bit 0 of MaskUI is set or before the battle has started (WAIT
        // or NOP).
        if (!mMenuScreen.IsOpen && 0u == (MaskUI & 1u) && GameState.WAIT != GameStatus &&
            GameState.NOP != GameStatus)
        {
            SoundManager.Play(SoundID.SE_0015, false, 2);
            OnMenu();
        }
    }

    /// <summary>
    /// 絆レベルアップボタン
    /// </summary>
    public void OnClickSummonPowerButton()
    {
        // Plays the rank-up effect only when LevelUpSummonPower actually raised the level.
        if (LevelUpSummonPower())
        {
            mSummonRankButton.ShowEffect();
        }
    }

    /// <summary>
    /// 助っ人ボタン
    /// </summary>
    public void OnClickSupporterButton()
    {
        SupporterStatus supporter = mContextResult.SupporterStatus;
        // The supporter can be called once per battle: a successful request sets IsPushedButton
        // and SaveInfos.IsUsedSupportSkill.
        if (false == mSupporterButton.IsPushedButton)
        {
            if (false == IsJumpingEnemy &&
                GameStatus == GameState.ON_GAME &&
                null != mContextResult.SupporterStatus &&
                false == IsLockAction &&
                supporter.SkillCost <= SummonPoints)
            {
                // Only starts the cutin; the cost is charged later by ExecSupportSkill.
                RequestSupportSkill();
                mSupporterButton.IsPushedButton = mSaveInfos.IsUsedSupportSkill = true;
            }
            else
            {
                SoundManager.Play(SoundID.SE_0007, false, 2);
            }
        }
        else
        {
            SoundManager.Play(SoundID.SE_0007, false, 2);
        }
    }

    /// <summary>
    /// 戦闘開始タップ
    /// </summary>
    public void OnClickBattleStartTap()
    {
        // The lazy task is started immediately; the tap sound plays without waiting for the fade.
        var task = Observable.FromCoroutine(this.BattleStartEffectFade).ToLazyTask();
        task.Start();
        SoundManager.Play(SoundID.SE_0002, false, 2);
    }

    /// <summary>
    /// Waits a fixed 1.75 seconds of scaled time, then moves to ENEMY_SORTIE and creates the player
    /// position icon; clearing mIsDrawEffect lets later logo effects start fresh.
    /// </summary>
    protected System.Collections.IEnumerator BattleStartEffectFade()
    {
        ScreenEffectAnimator.SetTrigger("BattleStartTap");

        // 演出待ち
        float animLength = ScreenEffectAnimator.GetCurrentAnimatorStateInfo(0).length;
        animLength = 1.75f;
        yield return new WaitForSeconds(animLength);

        mGameState = GameState.ENEMY_SORTIE;
        mIsDrawEffect = false;

        var obj = NGUITools.AddChild(RestGaugeTransform.gameObject, PlayerPositionIconPrefab);
        NGUITools.SetChildLayer(obj.transform, LayerMask.NameToLayer("BattleFront"));
        mPlayerPositionIcon = obj.GetComponent<PlayerPositionIcon>();
        mPlayerPositionIcon.StartListening();

        yield return null;
    }

    /// <summary>
    /// ゲームスピードボタン押下
    /// </summary>
    public void OnClickChangeSpeedButton()
    {
        // Bit 0x100 of MaskFunction disables the speed button.
        if (0u == (MaskFunction & 0x00000100u))
        {
            int speedType = (int)Speed;
            // Cycles NORMAL to FAST to VERY_FAST and back to NORMAL: 1 % 3 + 1 = 2, 2 % 3 + 1 = 3
            // and 3 % 3 + 1 = 1. VERY_SLOW moves to NORMAL and ULTRA_FAST to FAST.
            speedType %= 3;
            SetSpeed((RunSpeed)(speedType + 1));

            // SetSpeed only stores the scale, so it is applied to the engine here.
            Time.timeScale = mTimeScale;
            SoundManager.Play(SoundID.SE_0015, false, 2);
        }
    }

    /// <summary>
    /// 速度設定
    /// </summary>
    /// <param name="speed"></param>
    public void SetSpeed(RunSpeed speed)
    {
        // Indexed by the RunSpeed value: VERY_SLOW 0.1, NORMAL 1, FAST 1.5, VERY_FAST 2,
        // ULTRA_FAST 5.
        float[] TIME_SCALE = new float[] { 0.1f, 1f, 1.5f, 2f, 5f };

        mSpeed = speed;
        mTimeScale = TIME_SCALE[(int)speed];

        UpdateSpeedButton();

        // Stored as the four bytes of the int so InitializeBattle can read it back with
        // BitConverter.ToInt32.
        DataStorage.Prefs.Write("battle_config_play_speed",
                                System.BitConverter.GetBytes((int)mSpeed));
    }

    /// <summary>
    /// 終了前処理（後片付け） リザルト画面へ
    /// </summary>
    /// <returns></returns>
    protected System.Collections.IEnumerator GotoNextscene()
    {
        // Cleared at the start and set only after ChangeScene has been requested.
        mChangeSceneDone = false;

        var status = TutorialController.GetInProgressFlag();

        string epilogue = mContextResult.SaveInfos.EpilogueUrl;

        // クエストリザルト用引数作成
        QuestSceneContext context = null;
        // The quest scene receives the completion reward's prefecture, description and difficulty
        // when the server sent one, otherwise a context built from 0.
        if (null != mResultCompRewardInfo)
        {
            context = new QuestSceneContext(
                                mResultCompRewardInfo.area_prefecture,
                                mResultCompRewardInfo.description,
                                mResultCompRewardInfo.difficulity);
        }
        else
        {
            context = new QuestSceneContext(0);
        }

        // In an epilogue tutorial step with no epilogue script, the step is reported finished
        // before leaving; a failed report frees objects and stops.
        if (IsTutorialEpilogueState() && string.IsNullOrEmpty(epilogue))
        {
            // Any epilogue status other than EpilogueQuest1 reports EpilogueQuest2.
            var flag = (status == TutorialFlag.EpilogueQuest1) ? TutorialFlag.EpilogueQuest1 : TutorialFlag.EpilogueQuest2;
            var flagSender = TutorialController.SendFinishFlag(flag).ToLazyTask();
            yield return flagSender.Start();
            if (null != flagSender.Exception)
            {
                FreeObjects();
                SceneManager.ErrorHandler(flagSender.Exception);
                yield break;
            }
        }

        // Only a win with an epilogue script goes through the talk scene, which then leads to the
        // quest scene; every other outcome goes straight to the quest scene.
        if (false == string.IsNullOrEmpty(epilogue) && mIsWin)
        {
            var talkSceneContext = new TalkSceneContext();
            talkSceneContext.SetNextScene<QuestSceneContext>("QuestScene",
                context, false);
            talkSceneContext.ScriptPath = epilogue;
            SceneManager.ChangeScene<TalkSceneContext>("TalkScene", talkSceneContext, false);
        }
        else
        {
            SceneManager.ChangeScene<QuestSceneContext>("QuestScene", context, true);
        }

        mChangeSceneDone = true;

        yield break;
    }

    /// <summary>
    /// バトル情報を保存
    /// </summary>
    /// <param name="saveInfos"></param>
    /// <param name="main"></param>
    public static bool SaveData(Battle.Main.SaveInfos saveInfos,
                                BattleMainScene main = null)
    {
        // Returns true only when MsgPack produced bytes and they were written.
        bool result = false;

        saveInfos.Version = "1";
        
        // 場に出ている情報を保存
        if (null != main)
        {
            // With a scene given, each place stores the player Id or -1 for empty; StartBattle
            // maps the Ids back to players.
            var field = main.mFieldInfo;
            var fieldCount = field.Length;
            for (int i = 0; i < fieldCount; i++)
            {
                saveInfos.FieldPlayerIndexes[i] = (null != field[i]) ? field[i].Id : -1;
            }

            // The per-player arrays are rebuilt at roster size and filled in roster order, which
            // InitializeBattle relies on when restoring by index.
            var playerList = main.PlayerStatusList.ToArray();
            int size = playerList.Length;
            saveInfos.PlayerCount = size;
            saveInfos.PlayerHp = new float[size];
            saveInfos.PlayerStrengthLevel = new int[size];
            saveInfos.PlayerReturnCount = new float[size];
            saveInfos.PlayerListId = new int[size];
            saveInfos.PlayerCanSortieInterval = new float[size];
            saveInfos.PlayerUnisonUpCount = new float[size];
            saveInfos.PlayerUnisonUpRate = new float[size];
            saveInfos.PlayerAttack = new float[size];
            saveInfos.PlayerDefence = new float[size];
            saveInfos.PlayerAgility = new float[size];
            for (int i = 0; i < size; i++)
            {
                PlayerStatus player = playerList[i];
                if (null != player)
                {
                    saveInfos.PlayerListId[i] = player.ListId;
                    saveInfos.PlayerHp[i] = player.Hp;
                    saveInfos.PlayerStrengthLevel[i] = player.StrengthLevel;
                    saveInfos.PlayerReturnCount[i] = player.ReturnCount;
                    saveInfos.PlayerCanSortieInterval[i] = player.CanSortieInterval;
                    saveInfos.PlayerUnisonUpCount[i] = player.UnisonUpCount;
                    saveInfos.PlayerUnisonUpRate[i] = player.UnisonUpRate;
                    saveInfos.PlayerAttack[i] = player.Attack;
                    saveInfos.PlayerDefence[i] = player.Defence;
                    saveInfos.PlayerAgility[i] = player.Agility;
                }
            }

            // -1 marks that no enemy was on the field; InitializeBattle then leaves every enemy at
            // full HP.
            var enemy = main.mFieldEnemy;
            if (null != enemy)
            {
                saveInfos.EnemyHp = enemy.Hp;
            }
            else
            {
                saveInfos.EnemyHp = -1;
            }
        }

        // Without a scene, only the SaveInfos as it stands is packed, which is how WinImpl calls
        // it.
        var packer = new MsgPack.ObjectPacker();
        var bytes = packer.Pack(saveInfos);
        if (null != bytes)
        {
            DataStorage.Prefs.Write("battle_main_tmp_data", bytes);
            result = true;
        }

        return result;
    }

    /// <summary>
    /// バトル情報の復帰
    /// </summary>
    public static Battle.Main.SaveInfos LoadData()
    {
        // Returns a new SaveInfos when nothing is stored. Stored bytes that fail to unpack are
        // deleted and the same fresh object is returned.
        var result = new Battle.Main.SaveInfos();

        var bytes = DataStorage.Prefs.Load("battle_main_tmp_data");
        if (null != bytes)
        {
            try
            {
                var packer = new MsgPack.ObjectPacker();
                result = packer.Unpack<Battle.Main.SaveInfos>(bytes);
            }
            catch (Exception)
            {
                DeleteData();
            }
        }

        return result;
    }

    /// <summary>
    /// バトル情報を削除
    /// </summary>
    public static void DeleteData()
    {
        DataStorage.Prefs.Delete("battle_main_tmp_data");
    }

    /// <summary>
    /// Spends stones to continue after a loss. On success it puts every remaining enemy back in the
    /// middle of the way, heals all players, resets gauge-related flags and saves, then CONTINUE
    /// plays the continue logo before play resumes.
    /// </summary>
    protected System.Collections.IEnumerator ContinueBattle()
    {
        var saveInfos = mSaveInfos;
        // The exchange call's arguments are passed through unchanged to the server.
        var exchangeStone = CallExchangeStone(4, 1).ToLazyTask();
        yield return exchangeStone.Start();
        if (null != exchangeStone.Exception)
        {
            var apiEx = exchangeStone.Exception as WebAPI.WebAPIException;
            // That error code opens the shortage dialog, whose close callback allows another
            // continue attempt; any other error frees objects and is rethrown to
            // OnClickContinueButton's error handler.
            if (null != apiEx && 90303 == apiEx.ErrorCode)
            {
                var shortage = CommonUI.OpenDialog(ShortagePrefab.gameObject,
                    () => { mIsViewContinueDialog = false; }, true).GetComponent<BattleShortageDialog>();
                shortage.Init(BattleScaneCameras);
            }
            else
            {
                FreeObjects();
                throw exchangeStone.Exception;
            }
        }
        else
        {
            // ボタン押下・リセット
            mContinueScreen.Close();

            var response = exchangeStone.Result;
            PlayerData.Status.Stones = response.total_stones;

            // CONTINUE makes UpdateBattle run DrawLogoEffect, which ends in ON_GAME.
            mGameState = GameState.CONTINUE;
            // Every enemy with an icon restarts at half the way, and each one behind the current
            // enemy is pushed back by the minimum gap times its distance in the queue. With a way
            // of 1000, a gap of 100 and current index 2, enemies 2, 3 and 4 land at 500, 400 and
            // 300.
            mEnemyPositionIcon.ForEach(p =>
            {
                int enemyId = p.GetComponent<EnemyPositionIcon>().EnemyId;
                mEnemyStatusList[enemyId].CurrentPosition = saveInfos.StageCurrentPostion = mStageWayLength / 2;
                int distance = enemyId - CurrentEnemyIndex;
                if (0 < distance)
                {
                    mEnemyStatusList[enemyId].CurrentPosition -= mCharacterLowestDistance * distance;
                }
            });
            // The saved position follows the field enemy, which the loop above placed at half the
            // way.
            saveInfos.StageSavedPosition = mFieldEnemy.CurrentPosition;

            mIsJumpingEnemy = false;
            mIsWin = false;

            UpdateSummonParams(saveInfos.SummonLevel);
            UpdateUnisonParams();
            UpdateMovePointDecrease();

            mIsExecSkillChain = false;

            // プレイヤーステータス初期化
            var playerList = mPlayerStatusList;
            // Every roster character comes back at full HP, out of stun and able to sortie at
            // once.
            foreach (var player in playerList)
            {
                player.Hp = player.MaxHp;
                player.Vitality = (int)Battle.Const.VITALITY_FLAG.OFF;
                player.CanSortie = true;
                player.IsInsideStan = false;
                player.ReturnCount = 0;
            }
            mFieldEnemy.MovePoint = 0;

            mPlayerPositionIcon.IsMoveForward = false;

            // バトル情報再保存
            saveInfos.EnemyPositon = new float[saveInfos.SortieEnemyCount];
            for (int i = 0; i < saveInfos.EnemyPositon.Length; i++)
            {
                saveInfos.EnemyPositon[i] = mEnemyStatusList[i].CurrentPosition;
            }
            saveInfos.NextEnemyAppearTimer = 0;

            mIsBlockUI = false;
            Time.timeScale = mTimeScale;
            mIsViewContinueDialog = false;

            // Clearing these flags makes a later resume start normally instead of on the lose
            // screen.
            saveInfos.IsLoseScreen = false;
            saveInfos.IsSkipPrologue = false;
            SaveData(saveInfos, this);
        }

        yield break;
    }

    /// <summary>
    /// Destroys the field players' and the field enemy's objects before the retire call in
    /// LoseImpl.
    /// </summary>
    protected void UnInitializeBattle()
    {
        mFieldPlayers.ForEach(p =>
        {
            GameObject.Destroy(p.Controller.gameObject);
        });
        if (null != mFieldEnemy)
        {
            GameObject.Destroy(mFieldEnemy.Controller.gameObject);
        }
    }

    /// <summary>
    /// Goes through the same retire confirmation as the menu's retire option.
    /// </summary>
    protected void EliminatedBattle()
    {
        Lose();
    }

    /// <summary>
    /// Only queues the shuffle; UpdateBattle runs ExecShuffle in ON_GAME when no chain, special
    /// skill or supporter skill is pending.
    /// </summary>
    public void RequestShuffle(Dictionary<short, short> list)
    {
        mShufflePositionList = list;
        mIsExecShuffle = true;
    }

    /// <summary>
    /// Rotates all field players one place: dir of 0 or more moves each player to the next higher
    /// place, a negative dir to the next lower one. Nothing happens without an enemy and a living
    /// field player, or while the enemy jumps, a rotation runs, players move backwards, actions are
    /// locked or the UI is blocked.
    /// </summary>
    public void RotateFieldInfo(int dir)
    {
        var players = mFieldPlayers;
        bool result = (null != mFieldEnemy &&
            0 < UniLinq.Enumerable.ToArray(UniLinq.Enumerable.Where(mFieldPlayers, p => 0 < p.Hp)).Length);

        if (result)
        {
            if (mIsJumpingEnemy)
            {
                result = false;
            }
            else if ((players[0].Controller as PlayerObject).GetIsRotating())
            {
                // players[0] exists here because the living-player check above found at least one
                // field player.
                result = false;
            }
            else if (mIsMovingReverse || IsLockAction || IsBlockUI || GameState.ON_GAME != GameStatus)
            {
                result = false;
            }
        }

        if (true == result)
        {
            var temp = UniLinq.Enumerable.ToList(mFieldInfo);
            // Array rotation for dir = 1: [A, B, C, D, E, F] becomes [F, A, B, C, D, E], so the
            // player at place 5 moves to place 0.
            if (0 <= dir)
            {
                var tempData = UniLinq.Enumerable.Last(temp);
                temp.RemoveAt(temp.Count - 1);
                temp.Insert(0, tempData);
            }
            else
            {
                var tempData = UniLinq.Enumerable.First(temp);
                temp.RemoveAt(0);
                temp.Add(tempData);
            }
            mFieldInfo = temp.ToArray();

            players.ForEach(p =>
            {
                int nextId = p.PositionId;
                var character = p.Controller as PlayerObject;

                // Wraps place ids: with dir = 1 place 5 becomes 6 % 6 = 0, with dir = -1 place 0
                // becomes -1, which is set to 5.
                nextId += dir;
                if (0 > nextId)
                {
                    nextId = (int)PositionName.MAX - 1;
                }
                nextId %= (int)PositionName.MAX;

                p.PositionId = nextId;
                character.MoveToStandPosition(nextId);
            });

            // Each standing position is re-linked to the character now at its place, or to none.
            mCircleObject.StandingPositionList.ForEach(s =>
            {
                if (null != mFieldInfo[s.Id])
                {
                    s.RenewCharacterObject(
                        mFieldInfo[s.Id].Controller as PlayerObject);
                }
                else
                {
                    s.RenewCharacterObject(null);
                }
            });

            // Position-matched resist and unison both depend on places, so they are recalculated
            // after the move.
            UpdateMovePointDecrease();
            UpdateUnisonParams();
            // Stays true until cleared through the IsRotating setter; while true, shuffles and
            // enemy moves wait.
            mIsRotating = true;

            SoundManager.Play(SoundID.SE_0005, false, 2);
        }
    }

    /// <summary>
    /// Empties one place and rebuilds mFieldPlayers from the remaining entries; an already empty
    /// place is ignored.
    /// </summary>
    public void RemovePlayerFromFieldInfo(int id)
    {
        if (null != mFieldInfo[id])
        {
            mFieldInfo[id] = null;
            this.mFieldPlayers
                = mFieldInfo.Where(s => null != s).ToList();
            UpdateUnisonParams();
            UpdateMovePointDecrease();
        }
    }

    /// <summary>
    /// パラメータ変動エフェクトを再生
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="effectName"></param>
    public void PlayParamFluctuateEffect(BattleObject controller, string effectName)
    {
        // Takes an instance from the pool and activates it before showing the named effect on the
        // target.
        ParamFluctuateEffect effect
            = mParamFluctuateEffectManager.GetNextInstance();
        effect.gameObject.SetActive(true);
        effect.Show(effectName, controller.gameObject);
    }

    /// <summary>
    /// statusIndex indexes the panel list, which UpdateCharacterInfoPanel sorts by panel Id.
    /// Returns null when the place is taken or sortie is locked.
    /// </summary>
    public PlayerStatus SortiePlayer(int statusIndex, PositionName position)
    {
        return SetFieldInfo(
            mCharacterInfoPanelList[statusIndex],
            mCircleObject.StandingPositionList[(int)position]);
    }

    /// <summary>
    /// id is the panel index; the panel's PlayerListId selects the player. A player not on any
    /// place is ignored.
    /// </summary>
    public void WithdrawalPlayer(int id, float remainTime)
    {
        var characterInfoPanel = mCharacterInfoPanelList[id];
        int listId = characterInfoPanel.PlayerListId;
        var player = mPlayerStatusList[listId];
        int attackId = player.PositionId;
        if (-1 != attackId)
        {
            // The withdrawal sound plays only for a living player.
            if (0 < player.Hp)
            {
                SoundManager.Play(SoundID.SE_0043, false, 2);
            }
            var standingPosition = mCircleObject.StandingPositionList[attackId];
            RemovePlayerFromFieldInfo(attackId);
            standingPosition.OnWithdrawal(characterInfoPanel);
            UpdateUnisonParams();
            UpdateMovePointDecrease();
            // Undoes the HP_UP leader skill (effect 0) applied on entry: with a parameter of 1.2,
            // MaxHp 1200 goes back to 1000 and current HP is divided the same way.
            for (int count = 0 ; count < player.IsAffectedLeaderSkill.Length ; count++)
            {
                if (0 == mLeaderSkill.Effect[count] && player.IsHpIncreasingLeaderSkill)
                {
                    player.MaxHp = (int)(player.MaxHp / mLeaderSkill.EffectParam[count]);
                    player.Hp = (int)(player.Hp / mLeaderSkill.EffectParam[count]);
                    player.IsHpIncreasingLeaderSkill = false;
                }
            }
            // Cancels a special skill request or attack that belonged to the withdrawn character.
            if (this.mSpecialSkillSetId == id)
            {
                this.mIsExecSpecialSkillAttack = false;
                this.mIsSpecialSkillAttacking = false;
            }

            // The caller's remaining time sets both the interval and the countdown; UpdateBattle
            // heals only when the interval equals the short constant and fully heals on return
            // when it equals the long one.
            player.IsOnField = false;
            player.PositionId = -1;
            player.CanSortie = false;
            player.CanSortieInterval = remainTime;
            player.ReturnCount = player.CanSortieInterval;

            this.mIsBlockUI = false;
        }
    }

    /// <summary>
    /// Raises the strength level of a character on the field, paying the cost for its current level
    /// from summon points.
    /// </summary>
    public void LevelUpStrength(int id)
    {
        var saveInfo = mSaveInfos;
        var player = mPlayerStatusList[id];
        var cost = player.GetStrengtheningCost(player.StrengthLevel);
        if (false == mIsJumpingEnemy &&
            false == mIsBlockUI && false == IsLockSortie &&
            null != mFieldEnemy &&
            GameState.ON_GAME == GameStatus &&
            (int)Battle.Main.CharaStatus.OnBattle != player.Status &&
            0u == (MaskUI & 128u) &&
            cost <= saveInfo.SummonPoints)
        {
            // A character off the field passes the checks but gets nothing and no sound.
            if (player.IsOnField)
            {
                player.StrengthLevel += 1;
                saveInfo.SummonPoints -= cost;
                PlayParamFluctuateEffect(player.Controller, "CharacterRankUp");
                UpdateUnisonParams();
                UpdateMovePointDecrease();
                SoundManager.Play(SoundID.SE_0031, false, 2);
            }
        }
        else
        {
            SoundManager.Play(SoundID.SE_0007, false, 2);
        }
    }

    /// <summary>
    /// Starts the special skill cutin and voice; ExecSpecialSkill charges the cost and triggers the
    /// attack once the cutin has played.
    /// </summary>
    public void RequestSpecialSkill(int id)
    {
        var saveInfo = mSaveInfos;
        var player = mPlayerStatusList[id];
        var attackId = player.PositionId;
        var cost = player.GetStrengtheningCost(player.StrengthLevel);
        // Affordability is checked here with GetStrengtheningCost; bit 32 of MaskFunction blocks
        // special skills.
        if (false == mIsJumpingEnemy &&
            false == mIsBlockUI && false == IsLockAction &&
            null != mFieldEnemy &&
            -1 != attackId &&
            null != mFieldInfo[attackId] &&
            GameState.ON_GAME == GameStatus &&
            (int)Battle.Main.CharaStatus.OnBattle != player.Status &&
            0u == (MaskFunction & 32u) &&
            cost <= saveInfo.SummonPoints)
        {
            if (player.IsOnField)
            {
                // The animator trigger name follows the skill level, for example "Cutin3" at level
                // 3; levels 1 to 4 also get their own sound.
                player.SkillCutinAnimator.SetTrigger(string.Format("Cutin{0}", player.SpecialSkill.Level));
                mAnimStartTime = Time.time;

                // アニメーション連動サウンド
                SoundManager.Play(SoundID.SE_0032, false, 2);
                if (1 == player.SpecialSkill.Level)
                {
                    SoundManager.Play(SoundID.SE_0033, false, 2);
                }
                else if (2 == player.SpecialSkill.Level)
                {
                    SoundManager.Play(SoundID.SE_0034, false, 2);
                }
                else if (3 == player.SpecialSkill.Level)
                {
                    SoundManager.Play(SoundID.SE_0035, false, 2);
                }
                else if (4 == player.SpecialSkill.Level)
                {
                    SoundManager.Play(SoundID.SE_0036, false, 2);
                }

                PlayVoice(player.VoiceSpecialSkillClip);
                mIsExecSpecialSkillAttack = true;
                IsBlockUI = true;
                mSpecialSkillSetId = id;
            }
        }
        else
        {
            SoundManager.Play(SoundID.SE_0007, false, 2);
        }
    }

    /// <summary>
    /// Starts the unison skill chain when the unison gauge is full and at least one field player is
    /// alive; ExecSkillChain runs it after the cutin.
    /// </summary>
    public void RequestSkillChain()
    {
        if (null != mFieldEnemy &&
            0 < UniLinq.Enumerable.Count(
                    UniLinq.Enumerable.Where(mFieldPlayers, p => 0 < p.Hp)) &&
            MaxUnisonPoints <= UnisonPoints && false == IsJumpingEnemy &&
            GameState.ON_GAME == GameStatus && false == mIsBlockUI &&
            !IsLockAction)
        {
            // Records the target enemy; if it changes before the cutin ends, the chain is
            // cancelled without spending the gauge.
            mSkillChainTargetEnemyIndex = mSaveInfos.CurrentEnemyIndex;
            mIsExecSkillChain = true;
            mUnionCutin.UpdateImages();
            mUnionCutin.Amimator.SetTrigger("Cutin1");
            mAnimStartTime = Time.time;
            SoundManager.Play(SoundID.SE_0039, false, 2);
            SoundManager.Play(SoundID.SE_0042, false, 2);
        }
        else
        {
            SoundManager.Play(SoundID.SE_0007, false, 2);
        }
    }

    /// <summary>
    /// Marks which field players an enemy attack will hit and how strongly: 2 when ATTR_BUFF_TBL
    /// column 0 for the player's attribute equals the enemy's attribute, 0 when column 1 does, 1
    /// otherwise. A move attack marks every field player, a normal attack only the places in the
    /// attack's Direction list.
    /// </summary>
    public void SetAttributeToPlayer(EnemyStatus enemy, EnemyAttack enemyAttack, bool isMoveAttack)
    {
        if (isMoveAttack)
        {
            foreach (var i in mFieldInfo)
            {
                if (null != i)
                {
                    if (Battle.Const.ATTR_BUFF_TBL[i.Attribute, 0] == enemy.Attribute)
                    {
                        i.DamageAttrCompatibility = 2;
                    }
                    else if (Battle.Const.ATTR_BUFF_TBL[i.Attribute, 1] == enemy.Attribute)
                    {
                        i.DamageAttrCompatibility = 0;
                    }
                    else
                    {
                        i.DamageAttrCompatibility = 1;
                    }
                }
            }
        }
        else
        {
            foreach (var j in enemyAttack.Direction)
            {
                var i = mFieldInfo[j];
                if (null != i)
                {
                    if (Battle.Const.ATTR_BUFF_TBL[i.Attribute, 0] == enemy.Attribute)
                    {
                        i.DamageAttrCompatibility = 2;
                    }
                    else if (Battle.Const.ATTR_BUFF_TBL[i.Attribute, 1] == enemy.Attribute)
                    {
                        i.DamageAttrCompatibility = 0;
                    }
                    else
                    {
                        i.DamageAttrCompatibility = 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows damage effects for the players marked by SetAttributeToPlayer and plays the hit sound;
    /// nothing happens during a chain or outside ON_GAME. isRunAttack skips the enemy's Attack call
    /// and always uses the strong sound.
    /// </summary>
    protected void PlayerDamage(bool isRunAttack = false)
    {
        if (null != mFieldEnemy &&
            !mIsSkillChainAttacking && !mIsExecSkillChain && GameState.ON_GAME == mGameState)
        {
            var targets = mFieldInfo;
            if (!isRunAttack)
            {
                EnemyObject enemyObject
                    = (mFieldEnemy.Controller as EnemyObject);
                enemyObject.Attack(enemyObject.EnemyAttack);
            }

            foreach (var i in targets)
            {
                // -1 means not targeted or already shown; each effect resets the mark to -1 so it
                // plays once per hit.
                if (null != i &&
                    null != i.Controller &&
                    i.DamageAttrCompatibility != -1)
                {
                    var effect = mDamageEffectManager.GetNextInstance();
                    effect.gameObject.SetActive(true);
                    if (null != effect)
                    {
                        string name = string.Empty;
                        string attr = string.Empty;

                        if (ATTR_TO_DAMAGE_EFFECT_NAME.ContainsKey(mFieldEnemy.Attribute))
                        {
                            name = ATTR_TO_DAMAGE_EFFECT_NAME[mFieldEnemy.Attribute];
                        }
                        // Compatibility 2 maps to the "L" effect suffix, 0 to "S", anything else
                        // to "M".
                        if (i.DamageAttrCompatibility == 2)
                        {
                            attr = "L";
                        }
                        else if (i.DamageAttrCompatibility == 0)
                        {
                            attr = "S";
                        }
                        else
                        {
                            attr = "M";
                        }

                        effect.Show(name + attr, i.Controller.gameObject);
                        i.DamageAttrCompatibility = -1;
                    }
                }
            }

            if (isRunAttack)
            {
                SoundManager.Play(SoundID.SE_0048, true, 2);
            }
            else
            {
                if(mFieldEnemy.IsStrongDamageSound)
                {
                    SoundManager.Play(SoundID.SE_0048, true, 2);
                }
                else
                {
                    SoundManager.Play(SoundID.SE_0050, true, 2);
                }
            }
        }
    }

    /// <summary>
    /// Applies the character's special skill effect, then, except for the ScratchRecovery effect
    /// type, deals special-rate damage to the field enemy. It always ends by unblocking the UI and
    /// clearing both special skill flags.
    /// </summary>
    public void SpecialSkillToEnemy(PlayerStatus player)
    {
        // EffectType must be 0 to 4 to index the delegate list.
        mPlayerSpecialSkillDelegateList[player.SpecialSkill.EffectType](player);
        if ((int)EffectType.ScratchRecovery != player.SpecialSkill.EffectType &&    // 倍率危険ダメージの時も通らない
            null != mFieldEnemy)
        {
            var enemy = mFieldEnemy;
            var enemyObject = (enemy.Controller as EnemyObject);

            // ダメージ表示
            int damage = mFieldEnemy.Attacked(player, mFieldEnemy, Battle.Const.SPECIAL_ATTACK_RATE);
            var popup
                = mDamagePopupManager.GetNextInstance();
            if (null != popup)
            {
                popup.Show(damage,
                    mFieldEnemy.Controller.gameObject,
                    2 == player.AttackAttrCompatibility);
            }

            // 敵生存確認
            if (0 < enemy.Hp)
            {
                // A surviving enemy whose vitality has reached its maximum has vitality reset and
                // is forced into VITALITY state.
                if (enemy.MaxVitality <= enemy.Vitality)
                {
                    enemy.Vitality = (int)Battle.Const.VITALITY_FLAG.OFF;
                    enemy.LastAttackTime = Time.time;
                    enemyObject.FourceChangeState((int)EnemyObject.BattleStatus.VITALITY);
                }
            }
            else
            {
                // Bit 128 of MaskFunction keeps a defeated enemy alive at 1 HP instead of forcing
                // DEAD.
                if (0u == (MaskFunction & 128u))
                {
                    enemyObject.FourceChangeState((int)EnemyObject.BattleStatus.DEAD);
                }
                else
                {
                    enemy.Hp = 1;
                }
            }
        }

        mIsBlockUI = false;
        mIsExecSpecialSkillAttack = false;
        mIsSpecialSkillAttacking = false;
    }

    /// <summary>
    /// Runs every ON_GAME frame while a special skill is requested; once the cutin's state length
    /// has passed since mAnimStartTime, it switches the character to SPECIAL_SKILL and charges the
    /// cost. The return value is always false.
    /// </summary>
    protected bool ExecSpecialSkill(int id)
    {
        bool result = false;
        var saveInfos = mSaveInfos;
        var player = mPlayerStatusList[id];
        if (null != mFieldEnemy)
        {
            var animState = player.SkillCutinAnimator.GetCurrentAnimatorStateInfo(0);
            var animLength = animState.length;

            if (null != OnSpecialSkill)
            {
                OnSpecialSkill.Invoke();
            }

            if (animLength < Time.time - mAnimStartTime)
            {
                // The cost charged is read from StrengtheningCostList at the current strength
                // level.
                int cost = player.StrengtheningCostList[player.StrengthLevel];
                var character = player.Controller as PlayerObject;
                character.FourceChangeState((int)PlayerObject.BattleStatus.SPECIAL_SKILL);
                saveInfos.SummonPoints -= cost;

                mIsSpecialSkillAttacking = true;
                mIsExecSpecialSkillAttack = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Runs every ON_GAME frame while a chain is requested and acts only once the cutin has played
    /// and all field players are in WAIT.
    /// </summary>
    protected void ExecSkillChain()
    {
        var saveInfos = mSaveInfos;
        float animLength = mUnionCutin.Amimator.GetCurrentAnimatorStateInfo(0).length;
        if (animLength < (Time.time - mAnimStartTime) && mIsPlayersStateAllWait)
        {
            // The target enemy changed during the cutin, so the chain is cancelled and the unison
            // gauge kept.
            if (saveInfos.CurrentEnemyIndex != mSkillChainTargetEnemyIndex)
            {
                mIsExecSkillChain = false;
            }
            else
            {
                var enemy = mFieldEnemy;
                if (null != enemy)
                {
                    // Only living field players attack; the gauge is emptied and
                    // mIsExecResetMovePoint makes the first chain hit start MoveBreak.
                    var players
                         = UniLinq.Enumerable.ToList(UniLinq.Enumerable.Where(mFieldPlayers, p => 0 < p.Hp));
                    players.ForEach(p => { p.Controller.FourceChangeState((int)PlayerObject.BattleStatus.ATTACK); });
                    saveInfos.UnisonPoints = 0;
                    mIsExecSkillChain = false;
                    mIsSkillChainAttacking = true;
                    mIsExecResetMovePoint = true;
                    saveInfos.SkillChainCount++;
                }
            }
        }
    }

    /// <summary>
    /// Moves the players named in mShufflePositionList to their new places and keeps the rest where
    /// they are. When actions are locked or a rotation runs, nothing moves.
    /// </summary>
    protected void ExecShuffle()
    {
        if (!IsLockAction && !mIsRotating)
        {
            if (null == mShufflePositionList)
            {
                throw new System.ArgumentNullException("mShufflePositionList");
            }
            if (null == mFieldInfo)
            {
                throw new System.ArgumentNullException("mFieldInfo");
            }
            if (null == mCircleObject)
            {
                throw new System.ArgumentNullException("mCircleObject");
            }
            if (null == mCircleObject.StandingPositionList)
            {
                throw new System.ArgumentNullException("mCircleObject.StandingPositionList");
            }
            if (null == ScreenEffectAnimator)
            {
                throw new System.ArgumentNullException("ScreenEffectAnimator");
            }
            if (null == CameraWiggleAnimator)
            {
                throw new System.ArgumentNullException("CameraWiggleAnimator");
            }

            var list = mShufflePositionList;
            // fixes are the field places not being moved. With players at 0, 2 and 3 and a list
            // {0→5, 2→0}: keys {0, 2}, union {0, 2, 3}, minus {0, 2} gives {3}.
            var shuffles = UniLinq.Enumerable.ToArray(
                UniLinq.Enumerable.Select(list, kv => kv.Key));
            var fixes = UniLinq.Enumerable.ToArray(
                UniLinq.Enumerable.Except(
                    UniLinq.Enumerable.Union(
                        UniLinq.Enumerable.Select(mFieldPlayers, p => (short)p.PositionId), shuffles),
                    UniLinq.Enumerable.Intersect(PLACE_LIST, shuffles)));


            // A copy of the old layout is taken before clearing, so a move into a place that is
            // itself being vacated still reads the old occupant.
            var fieldInfo = (PlayerStatus[])mFieldInfo.Clone();
            Array.Clear(mFieldInfo, 0, mFieldInfo.Length);
            foreach (var kv in list)
            {
                var controller = fieldInfo[kv.Key].Controller as PlayerObject;
                controller.ShuffleToStandPosition(kv.Value);
                mFieldInfo[kv.Value] = fieldInfo[kv.Key];
            }
            foreach (var i in fixes)
            {
                mFieldInfo[i] = fieldInfo[i];
            }

            // Each standing position is re-linked to its new occupant, or to none.
            mCircleObject.StandingPositionList.ForEach(s =>
            {
                if (null != mFieldInfo[s.Id])
                {
                    s.RenewCharacterObject(
                        mFieldInfo[s.Id].Controller as PlayerObject);
                }
                else
                {
                    s.RenewCharacterObject(null);
                }
            });

            ScreenEffectAnimator.SetTrigger("BreakFormation");
            CameraWiggleAnimator.SetTrigger("Wiggle");

            // mIsShuffling stays true until UpdateBattle sees all players back in WAIT, which then
            // recalculates resist and unison.
            mIsShuffling = true;
        }
        // The request is cleared even when the lock check failed, so a blocked shuffle is dropped
        // rather than retried.
        mIsExecShuffle = false;
    }

    /// <summary>
    /// Runs the supporter skill once its cutin has played: charges the skill cost and makes the
    /// supporter appear on a random empty place. Without a field enemy the request is dropped.
    /// </summary>
    protected void ExecSupportSkill()
    {
        if (null != mFieldEnemy)
        {
            if (!IsSpecialSkillAttackSection && !mIsExecSkillChain && !mIsExecEnemyMove && !mIsSupporterSkillInvoking)
            {
                var fieldInfo = mFieldInfo;
                var skill = mContextResult.SupporterStatus;
                var animState = skill.SkillCutinAnimator.GetCurrentAnimatorStateInfo(0);
                var animLength = animState.length;

                if (null != OnSpecialSkill)
                {
                    OnSpecialSkill.Invoke();
                }

                if (animLength < Time.time - mAnimStartTime)
                {
                    var saveInfos = mSaveInfos;
                    // Candidates are places with no player; one of them is chosen at random.
                    var emptyPlaces = PLACE_LIST.Where(i => null == fieldInfo[i]);
                    short attackId = emptyPlaces.ElementAt(
                        UnityEngine.Random.Range(0, emptyPlaces.Count()));

                    var field = mCircleObject.StandingPositionList[attackId];
                    SetAttributeToEnemy(skill);
                    int cost = skill.SkillCost;
                    saveInfos.SummonPoints -= cost;
                    // The supporter appears only if the chosen place is still empty;
                    // mIsSupporterSkillInvoking then stays set until cleared through its setter.
                    if (null == fieldInfo[attackId])
                    {
                        field.AppearSupportCharacter(attackId, skill);
                        mIsExecSupporterSkill = false;
                        mIsSupporterSkillInvoking = true;
                    }
                }
            }
        }
        else
        {
            mIsExecSupporterSkill = false;
        }
    }

    /// <summary>
    /// Places the panel's character on an empty standing position unless sortie is locked,
    /// returning it, or null when refused.
    /// </summary>
    protected PlayerStatus SetFieldInfo(CharacterInfoPanel infoPanel, StandingPosition field)
    {
        PlayerStatus result = null;
        var saveInfo = mSaveInfos;
        int id = field.Id;
        if (null == mFieldInfo[id] &&
            false == IsLockSortie)
        {
            result = mPlayerStatusList[infoPanel.PlayerListId];
            int cost = result.SortieCost;
            field.OnDropedPanelItem(infoPanel);
            mFieldInfo[id] = result;
            // mFieldPlayers is rebuilt so it always lists the occupied places in place order.
            this.mFieldPlayers = mFieldInfo.Where(s => null != s).ToList();
            UpdateUnisonParams();
            UpdateMovePointDecrease();

            // Cost is charged only in ON_GAME, so restoring places in StartBattle is free.
            if (GameState.ON_GAME == GameStatus)
            {
                saveInfo.SummonPoints -= cost;
                saveInfo.UseSummonPoints += cost;
                SoundManager.Play(SoundID.SE_0029, false, 2);
            }
        }
        return result;
    }

    /// <summary>
    /// For each leader skill condition i, sets IsAffectedLeaderSkill[i] on every roster character
    /// by evaluating that condition.
    /// </summary>
    protected void SetLeaderSkillEffectFlag()
    {
        var playerList = mPlayerStatusList;
        int count = UniLinq.Enumerable.Count(mLeaderSkill.Cond);
        for (int i = 0; i < count; i++)
        {
            playerList.ForEach(p =>
            {
                p.IsAffectedLeaderSkill[i] = CheckLeaderSkillCond(mLeaderSkill.Cond[i], p);
            });
        }
    }

    /// <summary>
    /// Same as SetLeaderSkillEffectFlag, using the supporter's leader skill; without a supporter
    /// nothing is set.
    /// </summary>
    protected void SetSupporterSkillEffectFlag()
    {
        var context = mContextResult;
        if (null != context.SupporterStatus)
        {
            var playerList = mPlayerStatusList;
            var supporterSkill = context.SupporterStatus.LeaderSkill;
            int count = UniLinq.Enumerable.Count(supporterSkill.Cond);
            for (int i = 0; i < count; i++)
            {
                playerList.ForEach(p =>
                {
                    p.IsAffectedSupporterSkill[i] = CheckLeaderSkillCond(supporterSkill.Cond[i], p);
                });
            }
        }
    }

    /// <summary>
    /// cond indexes the table below; a value outside it throws. The team conditions (1 to 3) look
    /// at the whole roster, not only the field, and ignore p.
    /// </summary>
    protected bool CheckLeaderSkillCond(int cond, PlayerStatus p)
    {
        // Index 1 needs five distinct attributes, 2 at least three, 3 a single race; 4 is always
        // true; 5 onward test the character's race, type or attribute.
        Func<bool>[] funcs = new Func<bool>[]
        {
            ()=>{ return false; },
            // 全属性が揃っている
            ()=>{ return (5 == UniLinq.Enumerable.Count(UniLinq.Enumerable.Distinct(
                     UniLinq.Enumerable.Select(
                         UniLinq.Enumerable.Where(mPlayerStatusList,(c)=>{ return null != c; }),
                         (c)=>{ return c.Attribute;})))); },
            // 3属性以上
            ()=>{ return (3<=UniLinq.Enumerable.Count(UniLinq.Enumerable.Distinct(
                     UniLinq.Enumerable.Select(
                         UniLinq.Enumerable.Where(mPlayerStatusList,(c)=>{ return null != c; }),
                         (c)=>{ return c.Attribute;})))); },
            // 全員同じ種族
            ()=>{ return (1==UniLinq.Enumerable.Count(UniLinq.Enumerable.Distinct(
                     UniLinq.Enumerable.Select(
                         UniLinq.Enumerable.Where(mPlayerStatusList,(c)=>{ return null != c; }),
                         (c)=>{ return c.Race;})))); },
            // 無条件
            ()=>{ return true; },
            // 種族が人間
            ()=>{ return p.Race == (int)CharaRace.HUMAN; },
            // 種族がヴァンパイア
            ()=>{ return p.Race == (int)CharaRace.VAMPIRE; },
            // 配置前衛
            ()=>{ return p.Type == (int)CharaType.FRONT; },
            // 配置側面
            ()=>{ return p.Type == (int)CharaType.SIDE; },
            // 配置後方
            ()=>{ return p.Type == (int)CharaType.BEHIND; },
            // 属性が炎
            ()=>{ return p.Attribute == (int)CharaAttribute.FIRE; },
            // 属性が水
            ()=>{ return p.Attribute == (int)CharaAttribute.WATER; },
            // 属性が木
            ()=>{ return p.Attribute == (int)CharaAttribute.TREE; },
            // 属性が光
            ()=>{ return p.Attribute == (int)CharaAttribute.LITE; },
            // 属性が闇
            ()=>{ return p.Attribute == (int)CharaAttribute.DARKNESS; },
        };
        return funcs[cond]();
    }

    /// <summary>
    /// Slows the enemy's move gauge for EffectTime seconds. A new effect applies only if none is
    /// active or the skill allows overlap.
    /// </summary>
    protected void SpecialSkiilDelegate1(PlayerStatus player)
    {
        var specialSkill = player.SpecialSkill;
        var saveInfos = mSaveInfos;

        if (0.0f == saveInfos.MovePointDecreaseCount ||
            true == specialSkill.AllowOverlap)
        {
            PlayParamFluctuateEffect(mFieldEnemy.Controller, "SpeedDown");

            if (0.0f == saveInfos.MovePointDecreaseCount)
            {
                // EffectValue is a percentage: 30 gives a rate of 0.7; an overlapping second 30
                // multiplies it to 0.49, and either way the timer restarts at EffectTime.
                saveInfos.MovePointDecreaseRate = (100 - specialSkill.EffectValue) / 100.0f;
            }
            else
            {
                saveInfos.MovePointDecreaseRate *= (100 - specialSkill.EffectValue) / 100.0f;
            }
            saveInfos.MovePointDecreaseCount = specialSkill.EffectTime;
        }
    }

    /// <summary>
    /// Raises unison gain for the chosen targets; EffectTarget.Man selects race HUMAN and
    /// EffectTarget.Female selects race VAMPIRE.
    /// </summary>
    protected void SpecialSkiilDelegate2(PlayerStatus player)
    {
        Battle.Main.SpecialSkill specialSkill = player.SpecialSkill;
        switch (specialSkill.EffectTarget)
        {
            case (int)EffectTarget.Self:
                SpecialSkillUnisonUp(player, specialSkill, 1);
                break;
            case (int)EffectTarget.Man:
                var target = mFieldPlayers.Where(p => (int)CharaRace.HUMAN == p.Race);
                target.ToList().ForEach(p =>
                    SpecialSkillUnisonUp(p, specialSkill, target.Count()));
                break;
            case (int)EffectTarget.Female:
                var target2 = mFieldPlayers.Where(p => (int)CharaRace.VAMPIRE == p.Race);
                target2.ToList().ForEach(p =>
                    SpecialSkillUnisonUp(p, specialSkill, target2.Count()));
                break;
            case (int)EffectTarget.Party:
                mFieldPlayers.ForEach(p =>
                    SpecialSkillUnisonUp(p, specialSkill, mFieldPlayers.Count()));
                break;
            default:
                break;
        }

        // Recomputes the unison rank and rate after the change.
        UpdateUnisonParams();
    }

    /// <summary>
    /// Adds EffectValue times the number of targets to the character's unison rate: a Party effect
    /// of 10 with 3 field players adds 30 to each. An active boost blocks a new one unless overlap
    /// is allowed.
    /// </summary>
    protected void SpecialSkillUnisonUp(PlayerStatus player, Battle.Main.SpecialSkill specialSkill, int effectPlayerCount)
    {
        if (player.UnisonUpCount == 0.0f || specialSkill.AllowOverlap)
        {
            player.UnisonUpCount = specialSkill.EffectTime;
            player.UnisonUpRate += (float)specialSkill.EffectValue * (float)effectPlayerCount;
            PlayParamFluctuateEffect(player.Controller, "CooperationUp");
        }
    }

    /// <summary>
    /// Halves skill costs for EffectTime seconds; an overlapping cast halves again, 0.5 to 0.25,
    /// and restarts the timer.
    /// </summary>
    protected void SpecialSkiilDelegate3(PlayerStatus player)
    {
        var specialSkill = player.SpecialSkill;
        var saveInfos = mSaveInfos;

        if (0.0f == saveInfos.SkillHarfCostCount ||
            true == specialSkill.AllowOverlap)
        {
            mFieldPlayers.ForEach(p => { PlayParamFluctuateEffect(p.Controller, "CostHalf"); });

            if (0.0f == saveInfos.SkillHarfCostCount)
            {
                saveInfos.SkillHarfCostRate = 0.5f;
            }
            else
            {
                saveInfos.SkillHarfCostRate *= 0.5f;
            }
            saveInfos.SkillHarfCostCount = specialSkill.EffectTime;
        }
    }

    /// <summary>
    /// Heals the chosen targets by EffectValue, using the same target rules as
    /// SpecialSkiilDelegate2.
    /// </summary>
    protected void SpecialSkiilDelegate4(PlayerStatus player)
    {
        var specialSkill = player.SpecialSkill;
        switch (specialSkill.EffectTarget)
        {
            case (int)EffectTarget.Self:
                SpecialSkillRecovery(player, specialSkill.EffectValue);
                break;
            case (int)EffectTarget.Man:
                mFieldPlayers.Where(p => (int)CharaRace.HUMAN == p.Race).ToList()
                    .ForEach(p => SpecialSkillRecovery(p, specialSkill.EffectValue));
                break;
            case (int)EffectTarget.Female:
                mFieldPlayers.Where(p => (int)CharaRace.VAMPIRE == p.Race).ToList()
                    .ForEach(p => SpecialSkillRecovery(p, specialSkill.EffectValue));
                break;
            case (int)EffectTarget.Party:
                mFieldPlayers.ForEach(p => SpecialSkillRecovery(p, specialSkill.EffectValue));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Heals by a flat amount, capped at MaxHp.
    /// </summary>
    protected void SpecialSkillRecovery(PlayerStatus player, int effectValue)
    {
        PlayParamFluctuateEffect(player.Controller, "HpUp");
        player.Hp += effectValue;
        if (player.MaxHp < player.Hp)
        {
            player.Hp = player.MaxHp;
        }
    }

    /// <summary>
    /// Deals damage with EffectValue read as a percentage rate, so 150 attacks at 1.5 times, then
    /// applies the same vitality and defeat handling as SpecialSkillToEnemy.
    /// </summary>
    protected void SpecialSkiilDelegate5(PlayerStatus player)
    {
        var specialSkill = player.SpecialSkill;
        var enemy = mFieldEnemy;
        if (null != enemy)
        {
            var enemyObject = (enemy.Controller as EnemyObject);

            // ダメージ表示
            int damage = enemy.Attacked(player, enemy, specialSkill.EffectValue / 100f);
            var popup
                = mDamagePopupManager.GetNextInstance();
            if (null != popup)
            {
                popup.Show(damage, enemy.Controller.gameObject,
                    2 == player.AttackAttrCompatibility);
            }

            // 敵生存確認
            if (0 < enemy.Hp)
            {
                if (enemy.MaxVitality <= enemy.Vitality)
                {
                    enemy.Vitality = (int)Battle.Const.VITALITY_FLAG.OFF;
                    enemy.LastAttackTime = Time.time;
                    enemyObject.FourceChangeState((int)EnemyObject.BattleStatus.VITALITY);
                }
            }
            else
            {
                if (0u == (MaskFunction & 128u))
                {
                    enemyObject.FourceChangeState((int)EnemyObject.BattleStatus.DEAD);
                }
                else
                {
                    enemy.Hp = 1;
                }
            }
        }
    }

    /// <summary>
    /// Resolves the break chance of a skill chain after the attack motion time. On success the
    /// enemy takes DAMAGE and its move gauge is emptied; either way the chain and the enemy move
    /// flags are cleared.
    /// </summary>
    public System.Collections.IEnumerator MoveBreak()
    {
        // アタックモーションの時間
        float animLength = 0.683f;
        yield return new WaitForSeconds(animLength);

        var players = mFieldPlayers;
        float breakRate = Battle.Const.CHAIN_ATTACK_BREAK_RATE;
        // The chance grows with the number of field players: the constant rate times the count.
        breakRate *= this.mFieldPlayers.Count;
        // Only the first BREAK_RATE_UP leader skill entry that affects some field player
        // multiplies the rate.
        for (int count = 0 ; count < UniLinq.Enumerable.Count(mLeaderSkill.Cond) ; count++)
        {
            if ((int)LeaderSkillEffect.BREAK_RATE_UP == mLeaderSkill.Effect[count] &&
                0 < UniLinq.Enumerable.Count(players.Where(p => true == p.IsAffectedLeaderSkill[count])))
            {
                breakRate *= mLeaderSkill.EffectParam[count];
                break;
            }
        }
        // A roll at or below the rate breaks; certainty mode always breaks.
        if (UnityEngine.Random.Range(0f, 1f) <= breakRate ||
            true == mIsChainAttackCertainty)
        {
            if (null != mFieldEnemy)
            {
                mFieldEnemy.Controller.FourceChangeState((int)EnemyObject.BattleStatus.DAMAGE);
                mFieldEnemy.MovePoint = 0;
                ChargeGaugeAnimator.SetTrigger("Break");
                SoundManager.Play(SoundID.SE_0044, false, 2);
            }
            else
            {
                ChargeGaugeAnimator.SetTrigger("Failed");
            }
        }
        else
        {
            ChargeGaugeAnimator.SetTrigger("Failed");
        }

        mIsSkillChainAttacking = false;
        mIsExecEnemyMove = false;
    }

    /// <summary>
    /// Applies the enemy's move attack to every field player with MoveAttackRate and shows the
    /// damage; each player ends stunned, then alive or dead by remaining HP. Needs a field enemy.
    /// </summary>
    public void MoveStun()
    {
        var players = mFieldPlayers;
        players.ForEach(p =>
        {
            int damage = p.Attacked(mFieldEnemy, p, mFieldEnemy.MoveAttackRate);
            var popup = mDamagePopupManager.GetNextInstance();
            if (null != popup)
            {
                popup.Show(damage, p.Controller.gameObject, false);
            }

            // 残り体力を使用してステータス変更 0 < hp は生き残る
            if (0 < p.Hp)
            {
                p.Controller.FourceChangeState((int)PlayerObject.BattleStatus.STUN_TO_LIVE);
            }
            else
            {
                p.Controller.FourceChangeState((int)PlayerObject.BattleStatus.STUN_TO_DEAD);
            }
        });
    }

    /// <summary>
    /// Sets how strongly a player's attack hits the field enemy, using the enemy's row of
    /// ATTR_BUFF_TBL: 2 for column 0, 0 for column 1, 1 otherwise.
    /// </summary>
    public void SetAttributeToEnemy(PlayerStatus player)
    {
        if (null != mFieldEnemy)
        {
            if (Battle.Const.ATTR_BUFF_TBL[mFieldEnemy.Attribute, 0] == player.Attribute)
            {
                player.AttackAttrCompatibility = 2;
            }
            else if (Battle.Const.ATTR_BUFF_TBL[mFieldEnemy.Attribute, 1] == player.Attribute)
            {
                player.AttackAttrCompatibility = 0;
            }
            else
            {
                player.AttackAttrCompatibility = 1;
            }
        }
    }

    /// <summary>
    /// Only queues the move; ExecEnemyMove starts it when the field is idle.
    /// </summary>
    public void RequestMoveAttack()
    {
        mIsExecEnemyMove = true;
    }

    /// <summary>
    /// When the jump ends, checks whether the enemy has reached the end of the way and, unless bit
    /// 4 of MaskFunction is set, ends the battle as a loss.
    /// </summary>
    public void SetEnemyJumpState(bool jumping)
    {
        mIsJumpingEnemy = jumping;
        if (false == jumping)
        {
            var saveInfo = mSaveInfos;
            // A jump that ends at or past the way length counts as reaching the end.
            if (mStageWayLength <= saveInfo.StageCurrentPostion)
            {
                if (0u == (MaskFunction & 4u))
                {
                    mFieldEnemy.CurrentPosition = saveInfo.StageSavedPosition = saveInfo.StageCurrentPostion = mStageWayLength;
                    mFieldEnemy.Controller.GetComponent<EnemyObject>().LockAnimation = true;
                    mGameState = GameState.LOSE;
                    saveInfo.IsLoseScreen = true;
                    saveInfo.IsSkipPrologue = true;
                    // 暫定処置:敗北状態で再開すると位置がおかしいので保存している戦闘情報をリセットしとく
                    saveInfo.NextEnemyAppearTimer = 0;
                    // All sortied enemies' positions are saved from index 0 so a resume on the
                    // lose screen places them consistently.
                    saveInfo.EnemyPositon = new float[saveInfo.SortieEnemyCount];
                    for (int i = 0; i < saveInfo.EnemyPositon.Length; i++)
                    {
                        saveInfo.EnemyPositon[i] = mEnemyStatusList[i].CurrentPosition;
                    }
                    SaveData(saveInfo, this);
                }
                else
                {
                    // With bit 4 set the enemy is held one unit short of the end instead of
                    // winning.
                    mFieldEnemy.CurrentPosition = saveInfo.StageCurrentPostion = mStageWayLength - 1;
                }
            }
        }
    }

    /// <summary>
    /// Clears the field enemy, then plays one random finish voice from the characters flagged in
    /// mLastAttackVoice and clears all flags.
    /// </summary>
    public void ClearFieldEnemyInfo()
    {
        mFieldEnemy = null;

        var fieldPlayers = mPlayerStatusList.Where(p => true == mLastAttackVoice[p.ListId]);
        var playClips = fieldPlayers.Select(p => p.VoiceFinishClip).ToArray(); //配列で再生
        this.PlayVoiceRandom(playClips);
        this.mLastAttackVoice = System.Array.ConvertAll(this.mLastAttackVoice, b => false);
    }

    /// <summary>
    /// Called after the field enemy is defeated: adds its gold and exp, advances to the next enemy,
    /// saves the remaining enemies' positions and chooses what comes next.
    /// </summary>
    public void ClearCurrentEnemyObject()
    {
        var saveInfo = mSaveInfos;
        saveInfo.DropGold += mEnemyStatusList[saveInfo.CurrentEnemyIndex].DropGold;
        saveInfo.DropExp += mEnemyStatusList[saveInfo.CurrentEnemyIndex].DropExp;
        saveInfo.CurrentEnemyIndex++;

        saveInfo.StageSavedPosition = saveInfo.StageCurrentPostion;
        // With SortieEnemyCount 5 and CurrentEnemyIndex now 3, positions for enemies 3 and 4 are
        // saved.
        int remainCount = saveInfo.SortieEnemyCount - saveInfo.CurrentEnemyIndex;

        if (0 < remainCount)
        {
            saveInfo.EnemyPositon = new float[remainCount];
            for (int i = 0; i < remainCount; i++)
            {
                saveInfo.EnemyPositon[i] = mEnemyStatusList[saveInfo.CurrentEnemyIndex + i].CurrentPosition;
            }

            // When the next enemy is more than the minimum gap behind, the resume position is set
            // back to it.
            if (saveInfo.StageCurrentPostion - saveInfo.EnemyPositon[0] > mCharacterLowestDistance)
            {
                saveInfo.StageSavedPosition = saveInfo.EnemyPositon[0];
            }
        }
        else
        {
            saveInfo.EnemyPositon = null;
            if (mCharacterLowestDistance < saveInfo.StageCurrentPostion)
            {
                saveInfo.StageSavedPosition = 0;
            }
        }

        // Once every enemy is defeated, a resume skips the prologue.
        if (saveInfo.CurrentEnemyIndex == mEnemyStatusList.Count)
        {
            saveInfo.IsSkipPrologue = true;
        }

        // Bit 512 of MaskFunction skips this save.
        if (0u == (MaskFunction & 512u))
        {
            SaveData(saveInfo, this);
        }

        // On a boss stage, reaching the last enemy goes to BOSS_SORTIE, whose alert logo calls
        // SetSortieEnemy when it ends.
        if (mContextResult.StageInfo.IsBossStage &&
            saveInfo.CurrentEnemyIndex == mEnemyStatusList.Count - 1)
        {
            mGameState = GameState.BOSS_SORTIE;
        }
        else
        {
            SetSortieEnemy();
        }

        mIsExecEnemyMove = false;
    }

    /// <summary>
    /// Instantiates the enemy's character under the enemy standing position, adds its EnemyObject
    /// controller and its aura effect, and routes its animation events to EnemyAnimationEvent.
    /// </summary>
    protected void CreateFieldEnemyObject(EnemyStatus status, bool isLoseScreen = false)
    {
        var obj = NGUITools.AddChild(mEnemyStandingPositionObject, status.SDCharPrefab);
        var enemyObject = obj.AddComponent<EnemyObject>();
        var attributeObject = NGUITools.AddChild(FxAttributeEffectRoot.gameObject,
            status.Race != 0 ? FxEnemyAttributeLarge : FxEnemyAttributeSmall);
        obj.transform.localPosition = Vector3.zero;
        NGUITools.SetChildLayer(obj.transform, LayerMask.NameToLayer("BattleMiddle"));

        // The start state depends on context: WAIT when resuming on the lose screen, MOVE_REVERSE
        // during a backward scroll, otherwise SORTIE.
        if (isLoseScreen)
        {
            enemyObject.StartListening(mSaveInfos.CurrentEnemyIndex, enemyObject, EnemyObject.BattleStatus.WAIT);
        }
        else if (mIsMovingReverse)
        {
            enemyObject.StartListening(mSaveInfos.CurrentEnemyIndex, enemyObject, EnemyObject.BattleStatus.MOVE_REVERSE);
        }
        else
        {
            enemyObject.StartListening(mSaveInfos.CurrentEnemyIndex, enemyObject, EnemyObject.BattleStatus.SORTIE);
        }

        NGUITools.SetChildLayer(attributeObject.transform, LayerMask.NameToLayer("BattleBehind"));
        attributeObject.SetActive(true);
        status.AttributeAnimator = attributeObject.GetComponent<Animator>();

        var dispather = obj.GetComponent<AnimationEventDispather>();
        if (null != dispather)
        {
            dispather.SetCallback(gameObject, EnemyAnimationEvent);
        }
    }

    /// <summary>
    /// Starts the queued enemy move only when nothing else is running and both the enemy and all
    /// field players are in WAIT; otherwise it waits for a later frame.
    /// </summary>
    protected void ExecEnemyMove()
    {
        // A defeated enemy cancels the move, but the checks below still run in this frame.
        if (mFieldEnemy.Hp <= 0)
        {
            mIsExecEnemyMove = false;
        }
        if (!IsSpecialSkillAttackSection && !mIsExecSupporterSkill && !mIsSupporterSkillInvoking && !mIsExecSkillChain && !mIsSkillChainAttacking
            && !mIsShuffling && mIsEnemyStateWait && mIsPlayersStateAllWait && !mIsRotating)
        {
            ChargeGaugeAnimator.SetTrigger("Full");
            mFieldEnemy.Controller.FourceChangeState((int)EnemyObject.BattleStatus.ATTACK_READY);
            // The enemy goes into its attack-ready and jump phase, and player point gauges stop
            // while it jumps.
            SetEnemyJumpState(true);
            mIsExecEnemyMove = false;
        }
    }

    /// <summary>
    /// Prepares the next enemy. When it is close enough, sortie starts at once; otherwise the field
    /// scrolls backwards first and the ground's ReverseMid event moves to ENEMY_SORTIE. With no
    /// enemies left the battle is won.
    /// </summary>
    protected void SetSortieEnemy()
    {
        var saveInfo = mSaveInfos;
        if (saveInfo.CurrentEnemyIndex < mEnemyStatusList.Count)
        {
            // Close enough means the stage position is within the minimum gap of the start, or the
            // next enemy is within that gap of it.
            if (saveInfo.StageCurrentPostion <= mCharacterLowestDistance ||
                saveInfo.StageCurrentPostion - mEnemyStatusList[saveInfo.CurrentEnemyIndex].CurrentPosition <= mCharacterLowestDistance)
            {
                mGameState = GameState.ENEMY_SORTIE;
            }
            else
            {
                mFieldPlayers.ForEach(p =>
                {
                    p.Controller.FourceChangeState((int)PlayerObject.BattleStatus.RUN);
                });

                this.mGround.SetScrollSpeed(1.0f, false);
                mIsMovingReverse = true;
                mPlayerPositionIcon.IsMoveReverse = true;
            }
            // The front icon belongs to the defeated enemy and is removed; with a single icon
            // left, a position past the minimum gap resets to 0.
            if (mEnemyPositionIcon.Count == 1)
            {
                mEnemyPositionIcon[0].GetComponent<EnemyPositionIcon>().OnDestroy();
                mEnemyPositionIcon.RemoveAt(0);
                if (mCharacterLowestDistance < saveInfo.StageCurrentPostion)
                {
                    saveInfo.StageCurrentPostion = 0;
                }
            }
            else if (1 < mEnemyPositionIcon.Count)
            {
                // With more icons, the stage position jumps to the next enemy when the gap to it
                // is larger than the minimum; the list is then shifted left and the new front icon
                // is flagged first.
                if (EnemyStatusList[mEnemyPositionIcon[0].GetComponent<EnemyPositionIcon>().EnemyId].CurrentPosition
                    - EnemyStatusList[mEnemyPositionIcon[1].GetComponent<EnemyPositionIcon>().EnemyId].CurrentPosition > mCharacterLowestDistance)
                {
                    saveInfo.StageCurrentPostion = EnemyStatusList[mEnemyPositionIcon[1].GetComponent<EnemyPositionIcon>().EnemyId].CurrentPosition;
                }
                mEnemyPositionIcon[0].GetComponent<EnemyPositionIcon>().OnDestroy();
                mEnemyPositionIcon[1].GetComponent<EnemyPositionIcon>().IsFirstEnemy = true;
                for (int count = 0; count < mEnemyPositionIcon.Count - 1; count++)
                {
                    this.mEnemyPositionIcon[count] = this.mEnemyPositionIcon[count + 1];
                }
                mEnemyPositionIcon.RemoveAt(mEnemyPositionIcon.Count - 1);
            }
        }
        else
        {
            // No enemies remain: the last icon is removed, the music stops and the WIN state runs
            // once on the next frame.
            if (mEnemyPositionIcon.Count == 1)
            {
                mEnemyPositionIcon[0].GetComponent<EnemyPositionIcon>().OnDestroy();
                mEnemyPositionIcon.RemoveAt(0);
            }
            StopBgm();
            mGameState = GameState.WIN;
        }
    }

    /// <summary>
    /// Adds an icon for enemy enemyId under the gauge; the boss flag is set only for the last enemy
    /// of a boss stage.
    /// </summary>
    protected void CreateEnemyIcon(bool isFirstEnemy, int enemyId)
    {
        var obj = NGUITools.AddChild(RestGaugeTransform.gameObject, EnemyPositionIconPrefab);
        NGUITools.SetChildLayer(obj.transform, LayerMask.NameToLayer("BattleFront"));
        mEnemyPositionIcon.Add(obj);
        mEnemyPositionIcon.Last<GameObject>().transform.SetParent(RestGaugeTransform.transform, false);
        var icon = mEnemyPositionIcon.Last<GameObject>().GetComponent<EnemyPositionIcon>();
        icon.IsFirstEnemy = isFirstEnemy;
        if (mContextResult.StageInfo.IsBossStage && enemyId == mEnemyStatusList.Count - 1)
        {
            icon.IsBoss = true;
        }
        icon.EnemyId = enemyId;
        icon.StartListening();
    }

    /// <summary>
    /// Removes every enemy icon and empties the list.
    /// </summary>
    protected void DeleteAllEnemyIcon()
    {
        mEnemyPositionIcon.ForEach(i => { i.GetComponent<EnemyPositionIcon>().OnDestroy(); });
        mEnemyPositionIcon.Clear();
    }

    /// <summary>
    /// Starts the supporter's cutin, sounds and voice and queues ExecSupportSkill; ignored while
    /// actions are locked.
    /// </summary>
    protected void RequestSupportSkill()
    {
        if (!IsLockAction)
        {
            var skill = mContextResult.SupporterStatus;
            skill.SkillCutinAnimator.SetTrigger(string.Format("Cutin{0}", skill.SpecialSkill.Level));
            mAnimStartTime = Time.time;
            skill.SkillCutinAnimator.SetTrigger(string.Format("Cutin{0}", skill.SpecialSkill.Level));
            mAnimStartTime = Time.time;

            // アニメーション連動サウンド
            SoundManager.Play(SoundID.SE_0032, false, 2);
            if (1 == skill.SpecialSkill.Level)
            {
                SoundManager.Play(SoundID.SE_0033, false, 2);
            }
            else if (2 == skill.SpecialSkill.Level)
            {
                SoundManager.Play(SoundID.SE_0034, false, 2);
            }
            else if (3 == skill.SpecialSkill.Level)
            {
                SoundManager.Play(SoundID.SE_0035, false, 2);
            }
            else if (4 == skill.SpecialSkill.Level)
            {
                SoundManager.Play(SoundID.SE_0036, false, 2);
            }

            PlayVoice(skill.VoiceSpecialSkillClip);
            mIsExecSupporterSkill = true;
        }
    }

    /// <summary>
    /// Pays the next bond cost to raise the summon level by one and reloads the level's cost, rate
    /// and maximum. Returns true only on success; every refusal plays the error sound.
    /// </summary>
    public bool LevelUpSummonPower()
    {
        var saveInfo = mSaveInfos;
        if (!mIsBlockUI && mNextSummonCost <= saveInfo.SummonPoints && Instance.GameStatus == GameState.ON_GAME &&
            !IsLockAction && !IsJumpingEnemy)
        {
            var level = saveInfo.SummonLevel;
            int max = mMstSummonLevel.Length;

            // With four rows in the table, level 4 is the highest, and a request at level 4 is
            // refused.
            if (level + 1 <= max)
            {
                saveInfo.SummonPoints -= mNextSummonCost;
                saveInfo.UseSummonPoints += mNextSummonCost;
                level += 1;
                saveInfo.SummonLevel = level;
                UpdateSummonParams(level);
                SoundManager.Play(SoundID.SE_0038, false, 2);

                return true;
            }
            else
            {
                SoundManager.Play(SoundID.SE_0007, false, 2);
            }
        }
        else
        {
            SoundManager.Play(SoundID.SE_0007, false, 2);
        }

        return false;
    }

    /// <summary>
    /// Snapshot of the player's status, parties, cards and items taken before the end-battle
    /// response is applied.
    /// </summary>
    public class TmpPlayerData
    {
        public Data.Player.Status                        Status;
        public Dictionary<int, Data.Player.Party>        Party;
        public Dictionary<int, Data.Player.Card>         Card;
        public Dictionary<int, Data.Player.Item>         Item;
    }

    /// <summary>
    /// 戦闘終了時のプレイヤー情報をクライアントへ反映
    /// </summary>
    /// <param name="response"></param>
    public static TmpPlayerData UpdatePlayerStatus(WebAPI.Gen.EndBattle.EndBattleResponse response)
    {
        // The copies are made field by field into new objects, so the snapshot keeps its values
        // when PlayerData is updated below.
        var tmpData = new TmpPlayerData();
        
        // バックアップ作成
        var status = PlayerData.Status;
        var status2 = new Data.Player.Status();

        status2.Level           = status.Level;
        status2.Exp             = status.Exp;
        status2.CardExp         = status.CardExp;
        status2.Grade           = status.Grade;
        status2.GradePoint      = status.GradePoint;
        status2.Stones          = status.Stones;
        status2.Gold            = status.Gold;
        status2.Medal           = status.Medal;
        status2.AP              = status.AP;
        status2.MaxAP           = status.MaxAP;
        status2.PartyCost       = status.PartyCost;

        var party = PlayerData.Party;
        var party2 = new Dictionary<int, Data.Player.Party>();
        foreach (var kvp in party)
        {
            var p = kvp.Value;
            var p2 = new Data.Player.Party();
            p2.Id           = p.Id;
            p2.Name         = p.Name;
            p2.SelectFlag   = p.SelectFlag;
            p2.Leader       = p.Leader;
            p2.Member1      = p.Member1;
            p2.Member2      = p.Member2;
            p2.Member3      = p.Member3;
            p2.Member4      = p.Member4;
            party2.Add(kvp.Key, p2);
        }

        var card = PlayerData.Card;
        var card2 = new Dictionary<int, Data.Player.Card>();
        foreach (var kvp in card)
        {
            var c = kvp.Value;
            var c2 = new Data.Player.Card();
            c2.Id           = c.Id;
            c2.CardId       = c.CardId;
            c2.Level        = c.Level;
            c2.MaxLevel     = c.MaxLevel;
            c2.Exp          = c.Exp;
            c2.SkillLevel   = c.SkillLevel;
            card2.Add(kvp.Key, c2);
        }

        var item = PlayerData.Item;
        var item2 = new Dictionary<int, Data.Player.Item>();
        foreach (var kvp in item)
        {
            var i = kvp.Value;
            var i2 = new Data.Player.Item();
            i2.Id = i.Id;
            i2.Count = i.Count;
            item2.Add(kvp.Key, i2);
        }

        tmpData.Status  = status2;
        tmpData.Party   = party2;
        tmpData.Card    = card2;
        tmpData.Item    = item2;


        // From here PlayerData itself is updated from the response; the snapshot taken above is
        // returned for the result screens.
        var resultPlayer = response.result_player_info;
        var levelUp = resultPlayer.level_up_info;
        var status_ = PlayerData.Status;
        status_.Exp = resultPlayer.total_exp;
        status_.Gold = resultPlayer.total_gold;
        status_.CardExp = resultPlayer.total_card_exp;
        // Level, party cost and action point fields change only when the response reports a level
        // up.
        if (null != levelUp)
        {
            // ステータス更新
            status_.Level           = levelUp.new_level;
            status_.PartyCost       = levelUp.new_party_cost;
            status_.MaxAP           = levelUp.new_max_ap;
            status_.AP              = levelUp.new_ap;
            status_.RecoveryTime    = levelUp.recovery_time;

            // 通知のためにクライアント側更新
            NotificationManager.SetPlayerRankTag(status_.Level);
        }

        status_.GradePoint = resultPlayer.total_grade_point;
        if (null != resultPlayer.grade_level_up_info)
        {
            status_.Grade = resultPlayer.grade_level_up_info.new_grade_id;
        }

        var resultParty = response.result_party_info;
        var updatedParties = resultParty.party_info;
        var cards           = PlayerData.Card;
        // Party card keys arrive as strings and are parsed to look up the owned card, whose exp
        // and level are replaced.
        foreach (var partyData in updatedParties)
        {
            var cardId      = int.Parse(partyData.Key);
            var updatedCard = cards[cardId];
            updatedCard.Exp   = partyData.Value.total_exp;
            updatedCard.Level = partyData.Value.level;
        }

        var dropCards = response.result_drop_card_list;
        // Each dropped card is added as a new owned card, marked new, and protected when its flag
        // is non-zero.
        foreach (var dropCard in dropCards)
        {
            var r       = dropCard.Value;
            var newCard = new Data.Player.Card();
            newCard.Id     = r.card_id;
            newCard.CardId = r.mt_card_id.ToString();
            newCard.Exp    = r.exp;
            newCard.Level  = r.level;
            newCard.MaxLevel  = r.max_level;
            newCard.SkillLevel = r.special_skill_level;
            newCard.Protected = ((0 == r.protect_flag) ? false : true);
            newCard.NewFlag = true;

            cards.Add(r.card_id, newCard);
        }

        var support = response.result_support_info;
        // A positive support point replaces card exp with the support total.
        if (0 < support.support_point)
        {
            status_.CardExp = support.total_card_exp;
        }

        return tmpData;
    }

    /// <summary>
    /// level is 1-based: level 1 reads row 0, so level must be between 1 and the row count.
    /// </summary>
    protected void UpdateSummonParams(int level)
    {
        var stat = mMstSummonLevel[level - 1];
        mNextSummonCost = (int)stat.mbbl_cost;
        mSummonCostUpRate = (int)stat.mbbl_rate;
        mMaxSummonPoints = (int)stat.mbbl_max_bonds;
    }

    /// <summary>
    /// Picks the unison rank from the summed Unison of the field players; an empty or missing field
    /// gives 0 power.
    /// </summary>
    public void UpdateUnisonParams()
    {
        var unisonList = MasterData.All<Data.Gen.MstBattleUnisonRank>().ToList();

        int unisonPower = (null != mFieldPlayers) ? mFieldPlayers.Sum(player => player.Unison) : 0;

        int max = 0;
        mUnisonRankName = string.Empty;
        mUnisonCountUpRate = 0;
        // Ranks are checked in master-data order. A rank is taken when its needed point is within
        // the power and not below the highest point already taken, so with thresholds 0, 100 and
        // 200 and power 150 the rank at 100 wins.
        unisonList.ToObservable()
            .Where(unisonRank =>
                   unisonRank.mbur_need_point <= unisonPower &&
                    !(max > unisonRank.mbur_need_point))
            .Subscribe(unisonRank =>
            {
                mUnisonRankName = unisonRank.mbur_name;
                mUnisonCountUpRate = (int)unisonRank.mbur_rate;
                max = (int)unisonRank.mbur_need_point;
            });
    }

    /// <summary>
    /// Sums each field player's resist: MatchResist when MatchPosition marks the player's current
    /// place with 1, otherwise NormalResist.
    /// </summary>
    protected void UpdateMovePointDecrease()
    {
        mMovePointDecreaseValue = 0;
        mFieldInfo.Where(c => null != c).ToList().ForEach(p =>
        {
            int resist = p.MatchResist;
            // Each RESIST_UP leader skill that affects the player scales MatchResist, truncated to
            // int: 10 with a parameter of 1.5 becomes 15.
            for (int count = 0; count < p.IsAffectedLeaderSkill.Length; count++)
            {
                if (p.IsAffectedLeaderSkill[count] &&
                    (int)LeaderSkillEffect.RESIST_UP == mLeaderSkill.Effect[count])
                {
                    resist = (int)(resist * mLeaderSkill.EffectParam[count]);
                }
            }
            this.mMovePointDecreaseValue += (1 == p.MatchPosition[p.PositionId]) ? resist : p.NormalResist;
        });
    }

    /// <summary>
    /// Applies only bit 13 of MaskUI to Colliders[13]; the &amp; 0x3f does not change which bit is
    /// tested.
    /// </summary>
    public void EnebleSkillChainButtonMask()
    {
        uint maskUi = (mMaskUI >> 13) & 0x3f;

        Colliders[13].enabled = (0u == (maskUi & 0x1));
    }

    /// <summary>
    /// Applies only bit 14 of MaskUI to Colliders[14].
    /// </summary>
    public void EnebleSupportButtonMask()
    {
        uint maskUi = (mMaskUI >> 14) & 0x3f;

        Colliders[14].enabled = (0u == (maskUi & 0x1));
    }

    /// <summary>
    /// Applies only bit 12 of MaskUI to Colliders[12].
    /// </summary>
    public void EnebleSummonRankButtonMask()
    {
        uint maskUi = (mMaskUI >> 12) & 0x3f;

        Colliders[12].enabled = (0u == (maskUi & 0x1));
    }

    /// <summary>
    /// Applies bits 1 to 6 of MaskUI to Colliders[1] to Colliders[6], one bit per collider.
    /// </summary>
    public void EnebleCircleUiMask()
    {
        uint maskUi = (mMaskUI >> 1) & 0x3f;

        for (int i = 1; i < 7; i++)
        {
            Colliders[i].enabled = (0u == (maskUi & 0x1));
            maskUi >>= 1;
        }
    }

    /// <summary>
    /// Rebuilds the panel list from the scene: stops listening on the old panels, sorts the found
    /// panels by Id and starts listening on them.
    /// </summary>
    public void UpdateCharacterInfoPanel()
    {
        var list = mCharacterInfoPanelList;
        list.ForEach(p => { p.StopListening(); });        //前のデータの購読をとめる
        list.Clear();

        var one = FindObjectsOfType<CharacterInfoPanel>();
        // Sorting by Id makes list index equal panel order, which SortiePlayer and
        // WithdrawalPlayer index by.
        System.Array.Sort(one, (a, b) => Math.Sign(a.Id - b.Id)); // セットする順番を守る
        var result = mCharacterInfoPanelList = one.ToList();

        for(int i = 0; i < result.Count; i++)
        {
            // A panel with Id n takes Colliders[n + 7], so MaskUI bit n + 7 controls it.
            Colliders[(result[i].Id + 7)] = result[i].gameObject.GetComponent<Collider>();
        }
        
        list = mCharacterInfoPanelList;
        list.ForEach(p => { p.StartListening(); });
    }

    /// <summary>
    /// Same lookups as Init, except header and footer are found in the scene instead of through
    /// CommonUI.
    /// </summary>
    protected void SetupDisplayObjects()
    {
        // 背景位置用オブジェクト
        mCircleObject = FindObjectOfType<Circle>();

        // 敵のstandingPosition
        mEnemyStandingPositionObject = FindObjectOfType<EnemyStandingPositionObject>().gameObject;

        // 名前パネル
        UpdateCharacterInfoPanel();

        mGroundAnimator = FindObjectOfType<Ground>().Animator;

        mGround = FindObjectOfType<Ground>();

        // スクリーンオブジェクト
        mMenuScreen = FindObjectOfType<MenuScreen>();
        mContinueScreen = FindObjectOfType<ContinueScreen>();
        mQuestResultScreen = FindObjectOfType<ExpResultScreen>();
        mQuestRewardScreen = FindObjectOfType<RewardResultScreen>();
        mBattleRewardScreen = FindObjectOfType<BattleRewardScreen>();
        mMenuScreen.gameObject.SetActive(false);
        mContinueScreen.gameObject.SetActive(false);
        mQuestResultScreen.gameObject.SetActive(false);
        mQuestRewardScreen.gameObject.SetActive(false);
        mBattleRewardScreen.gameObject.SetActive(false);

        mUnionCutin = FindObjectOfType<UnisonCutin>();
        mTutorialPlayer = FindObjectOfType<TutorialPlayer>() as TutorialPlayer;

        FindObjectOfType<SummonPoints>().StartListening().AddTo(mEventResources);
        FindObjectOfType<SkillChainButton>().StartListening().AddTo(mEventResources);
        FindObjectOfType<EnemyInfoPanel>().StartListening().AddTo(mEventResources);
        FindObjectOfType<WayInfoPanel>().StartListening().AddTo(mEventResources);
        FindObjectOfType<ChargeGauge>().StartListening().AddTo(mEventResources);
        FindObjectOfType<Ground>().StartListening().AddTo(mEventResources);
        mSummonRankButton = FindObjectOfType<SummonRankButton>();
        mSummonRankButton.StartListening().AddTo(mEventResources);
        mSupporterButton = FindObjectOfType<SupportButton>();
        mSupporterButton.StartListening(mContextResult.SupporterStatus).AddTo(mEventResources);

        mCommonHeader = FindObjectOfType<Header>();
        mCommonHeader.gameObject.SetActive(false);
        mCommonFooter = FindObjectOfType<Footer>();
        mCommonFooter.gameObject.SetActive(false);
    }

    /// <summary>
    /// Called every frame in ROUND_START, CONTINUE and BOSS_SORTIE. The first call starts the logo
    /// animation, sound and music and freezes the enemy's animation; later calls wait for the logo
    /// time and then resume play.
    /// </summary>
    protected void DrawLogoEffect()
    {
        float time = Time.time;

        // mIsDrawEffect tells the two phases apart; it is cleared when the logo ends.
        if (!mIsDrawEffect)
        {

            if (mGameState == GameState.ROUND_START)
            {
                var saveInfo = mSaveInfos;
                RoundNumber.SetRoundNumber(mEnemyStatusList.Count(), saveInfo.CurrentEnemyIndex + 1);
                ScreenEffectAnimator.SetTrigger("RoundStart");
                SoundManager.Play(SoundID.SE_0019, false, 2);
                PlayBgm();
            }
            else if (mGameState == GameState.CONTINUE)
            {
                LockMenuButton();
                ScreenEffectAnimator.SetTrigger("Continue");
                SoundManager.Play(SoundID.SE_0019, false, 2);
                PlayVoiceRandom(SystemVoiceID.v_001_004_003,
                                SystemVoiceID.v_007_004_004,
                                SystemVoiceID.v_005_004_003);
                PlayBgm();
            }
            else if (mGameState == GameState.BOSS_SORTIE)
            {
                ScreenEffectAnimator.SetTrigger("BattleAlert");
                SoundManager.Play(SoundID.SE_0020, false, 2);
                PlayBgm();
            }

            mIsDrawEffect = true;
            mAnimStartTime = time;
            if (null != mFieldEnemy)
            {
                mFieldEnemy.Controller.GetComponent<EnemyObject>().LockAnimation = true;
            }
        }
        else
        {
            // Fixed logo durations in seconds: 3.0 for round start, 2.5 for continue and 3.05 for
            // the boss alert.
            float animTime = 0.0f;
            if (mGameState == GameState.ROUND_START)
            {
                animTime = 3.0f;
            }
            else if (mGameState == GameState.CONTINUE)
            {
                animTime = 2.5f;
            }
            else if (mGameState == GameState.BOSS_SORTIE)
            {
                animTime = 3.05f;
            }

            if (animTime < (time - mAnimStartTime))
            {
                // The boss alert ends by sorting out the next enemy, which may switch the state to
                // ENEMY_SORTIE.
                if (mGameState == GameState.BOSS_SORTIE)
                {
                    SetSortieEnemy();
                }

                mMoveAttackTimer = 0f;
                mIsExecEnemyMove = false;
                mIsDrawEffect = false;
                if (null != mFieldEnemy)
                {
                    mFieldEnemy.Controller.GetComponent<EnemyObject>().LockAnimation = false;
                }
                // Play resumes in ON_GAME unless SetSortieEnemy has just switched to ENEMY_SORTIE.
                if (mGameState != GameState.ENEMY_SORTIE)
                {
                    // Tutorial battles keep their own UI mask; every other battle clears it here.
                    switch (TutorialController.GetInProgressFlag())
                    {
                        case TutorialFlag.BattleQuest1:
                            break;
                        case TutorialFlag.BattleQuest2:
                            break;
                        default:
                            MaskUI = 0u;
                            break;
                    }
                    mGameState = GameState.ON_GAME;
                    IsBlockUI = false;
                }
            }
        }
    }

    /// <summary>
    /// The per-frame battle step. It refreshes the idle flags, updates the player icon's movement
    /// flags, runs the handler for mGameState, and finally updates the warning effect from the
    /// remaining distance.
    /// </summary>
    protected void UpdateBattle()
    {
        float deltaTime = Time.deltaTime;
        var saveInfo = mSaveInfos;
        var players = mFieldPlayers;
        var enemy = mFieldEnemy;
        // These idle flags gate chains, enemy moves and round starts; an empty field counts as all
        // waiting.
        mIsPlayersStateAllWait = players.All(s => (int)PlayerObject.BattleStatus.WAIT == s.Status);
        mIsEnemyStateWait = ((null != enemy) && (0 < enemy.Hp) &&
            (int)EnemyObject.BattleStatus.WAIT == enemy.Status);

        // The player icon moves forward 0.75 seconds after an enemy move scroll starts, stops once
        // the enemy is no longer jumping, and ends its reverse movement when the backward scroll
        // is over.
        if (null != mPlayerPositionIcon)
        {
            if (mIsEnemyMoveScroll && !mPlayerPositionIcon.IsMoveForward)
            {
                if (0.75f < Time.time - mAnimStartTime)
                {
                    mPlayerPositionIcon.IsMoveForward = true;
                }
            }
            else if (!mIsJumpingEnemy && mPlayerPositionIcon.IsMoveForward)
            {
                mPlayerPositionIcon.IsMoveForward = false;
            }
            else if (!mIsMovingReverse && mPlayerPositionIcon.IsMoveReverse)
            {
                mPlayerPositionIcon.IsMoveReverse = false;
            }
        }

        switch (mGameState)
        {
            case GameState.NOP:
                break;
            case GameState.WAIT:
                // Plays the start animation once; the state then waits for OnClickBattleStartTap.
                if (!mIsDrawEffect)
                {
                    Time.timeScale = mTimeScale;
                    ScreenEffectAnimator.SetTrigger("BattleStart");
                    mIsDrawEffect = true;
                    SoundManager.Play(SoundID.SE_0019, false, 2);
                    PlayVoiceRandom(SystemVoiceID.v_001_004_001,
                                    SystemVoiceID.v_007_004_002,
                                    SystemVoiceID.v_005_004_001);
                }
                break;
            case GameState.ENEMY_SORTIE:
                // 現在の敵を更新
                if (null == mFieldEnemy)
                {
                    // Takes the current enemy from the list and spawns it when the field is empty.
                    var status = mFieldEnemy = mEnemyStatusList[saveInfo.CurrentEnemyIndex];
                    CreateFieldEnemyObject(status);
                    // With no icons yet, as at the first sortie, the enemy starts at the stage
                    // position and its icon and sortie count are created here.
                    if (0 == mEnemyPositionIcon.Count())
                    {
                        status.CurrentPosition = saveInfo.StageCurrentPostion;
                        CreateEnemyIcon(true, saveInfo.SortieEnemyCount);
                        saveInfo.SortieEnemyCount++;
                    }
                }
                // After a backward scroll, the round starts once players are back in WAIT;
                // otherwise the enemy's SortieEnd event or the ground's ReverseLoop event starts
                // it.
                if (0 < mFieldPlayers.Count() && this.mIsPlayersStateAllWait
                    && this.mIsMovingReverse)
                {
                    mGameState = GameState.ROUND_START;
                    mIsMovingReverse = false;
                }
                break;

            case GameState.ROUND_START:
                DrawLogoEffect();
                break;

            case GameState.CONTINUE:
                DrawLogoEffect();
                break;

            case GameState.BOSS_SORTIE:
                DrawLogoEffect();
                break;

            case GameState.ON_GAME:
                // A shuffle counts as finished once every field player is back in WAIT.
                if (this.mIsShuffling && this.mIsPlayersStateAllWait)
                {
                    UpdateMovePointDecrease();
                    UpdateUnisonParams();
                    mIsShuffling = false;
                }
                // At most one queued action runs per frame, in this priority order.
                if (mIsExecSkillChain)
                {
                    ExecSkillChain();
                }
                else if (mIsExecSpecialSkillAttack)
                {
                    ExecSpecialSkill(mSpecialSkillSetId);
                }
                else if (mIsExecSupporterSkill)
                {
                    ExecSupportSkill();
                }
                else if (mIsExecShuffle)
                {
                    ExecShuffle();
                }
                else if (mIsExecEnemyMove)
                {
                    ExecEnemyMove();
                }

                // The move-slow and half-cost timers count down in scaled time and stop at zero;
                // they pause while points are locked.
                if (!IsLockUpPoint)
                {
                    if (0.0f < (saveInfo.MovePointDecreaseCount))
                    {
                        saveInfo.MovePointDecreaseCount -= deltaTime;
                        if (saveInfo.MovePointDecreaseCount < 0.0f)
                        {
                            saveInfo.MovePointDecreaseCount = 0.0f;
                        }
                    }
                    if (0.0f < (saveInfo.SkillHarfCostCount))
                    {
                        saveInfo.SkillHarfCostCount -= deltaTime;
                        if (saveInfo.SkillHarfCostCount < 0.0f)
                        {
                            saveInfo.SkillHarfCostCount = 0.0f;
                        }
                    }
                }

                // Characters off the field heal every frame while no action is locked and an enemy
                // is present.
                if (!mIsJumpingEnemy && !IsLockAction &&
                    null != FieldEnemy)
                {
                    //回復(撤退時に反映しないと猶予時間だけ回復する裏技ができる)
                    int playerCount = mPlayerStatusList.Count;
                    for (int i = 0; i < playerCount; i++)
                    {
                        var character = mPlayerStatusList[i];
                        if (!character.IsOnField &&
                            character.Hp < character.MaxHp)
                        {
                            // Each RECOVER_UP leader skill scales the rate, truncated to int; the
                            // tablet item multiplies it further.
                            float recover = character.Recover;
                            for (int count = 0; count < character.IsAffectedLeaderSkill.Length; count++)
                            {
                                if (character.IsAffectedLeaderSkill[count] &&
                                    mLeaderSkill.Effect[count] == (int)LeaderSkillEffect.RECOVER_UP)
                                {
                                    // HP回復率をリーダースキル値に従って修正
                                    recover
                                        = (int)(recover * mLeaderSkill.EffectParam[count]);
                                }
                            }
                            if (mIsUsingItemTablet)
                            {
                                recover *= mTabletStatusUpValue;
                            }
                            // 再出撃ゲージが「短」の時だけ回復する
                            if (true == (character.CanSortieInterval == Battle.Const.SORTIE_REMAIN_TIME_SHORT))
                            {
                                // Healing is per second of scaled time and happens only for
                                // characters withdrawn with the short interval.
                                character.Hp += recover * deltaTime;
                            }
                        }

                        if (character.MaxHp < character.Hp)
                        {
                            character.Hp = character.MaxHp;
                        }

                        // A finished countdown makes the character available again; with the long
                        // interval it also returns at full HP.
                        if (false == character.CanSortie &&
                            character.ReturnCount <= 0.0f)
                        {
                            // 再出撃が可能か
                            character.ReturnCount = 0.0f;
                            character.CanSortie = true;

                            // 再出撃HPが「長」の時はHPが最大HPまで回復する
                            if (true == (character.CanSortieInterval == Battle.Const.SORTIE_REMAIN_TIME_LONG))
                            {
                                character.Hp = character.MaxHp;
                            }
                        }
                    }
                }

                if (null != FieldEnemy)
                {
                    // The aura effect shows during attack, attack-ready, damage and wait states
                    // and returns to Idle in every other state.
                    switch (mFieldEnemy.Status)
                    {
                        case (int)EnemyObject.BattleStatus.ATTACK:
                        case (int)EnemyObject.BattleStatus.ATTACK_READY:
                        case (int)EnemyObject.BattleStatus.DAMAGE:
                        case (int)EnemyObject.BattleStatus.WAIT:

                            if (mFieldEnemy.Attribute < (int)CharaAttribute.NONE)
                            {
                                mFieldEnemy.AttributeAnimator.SetTrigger(
                                    mEnemyAttributeEffectTrigger[mFieldEnemy.Attribute]);
                            }
                            break;
                        default:
                            if (mFieldEnemy.Attribute < (int)CharaAttribute.NONE)
                            {
                                mFieldEnemy.AttributeAnimator.SetTrigger("Idle");
                            }
                            break;
                    }

                    // The move gauge fills only while the enemy is standing its ground and no
                    // action is locked.
                    if ((int)EnemyObject.BattleStatus.JUMP != mFieldEnemy.Status &&
                        (int)EnemyObject.BattleStatus.DEAD != mFieldEnemy.Status &&
                        (int)EnemyObject.BattleStatus.RUN != mFieldEnemy.Status &&
                        (int)EnemyObject.BattleStatus.SORTIE != mFieldEnemy.Status &&
                        false == IsLockAction)
                    {
                        float addMovePoint = 0.0f;
                        // Bit 8 of MaskFunction stops the gauge.
                        if (0u == (MaskFunction & 8u))
                        {
                            addMovePoint = (mFieldEnemy.MovePointUpSpeed - mMovePointDecreaseValue) * deltaTime;
                            // Gain is (MovePointUpSpeed minus resist) per second. When resist is
                            // larger, for example 20 against 25, a flat 1.0 per frame is added
                            // instead, unless the game is paused.
                            if (addMovePoint <= 0.0f && 0f != Time.timeScale)
                            {
                                addMovePoint = 1.0f;
                            }

                            if (0.0f < saveInfo.MovePointDecreaseCount)
                            {
                                addMovePoint *= saveInfo.MovePointDecreaseRate;
                            }

                            if (mIsMoveGaugeFastMode)
                            {
                                addMovePoint *= 5.0f;
                            }
                        }
                        if (mFieldEnemy.MovePoint == 0f && mIsMoveGaugeWarning)
                        {
                            mIsMoveGaugeWarning = false;
                        }
                        mFieldEnemy.MovePoint += addMovePoint;

                        // The warning trigger fires at 75 percent of MOVE_POINT_MAX.
                        if (0.75f <= (float)mFieldEnemy.MovePoint / Battle.Const.MOVE_POINT_MAX && !mIsMoveGaugeWarning)
                        {
                            ChargeGaugeAnimator.SetTrigger("Warning");
                        }
                    }

                    mDecreasedMoveDistance = mFieldEnemy.MoveDistance;
                    int count;

                    count = -1;
                    // Only the first ENEMY_MOVE_DECRESE leader skill entry that affects some
                    // roster character applies.
                    for (int i = 0 ; i < mLeaderSkill.Cond.Count() ; i++)
                    {
                        if ((int)LeaderSkillEffect.ENEMY_MOVE_DECRESE == mLeaderSkill.Effect[i] &&
                            0 < UniLinq.Enumerable.Count(UniLinq.Enumerable.Where(mPlayerStatusList, p => true == p.IsAffectedLeaderSkill[i])))
                        {
                            count = i;
                            break;
                        }
                    }
                    var enemyMoveDistance = 0;
                    if (count != -1)
                    {
                        // The computed amount is distance times the parameter, and that amount is
                        // subtracted: distance 100 with a parameter of 0.2 moves 80.
                        enemyMoveDistance = (int)(mDecreasedMoveDistance - mDecreasedMoveDistance * (1 - mLeaderSkill.EffectParam[count]));
                        if (enemyMoveDistance < 0)
                        {
                            enemyMoveDistance = 1;
                        }
                        this.mDecreasedMoveDistance -= enemyMoveDistance;
                    }
                    count = -1;

                    // The move distance never drops below 1.
                    if (this.mDecreasedMoveDistance < 1) this.mDecreasedMoveDistance = 1;

                    if (!IsLockUpPoint)
                    {
                        int summonCostUpRate = mSummonCostUpRate;
                        if (mIsSummonPointFastMode)
                        {
                            summonCostUpRate *= 3;
                        }
                        // Summon points grow by the level's rate per second up to the level's
                        // maximum; unison points grow by the rank's rate up to the maximum, with a
                        // sound when they fill.
                        saveInfo.SummonPoints += summonCostUpRate * deltaTime;
                        if (mMaxSummonPoints < saveInfo.SummonPoints)
                        {
                            saveInfo.SummonPoints = mMaxSummonPoints;
                        }

                        if (saveInfo.UnisonPoints < mMaxUnisonPoints)
                        {
                            if (mIsUnisonPointFastMode)
                            {
                                saveInfo.UnisonPoints += mUnisonCountUpRate * 10 * deltaTime;
                            }
                            else
                            {
                                saveInfo.UnisonPoints += mUnisonCountUpRate * deltaTime;
                            }
                            if (mMaxUnisonPoints < saveInfo.UnisonPoints)
                            {
                                saveInfo.UnisonPoints = mMaxUnisonPoints;
                                SoundManager.Play(SoundID.SE_0040, false, 2);
                            }
                        }
                    }

                    // A running or walking enemy advances one unit per second of scaled time.
                    if (((int)EnemyObject.BattleStatus.RUN == mFieldEnemy.Status ||
                        (int)EnemyObject.BattleStatus.WALK == mFieldEnemy.Status) &&
                        !IsLockAction)
                    {
                        this.mFieldEnemy.CurrentPosition
                            = saveInfo.StageCurrentPostion += 1.0f * deltaTime;

                        // Reaching within one unit of the end loses the battle, saving the lose
                        // screen state for a resume, unless bit 4 of MaskFunction holds the enemy
                        // one unit short.
                        if (mStageWayLength <= (saveInfo.StageCurrentPostion + 1.0f))
                        {
                            if (0u == (MaskFunction & 4u))
                            {
                                mFieldEnemy.CurrentPosition = saveInfo.StageSavedPosition = saveInfo.StageCurrentPostion = mStageWayLength;
                                mGameState = GameState.LOSE;
                                saveInfo.IsLoseScreen = true;
                                saveInfo.IsSkipPrologue = true;
                                // 暫定処置:敗北状態で再開すると位置がおかしいので保存している戦闘情報をリセットしとく
                                saveInfo.NextEnemyAppearTimer = 0;
                                saveInfo.EnemyPositon = new float[saveInfo.SortieEnemyCount];
                                for (int i = 0; i < saveInfo.EnemyPositon.Length; i++)
                                {
                                    saveInfo.EnemyPositon[i] = mEnemyStatusList[i].CurrentPosition;
                                }
                                SaveData(saveInfo, this);
                            }
                            else
                            {
                                mFieldEnemy.CurrentPosition = saveInfo.StageCurrentPostion = mStageWayLength - 1;
                            }
                        }
                    }
                    else if (mIsEnemyMoveScroll)
                    {
                        // During a move scroll the enemy advances at mEnemyMoveSpeed and stops at
                        // the move target or at the end of the way.
                        mFieldEnemy.CurrentPosition
                            = saveInfo.StageCurrentPostion = saveInfo.StageCurrentPostion + mEnemyMoveSpeed * deltaTime;
                        if (mStageWayLength <= (saveInfo.StageCurrentPostion + 1.0f))
                        {
                            if (0u == (MaskFunction & 4u))
                            {
                                mFieldEnemy.CurrentPosition = saveInfo.StageCurrentPostion = mStageWayLength;
                            }
                            else
                            {
                                mFieldEnemy.CurrentPosition = saveInfo.StageCurrentPostion = mStageWayLength - 1;
                            }
                        }
                        else if (this.mFieldEnemy.CurrentPosition >= this.mMovePositionResult)
                        {
                            mFieldEnemy.CurrentPosition = this.mMovePositionResult;
                        }
                    }

                    // Queued enemies appear one at a time: each sortie waits its own
                    // SortieWaitTime, then gets an icon and starts at position 0.
                    if (saveInfo.SortieEnemyCount < mEnemyStatusList.Count && !IsLockUpPoint)
                    {
                        saveInfo.NextEnemyAppearTimer += deltaTime;
                        if (mEnemyStatusList[saveInfo.SortieEnemyCount].SortieWaitTime <= saveInfo.NextEnemyAppearTimer)
                        {
                            CreateEnemyIcon(false, saveInfo.SortieEnemyCount);
                            saveInfo.NextEnemyAppearTimer = 0;
                            mEnemyStatusList[saveInfo.SortieEnemyCount].CurrentPosition = 0f;
                            saveInfo.SortieEnemyCount++;
                        }
                    }
                    // Enemies behind the current one advance at a fixed speed but stay at least
                    // the minimum gap behind the enemy ahead.
                    for (int i = saveInfo.CurrentEnemyIndex + 1; i < saveInfo.SortieEnemyCount; i++)
                    {
                        EnemyStatusList[i].CurrentPosition += Battle.Const.BEHIND_ENEMY_MOVE_SPEED * deltaTime;
                        if (EnemyStatusList[i - 1].CurrentPosition - EnemyStatusList[i].CurrentPosition < mCharacterLowestDistance)
                        {
                            EnemyStatusList[i].CurrentPosition
                                = EnemyStatusList[i - 1].CurrentPosition - mCharacterLowestDistance;
                        }
                    }
                }
                break;
            case GameState.WIN:
                // Runs once: the state switches to NOP in the same frame, and WinImpl starts after
                // five seconds at normal time scale.
                LockMenuButton();
                mIsBlockUI = mIsWin = true;
                WarningEffectAnimator.SetTrigger("Idle");
                ScreenEffectAnimator.SetTrigger("Win");
                mGameState = GameState.NOP;
                SoundManager.Play(SoundID.SE_0021, false, 2);
                Observable.Interval(System.TimeSpan.FromSeconds(5)).Take(1)
                    .Subscribe((_)=>
                    {
                        Time.timeScale = 1f;
                        StartCoroutine(WinImpl());
                    }).AddTo(mEventResources);
                break;
            case GameState.LOSE:
                // Runs once like WIN; the continue screen opens after seven seconds.
                LockMenuButton();
                mIsBlockUI = true;
                ScreenEffectAnimator.SetTrigger("Lose");
                mGameState = GameState.NOP;
                SoundManager.Play(SoundID.SE_0022, false, 2);
                SoundManager.Stop(SoundID.BGM_0005);
                SoundManager.Stop(SoundID.BGM_0006);
                PlayVoiceRandom(SystemVoiceID.v_001_004_002,
                                SystemVoiceID.v_007_004_003,
                                SystemVoiceID.v_005_004_002);
                Observable.Interval(System.TimeSpan.FromSeconds(7)).Take(1)
                    .Subscribe((_) =>
                    {
                        WarningEffectAnimator.SetTrigger("Idle");
                        Time.timeScale = 1f;
                        mContinueScreen.Open();
                    }).AddTo(mEventResources);
                break;
        }

        // WarningEffectの更新
        if (null != WarningEffectAnimator &&
            WarningEffectAnimator.gameObject.activeInHierarchy &&
            GameState.NOP != mGameState &&
            0u == (MaskFunction & 4u))
        {
            // rate is the fraction of the way still remaining. With a way of 1000 at 850 it is
            // 0.15, which shows red Warning; 0.2 to 0.4 shows yellow, above that Idle.
            var rate = 1.0f - (float)(saveInfo.StageCurrentPostion) / mStageWayLength;
            if (rate <= 0.2f)
            {
                // The trigger and sound fire only when the band changes.
                if (mWarningAnimationTrigger != "Warning")
                {
                    SoundManager.Play(SoundID.SE_0023, false, 2);
                    mWarningAnimationTrigger = "Warning";
                    WarningEffectAnimator.SetTrigger(mWarningAnimationTrigger);
                    WarningEffectAnimator.ResetTrigger("WarningYellow");
                }
            }
            else if (rate <= 0.4f)
            {
                if (mWarningAnimationTrigger != "WarningYellow")
                {
                    SoundManager.Play(SoundID.SE_0023, false, 2);
                    mWarningAnimationTrigger = "WarningYellow";
                    WarningEffectAnimator.SetTrigger(mWarningAnimationTrigger);
                    WarningEffectAnimator.ResetTrigger("Warning");
                }
            }
            else if (mWarningAnimationTrigger != "Idle")
            {
                mWarningAnimationTrigger = "Idle";
                WarningEffectAnimator.SetTrigger(mWarningAnimationTrigger);
                WarningEffectAnimator.ResetTrigger("WarningYellow");
                WarningEffectAnimator.ResetTrigger("Warning");
            }
        }
    }

    /// <summary>
    /// 勝利処理
    /// </summary>
    /// <returns></returns>
    protected System.Collections.IEnumerator WinImpl()
    {
        #region 戦闘結果
        // Saves the current SaveInfos first so the battle can be restored if the end-battle
        // request fails.
        SaveData(mSaveInfos); // エラーの場合に復帰させるため

        var context = mContextResult;
        var saveInfos = mSaveInfos;
        var questInfo = context.QuestInfo;
        var itemList = new Dictionary<int, int>();
        int enemyLoopMax = saveInfos.CurrentEnemyIndex;
        for (int index = 0 ; index < enemyLoopMax ; index++)
        {
            itemList.Add(index + 1, Instance.EnemyStatusList[index].Id);
        }

        if (mSaveInfos == null)
        {
            yield break;
        }

        TutorialFlag status = TutorialController.GetInProgressFlag();

        // The loading indicator is disposed once the request has returned, whether or not it
        // failed.
        var disposable = CommonUI.ShowLoadingIndicator(false);

        // 戦闘が 勝利 で終了したことをAPIに送信
        var endBattle = CallEndBattle(questInfo.QuestId,
                                      questInfo.AreaManagedId,
                                      questInfo.AreaType,
                                      context).ToLazyTask();
        yield return endBattle.Start();

        if (null != disposable)
        {
            disposable.Dispose();
        }

        if (null != endBattle.Exception)
        {
            FreeObjects();
            SceneManager.ErrorHandler(endBattle.Exception);
            yield break;
        }

        var response = endBattle.Result;
        // Applies the results to PlayerData and keeps the pre-update snapshot for the result
        // screens.
        TmpPlayerData resources = UpdatePlayerStatus(response);

        // チュートリアルのバトルを終えた(報酬画面はその次のエピローグの段階で開く)
        if (status == TutorialFlag.BattleQuest1 || status == TutorialFlag.BattleQuest2)
        {
            // Finishing a tutorial battle is reported to the server before the results are shown.
            var flagSender = TutorialController.SendFinishFlag(status).ToLazyTask();
            yield return flagSender.Start();
            if (null != flagSender.Exception)
            {
                FreeObjects();
                SceneManager.ErrorHandler(flagSender.Exception);
                yield break;
            }
        }
        // 結果画面は Context の EndBattleResult を読む
        mContextResult.EndBattleResult = response;

        // 結果画面のアイコン、カードは所持カードID、アイテムはアイテムIDをキーに格納
        Dictionary<int, Texture2D> textures1 = new Dictionary<int, Texture2D>();
        // Icons of dropped cards are keyed by owned card id and icons of dropped items by item id;
        // all are loaded in one batch before any result screen opens.
        Dictionary<int, Texture2D> textures2 = new Dictionary<int, Texture2D>();
        using (AssetLoader al = new AssetLoader())
        {
            var dropCards = response.result_drop_card_list;
            var dropItems = response.result_drop_item_list;
            foreach (var pair in dropCards)
            {
                al.Add<Texture2D>(MasterData.GetCard(pair.Value.mt_card_id).GetIconPath());
            }
            foreach (var pair in dropItems)
            {
                al.Add<Texture2D>(MasterData.GetItem(pair.Value.drop_item_id).GetIconPath());
            }
            al.Load();
            while (!al.isDone)
            {
                yield return null;
            }
            foreach (var pair in dropCards)
            {
                var c = pair.Value;
                textures1[c.card_id] = al.Get<Texture2D>(MasterData.GetCard(c.mt_card_id).GetIconPath()) as Texture2D;
            }
            foreach (var pair in dropItems)
            {
                var i = pair.Value;
                textures2[i.drop_item_id] = al.Get<Texture2D>(MasterData.GetItem(i.drop_item_id).GetIconPath()) as Texture2D;
            }
        }

        // 戦友の絆が2部以上の時に表示
        // FreeObjects が Context のサポーターを破棄するので先に取っておく
        var supporter = mContextResult.SupporterStatus;

        // The field enemy is cleared before FreeObjects so no enemy object is left on the result
        // screens.
        ClearFieldEnemyInfo();
        if (null != mFieldEnemy)
        {
            Destroy(mFieldEnemy.Controller.gameObject);
            mFieldEnemy.Controller = null;
            DeleteAllEnemyIcon();
            mEnemyPositionIcon.Clear();
        }
        FreeObjects();
        mGroundAnimator.speed = 0;

        // Event battles show one reward screen; other battles show the exp screen and then the
        // reward screen.
        if (StageInfo.BattleType.EVENT == mContextResult.StageInfo.Type)
        {
            mBattleRewardScreen.Open(resources, textures1, textures2);
            while (!mBattleRewardScreen.IsDone)
            {
                yield return null;
            }
        }
        else
        {
            mResultCompRewardInfo = response.result_comp_reward_info;

            mQuestResultScreen.Open(resources, response.result_support_info.total_card_exp);
            while (!mQuestResultScreen.IsDone)
            {
                yield return null;
            }
            mQuestResultScreen.Close();

            mQuestRewardScreen.Open(resources, textures1, textures2);
            while (!mQuestRewardScreen.IsDone)
            {
                yield return null;
            }

            // 更新処理を止めてダイアログが終了するのを待つ
            var old = Time.timeScale;
            // Time is stopped so the battle no longer advances while the dialogs and scene change
            // follow.
            Time.timeScale = 0;
            yield return null;
        }
        #endregion

        #region ダイアログ表示

        switch (TutorialController.GetInProgressFlag())
        {
            case TutorialFlag.BattleQuest1:
                break;
            case TutorialFlag.BattleQuest2:
                break;
            default:
                if (StageInfo.BattleType.EVENT != mContextResult.StageInfo.Type)
                {
                    mQuestRewardScreen.Close();
                }
                break;
        }

        // The invite dialog appears only when a supporter joined whose CardId parses to a number
        // above 1.
        if (null != supporter && 1 < int.Parse(supporter.CardId))
        {
            var support = response.result_support_info;

            using (UniRx.AsyncSubject<InviteFriendDialog> open = new UniRx.AsyncSubject<InviteFriendDialog>())
            {
                int supportPoint = support.support_point;

                var dialogObject
                    = NGUITools.AddChild(mUIRootPanel.gameObject, InviteFriendDialogPrefab);
                var dialog = dialogObject.GetComponent<InviteFriendDialog>();
                dialog.DrawSupporterStatus(supporter, null, supportPoint, support.total_card_exp);

                // ダイアログは閉じると破棄される
                using (System.IDisposable subscription = Observable.EveryUpdate().Where(_ => null == dialog)
                    .Take(1)
                    .Subscribe((_) =>
                    {
                        // The dialog destroys itself when closed, so the subject completes on the
                        // first frame its reference compares equal to null.
                        open.OnNext(dialog);
                        UnityEngine.Object.Destroy(dialogObject.gameObject);
                        open.OnCompleted();
                    }))
                {
                    // Waits frame by frame until the dialog's close completes the subject.
                    while (!open.IsCompleted)
                    {
                        yield return null;
                    }
                }

                open.Dispose();
            }
        }

        if (StageInfo.BattleType.EVENT != mContextResult.StageInfo.Type)
        {
            mQuestRewardScreen.Close();
        }
        #endregion

        #region 画面遷移
        // Scene change errors free objects and go to the global error handler.
        var task2 = Observable.FromCoroutine(() => GotoNextscene()).ToLazyTask();
        yield return task2.Start();
        if (null != task2.Exception)
        {
            FreeObjects();
            SceneManager.ErrorHandler(task2.Exception);
            yield break;
        }
        #endregion

        yield break;
    }

    /// <summary>
    /// Runs the menu coroutine unless the battle has not started or has ended; choosing retire
    /// leads to the retire confirmation.
    /// </summary>
    protected void OnMenu()
    {
        if (GameState.NOP != GameStatus &&
            GameState.WAIT != GameStatus)
        {
            Observable.FromCoroutine(mMenuScreen.Run).Subscribe(_ =>
            {
                if (MenuScreen.ReturnCode.RETIRE == mMenuScreen.Code)
                {
                    Lose();
                }
            });
        }
    }

    /// <summary>
    /// Sets bit 0 of MaskUI, which disables Colliders[0] and blocks both menu paths, and resets the
    /// button's visual state.
    /// </summary>
    protected void LockMenuButton()
    {
        MaskUI |= 1u;
        MenuButton.state = UIButtonColor.State.Normal;
    }

    /// <summary>
    /// Opens the retire confirmation. OK starts LoseImpl, cancel reopens the menu; once LoseImpl
    /// has started, mIsLockDialog prevents another dialog.
    /// </summary>
    protected void Lose()
    {
         if (!mIsLockDialog)
         {
             var isPushOk = false;
             var dialog = CommonUI.OpenDialog(MessageDialogPrefab,
                 () =>
                 {
                     mIsViewContinueDialog = false;
                     if (isPushOk)
                     {
                         StartLoseCoroutine();
                     }
                     else
                     {
                         InitMenuScreen();
                     }
                 }, false).GetComponent<MessageDialog>();
             var stageInfo = mContextResult.StageInfo;
             var gradePoint = stageInfo.LoseGradePoint;
             // A negative LoseGradePoint adds the grade points that will be lost to the message.
             if(0 > gradePoint)
             {
                dialog.SetMessage("リタイアしますか？",
                                String.Format("このバトルで取得した経験値、ゴールド、\n" +
                                "アイテムは入手できなくなります。\n" +
                                "また、リタイアにより階級ポイント[ff0000]{0}[-]を\n" +
                                "失います。\n\n" +
                                "本当にリタイアしますか？", System.Math.Abs(gradePoint)));
             }
             else
             {
                dialog.SetMessage("リタイアしますか？",
                                "このバトルで取得した経験値、ゴールド、\n" +
                                "アイテムは入手できなくなります。\n\n" +
                                "本当にリタイアしますか？");
             }
             dialog.AddButton("キャンセル",
                 () => { dialog.Close(); isPushOk = false; }, "red");
             dialog.AddButton("OK",
                 () => { dialog.Close(); isPushOk = true; }, "bule");
         }
     }

    protected void StartLoseCoroutine()
    {
        StartCoroutine(LoseImpl());
    }

    /// <summary>
    /// Reopens the menu after cancel unless the battle has already ended.
    /// </summary>
    protected void InitMenuScreen()
    {
        if (GameState.NOP != GameStatus) // バグ対策
        {
            OnMenu();
        }
    }

    /// <summary>
    /// Retires the battle on the server, shows the points lost and changes scene. Objects are
    /// destroyed before the call, so a failed call ends in the error handler.
    /// </summary>
    protected System.Collections.IEnumerator LoseImpl()
    {
        using (CommonUI.ShowLoadingIndicator(false))
        {
            mIsLockDialog = true;
            UnInitializeBattle();

            var retireBattle = CallRetireBattle().ToLazyTask();
            yield return retireBattle.Start();

            if (null != retireBattle.Exception)
            {
                FreeObjects();
                SceneManager.ErrorHandler(retireBattle.Exception);
                yield break;
            }
        }
        DeleteAllEnemyIcon();

        var stageInfo = mContextResult.StageInfo;
        int defencePoint = stageInfo.LoseRankingPoint;
        int gradePoint = stageInfo.LoseGradePoint;
        // A negative defence point shows both losses; otherwise a negative grade point shows only
        // that one. Each dialog is waited for until it is disabled.
        if (defencePoint < 0)
        {
            var dialog
                = CommonUI.OpenDialog(
                    MessageDialogPrefab,
                    null, true).GetComponent<MessageDialog>();
            dialog.SetMessage(string.Empty,
                string.Format(
                "バトルに敗北したため下記ポイントを失いました。\r\n\r\n" +
                "防衛ポイント\u3000[FF0000]{0}pt[-]\r\n" +
                "階級ポイント\u3000[FF0000]{1}pt[-]", Math.Abs(defencePoint), Math.Abs(gradePoint)));
            dialog.AddButton("next",
                ()=>{ dialog.Close(); }, "bule");
            while(dialog.enabled)
            {
                yield return null;
            }
        }
        else if(gradePoint < 0)
        {
            var dialog
                = CommonUI.OpenDialog(
                    MessageDialogPrefab,
                    null, true).GetComponent<MessageDialog>();
            dialog.SetMessage(string.Empty,
                string.Format(
                    "バトルに敗北したため下記ポイントを失いました。\r\n\r\n" +
                    "階級ポイント\u3000[FF0000]{0}pt[-]", Math.Abs(gradePoint)));
            dialog.AddButton("next",
                () => { dialog.Close(); }, "bule");
            while (dialog.enabled)
            {
                yield return null;
            }
        }

        var changeScene = Observable.FromCoroutine(() => GotoNextscene()).ToLazyTask();
        yield return changeScene.Start();
        if (null != changeScene.Exception)
        {
            FreeObjects();
            SceneManager.ErrorHandler(changeScene.Exception);
        }
    }

    /// <summary>
    /// Bit i of mMaskUI controls Colliders[i]: a set bit disables it. With a mask of 0b101,
    /// Colliders[0] and Colliders[2] are disabled and the rest enabled; empty slots are skipped.
    /// </summary>
    protected void UpdateUiMask()
    {
        uint maskUi = mMaskUI;

        Collider[] colliders = Colliders;
        for (int i = 0, __i = colliders.Length ; i < __i ; i++)
        {
            if (null != colliders[i])
                colliders[i].enabled = (0u == (maskUi & 0x1u));
            maskUi >>= 1;
        }
    }

    /// <summary>
    /// スピードボタンのアップデート
    /// </summary>
    protected void UpdateSpeedButton()
    {
        // Only the button whose index equals the current RunSpeed value stays active.
        for (int i = 0, __i = SpeedButton.Length ; i < __i ; i++)
        {
            SpeedButton[i].SetActive((int)mSpeed == i);
        }
    }

    /// <summary>
    /// アタックアニメーションイベント(attack)
    /// </summary>
    /// <param name="go"></param>
    public void PlayerAnimationEvent(GameObject go, string message)
    {
        // 攻撃されてるプレイヤー
        int attackedTargetId = -1;
        {
            // Finds which roster character sent the event; events from objects without a
            // PlayerObject leave the id at -1.
            var character = go.GetComponent<Battle.Main.PlayerObject>();
            if (null != character)
            {
                attackedTargetId = character.PlayerStatus.ListId;
            }
        }

        switch (message)
        {
            case "AttackHit":
                if (-1 != attackedTargetId)
                {
                    var player = mPlayerStatusList[attackedTargetId];
                    if (null != player && null != mFieldEnemy &&
                        GameState.ON_GAME == mGameState)
                    {
                        string name = string.Empty;
                        // In a skill chain every hit uses the chain attack, and the first hit
                        // alone starts MoveBreak and its effects.
                        if (mIsSkillChainAttacking)
                        {
                            (player.Controller as PlayerObject).Attack(player.ListId, true);
                            SoundManager.Play(SoundID.SE_0049, false, 2);
                            if (true == mIsExecResetMovePoint)
                            {
                                mIsExecResetMovePoint = false;
                                StartCoroutine(MoveBreak());
                                ChargeGaugeAnimator.SetTrigger("Damage");
                                ScreenEffectAnimator.SetTrigger("UnisonAttackFont");
                            }
                        }
                        else
                        {
                            // A normal hit's sound follows attribute compatibility: 2 strong, 0
                            // weak, otherwise medium.
                            if (2 == player.AttackAttrCompatibility)
                            {
                                name = SoundID.SE_0048;
                            }
                            else if (0 == player.AttackAttrCompatibility)
                            {
                                name = SoundID.SE_0050;
                            }
                            else
                            {
                                name = SoundID.SE_0049;
                            }

                            (player.Controller as PlayerObject).Attack(player.ListId, false);
                            SoundManager.Play(name, true, 2);
                        }
                    }
                }
                // OnAttack is called for every AttackHit event, even when the hit itself was
                // skipped.
                if (null != OnAttack)
                {
                    OnAttack.Invoke();
                }
                break;
            case "SpecialAttackHit":
                SoundManager.Play(SoundID.SE_0051, false, 2);
                PlayerSpecialAttackEffect.SetTrigger("DamageEffect");
                break;
        }
    }

    /// <summary>
    /// ユニゾンカットインアニメーションイベント(cutin)
    /// </summary>
    /// <param name="go"></param>
    public void UnisonCutinAnimationEvent(GameObject go, string message)
    {
        // A numeric message is a player Id: a sound plays if that character is on the field, and
        // when several share the Id the last one is used.
        int id = -1;
        if (int.TryParse(message, out id))
        {
            var enumCharacter = mPlayerStatusList
                .Where(p => p.Id == id);
            if (0 < enumCharacter.Count())
            {
                int playerId = enumCharacter.Last().ListId;
                if (mPlayerStatusList[playerId].IsOnField)
                {
                    SoundManager.Play(SoundID.SE_0041, false, 2);
                }
            }
        }
        else if (message == "PlayVoice")
        {
            // "PlayVoice" plays the unison voice of each field player that has one.
            mFieldPlayers.Select(p => p.VoiceUnisonClip).Where(clip => null != clip).ToList()
                .ForEach(clip =>
                {
                    SoundManager.Play(clip, false, 2);
                });
        }
    }

    /// <summary>
    /// 前進と接近アニメーションイベント(start)
    /// </summary>
    public void GroundAnimationEvent(GameObject go, string message)
    {
        switch (message)
        {
            case "ReverseMid":

                // The first ReverseMid only arms the flag; the second moves to ENEMY_SORTIE and
                // disarms it.
                if (mReverseScrollSkip)
                {
                    mGameState = GameState.ENEMY_SORTIE;
                    mReverseScrollSkip = false;
                }
                else
                {
                    mReverseScrollSkip = true;
                }

                break;

            case "ReverseLoop":

                // Ends the backward scroll: ground stops and players wait. With no field players
                // the round starts at once, because the ENEMY_SORTIE check needs at least one
                // player.
                if (GameState.ENEMY_SORTIE == mGameState)
                {
                    PlayVoice(mFieldEnemy.VoiceClip);

                    this.mGround.SetScrollSpeed(0.0f, false);
                    var players = mFieldPlayers;
                    players.ForEach(p =>
                    {
                        p.Controller.FourceChangeState((int)PlayerObject.BattleStatus.WAIT);
                    });
                    if (0 == UniLinq.Enumerable.Count(players))
                    {
                        mGameState = GameState.ROUND_START;
                        mIsMovingReverse = false;
                    }

                    this.mGround.SetScrollSpeed(0.0f, false);
                }
                break;
        }
    }

    /// <summary>
    /// 宝箱を開けるアニメーションイベント(dropitem)
    /// </summary>
    protected void ItemDropAnimationEvent(GameObject go, string message)
    {
        var saveInfo = mSaveInfos;
        switch (message)
        {
            case "BoxIn":
                // Ranks 1 to 4 count one drop in DropItem at rank minus one; other ranks count
                // nothing.
                int rare = mEnemyDropItemRank;
                if (1 <= rare && rare <= 4)
                {
                    rare--;
                    saveInfo.DropItem[rare]++;
                }
                break;
        }
    }

    /// <summary>
    /// 敵攻撃アニメーションイベント(attack or movattack)
    /// </summary>
    /// <param name="go"></param>
    /// <param name="message"></param>
    protected void EnemyAnimationEvent(GameObject go, string message)
    {
        var saveInfo = mSaveInfos;
        switch (message)
        {
            // Starts the enemy's move: the ground scrolls and the enemy covers the move distance
            // in 1.75 seconds, so 70 units move at 40 per second. The target is capped at the way
            // length.
            case "MoveStart":
                mGround.SetScrollSpeed(40.0f, true);
                mIsEnemyMoveScroll = true;
                mEnemyMoveSpeed = mDecreasedMoveDistance / 1.75f;
                mMovePositionResult = (int)saveInfo.StageCurrentPostion + mDecreasedMoveDistance;
                mAnimStartTime = Time.time;
                var players = mFieldPlayers;
                if (mMovePositionResult > mStageWayLength)
                {
                    mMovePositionResult = (int)mStageWayLength;
                }

                // The sound follows the number of field players: one, two to four, or five; other
                // counts play none.
                if (players.Count() == 1)
                {
                    SoundManager.Play(SoundID.SE_0045, false, 2);
                }
                else if (2 <= players.Count() && players.Count() <= 4)
                {
                    SoundManager.Play(SoundID.SE_0046, false, 2);
                }
                else if (players.Count() == 5)
                {
                    SoundManager.Play(SoundID.SE_0047, false, 2);
                }
                break;
            case "MoveEnd":
                mGround.SetScrollSpeed(0.0f, true);
                mIsEnemyMoveScroll = false;
                mFieldEnemy.MovePoint = 0.0f;
                // Commits the move target as the stage position; with bit 4 of MaskFunction a
                // target at the way length is held one unit short.
                if (0u == (MaskFunction & 4u) || mMovePositionResult < mStageWayLength)
                {
                    saveInfo.StageCurrentPostion = mMovePositionResult;
                }
                else
                {
                    saveInfo.StageCurrentPostion = mMovePositionResult - 1;
                }
                if (null != OnEnemyMove)
                {
                    OnEnemyMove();
                }
                break;
            // The enemy has finished arriving, so the round start logo begins.
            case "SortieEnd":
                mGround.SetScrollSpeed(0f, true);
                PlayVoice(mFieldEnemy.VoiceClip);
                mGameState = GameState.ROUND_START;
                break;
            case "Landing":
                SoundManager.Play(SoundID.SE_0024, false, 2);
                break;
            case "Dead":
                {
                    // Ranks 1 to 4 start the chest animation for that rank; the drop itself is
                    // counted at its BoxIn event. The front enemy icon is hidden either way.
                    int rare = mEnemyDropItemRank;
                    if (1 <= rare && rare <= 4)
                    {
                        rare--;
                        ItemDropEffectAnimator.SetTrigger(mItemDropAnimatorTrigger[rare]);
                        SoundManager.Play(SoundID.SE_0052, false, 2);
                    }
                }
                ((mEnemyPositionIcon[0].GetComponent<EnemyPositionIcon>()).GetComponent<UISprite>()).enabled = false;
                break;
            case "EndSlow":
                // Ends the boss-dead slow motion and restores the chosen time scale.
                if (mIsBossDeadSlow)
                {
                    mIsBossDeadSlow = false;
                    Time.timeScale = mTimeScale;
                }
                break;
            // A normal attack hit and a running attack hit both go to PlayerDamage, which only the
            // normal one calls Attack for.
            case "AttackHit":
                PlayerDamage();
                break;
            case "RunAttackHit":
                PlayerDamage(true);
                break;
            case "ChargeAttackStart":
                if (null != mFieldEnemy)
                {
                    var component = (mFieldEnemy.Controller as EnemyObject);
                    component.PlayAttackStartSound();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 戦闘時に選択したパーティボイスの再生
    /// </summary>
    public void PlayVoice(AudioClip clip)
    {
        // Null clips are skipped, since not every character has every voice.
        if (null != clip)
        {
            SoundManager.Play(clip, true, 1);
        }
    }

    /// <summary>
    /// The last enemy of a boss stage gets the boss track; every other round gets the normal track.
    /// </summary>
    protected void PlayBgm()
    {
        var context = mContextResult;
        var saveInfos = mSaveInfos;
        if (context.StageInfo.IsBossStage &&
            context.StageInfo.IsBossStage &&
            saveInfos.CurrentEnemyIndex == mEnemyStatusList.Count - 1)
        {
            SoundManager.Play(SoundID.BGM_0006, false, 2);
        }
        else
        {
            SoundManager.Play(SoundID.BGM_0005, false, 2);
        }
    }

    /// <summary>
    /// Stops both battle tracks, whichever is playing.
    /// </summary>
    protected void StopBgm()
    {
        SoundManager.Stop(SoundID.BGM_0005);
        SoundManager.Stop(SoundID.BGM_0006);
    }

    /// <summary>
    /// Plays one of the given sound ids at random; at least one id is needed.
    /// </summary>
    protected void PlayVoiceRandom(params string[] key)
    {
        SoundManager.Play(key[UnityEngine.Random.Range(0, key.Length)], false, 2);
    }

    /// <summary>
    /// Plays one random clip; an empty array plays nothing.
    /// </summary>
    protected void PlayVoiceRandom(AudioClip[] clip)
    {
        if (0 < clip.Length)
        {
            int index = UnityEngine.Random.Range(0, clip.Length);
            SoundManager.Play(clip[index], false, 2);
        }
    }

    /// <summary>
    /// チュートリアルパート;プロローグ部分なら真
    /// </summary>
    public static bool IsTutorialPrologueState()
    {
        var status = TutorialController.GetInProgressFlag();
        var result = (status == TutorialFlag.PrologueQuest1 || status == TutorialFlag.PrologueQuest2);
        return result;
    }

    /// <summary>
    /// チュートリアルパート;エピローグ部分なら真
    /// </summary>
    public static bool IsTutorialEpilogueState()
    {
        var status = TutorialController.GetInProgressFlag();
        var result = (status == TutorialFlag.EpilogueQuest1 || status == TutorialFlag.EpilogueQuest2);
        return result;
    }

    /// <summary>
    /// チュートリアル;戦闘クエスト部分をクリア
    /// </summary>
    public static bool IsPassedBattleTutorial()
    {
        // Relies on the numeric order of TutorialFlag: any flag after EpilogueQuest2 counts as
        // past the battle tutorial.
        ulong flag = (ulong)TutorialController.GetInProgressFlag();
        bool result = flag > (ulong)TutorialFlag.EpilogueQuest2;
        return result;
    }
	
	#region API呼び出しメソッド
	/// <summary>
	/// 戦闘開始 API呼び出し
	/// </summary>
	/// <param name="questId">クエストID</param>
	/// <param name="itemList">使用アイテムリスト</param>
	/// <returns></returns>
	public static UniRx.IObservable<WebAPI.Gen.BeginBattle.BeginBattleResponse> CallBeginBattle(
    	int questId, int areaManagedId, int areaType, int defenseStatus, int partyId, int supporterId, Dictionary<int, int> itemList)
	{
		// Sends the request at once; the returned observable yields its response.
		var bb = new WebAPI.Gen.BeginBattle(questId, areaManagedId, areaType, defenseStatus, partyId, supporterId, itemList);
		bb.Call();
		return bb.ToObservable().Select(r => r);
	}

    /// <summary>
    /// 戦闘中に途中保存していたデータを取得
    /// </summary>
    public static UniRx.IObservable<WebAPI.Gen.BeginBattle.BeginBattleResponse> CallGetTmpBattle()
    {
        // Fetches an interrupted battle from the server and converts it into a BeginBattleResponse
        // so the same loading code can use it.
        var api = new WebAPI.Gen.GetTmpBattle();
        api.Call();
        return api.ToObservable().Select(r =>
        {
            // 型が違うので、型を合わせるために一度Pack/Unpackしています。
            var packer = new MsgPack.ObjectPacker();
            // The MsgPack round trip copies fields with matching names into the other type.
            var ret = packer.Unpack<WebAPI.Gen.BeginBattle.BeginBattleResponse>(packer.Pack(r));

            // The nested enemy, attack and item tables are rebuilt entry by entry, each entry
            // converted through the same round trip.
            ret.enemy_info = new WebAPI.GenAPI<WebAPI.Gen.BeginBattle.BeginBattleResponse>.HashResponse<WebAPI.Gen.BeginBattle
            .BeginBattleResponse.EnemyInfo>();
            var retEnemy = ret.enemy_info;

            var respEnemyList = api.result.enemy_info;
            foreach (var respEnemy in respEnemyList)
            {
                var respEnemyInfo = respEnemy.Value;
                var retEnemyInfo = packer.Unpack<WebAPI.Gen.BeginBattle.BeginBattleResponse.EnemyInfo>(packer.Pack(respEnemyInfo));
                retEnemyInfo.attack_info = new WebAPI.GenAPI<WebAPI.Gen.BeginBattle.BeginBattleResponse>.HashResponse<WebAPI.Gen.BeginBattle
                    .BeginBattleResponse.AttackInfo>();
                foreach (var respAttackInfo in respEnemyInfo.attack_info)
                {
                    var respAttack = respAttackInfo.Value;
                    var retAttack = packer.Unpack<WebAPI.Gen.BeginBattle.BeginBattleResponse.AttackInfo>(packer.Pack(respAttack));
                    retEnemyInfo.attack_info.Add(respAttackInfo.Key, retAttack);
                }

                retEnemyInfo.move_attack_info = packer.Unpack<WebAPI.Gen.BeginBattle.BeginBattleResponse.MoveAttackInfo>(
                    packer.Pack(respEnemyInfo.move_attack_info));

                retEnemy.Add(respEnemy.Key, retEnemyInfo);
            }

            var respItemList = api.result.use_item_info;
            foreach (var respItem in respItemList)
            {
                var retItem = packer.Unpack<WebAPI.Gen.BeginBattle.BeginBattleResponse.UseItemInfo>(packer.Pack(respItem.Value));
                ret.use_item_info.Add(respItem.Key, retItem);
            }

            // The recovery time is copied directly from the original response.
            ret.player_info.recovery_time = api.result.player_info.recovery_time;

            return ret;
        });
    }
	
	/// <summary>
	/// 戦闘終了 API呼び出し
	/// </summary>
	/// <param name="questId">クエストID</param>
	/// <param name="areaManagedId">エリア管理ID</param>
	/// <param name="areaType">エリアタイプ</param>
	/// <param name="context">戦闘結果</param>
	/// <returns></returns>
	public static UniRx.IObservable<
        WebAPI.Gen.EndBattle.EndBattleResponse> CallEndBattle(
			int questId, int areaManagedId, int areaType, BattleMainSceneContext.ContextResult context)
	{
		// Reads Instance, so the battle scene must still exist when this is called.
		var saveInfos = context.SaveInfos;
		var itemList = new Dictionary<int, int>();

		// Defeated enemies are listed with keys from 1 and their enemy ids as values.
		for (int index = 0; index < saveInfos.CurrentEnemyIndex; index++)
		{
		    itemList.Add(index + 1, Instance.EnemyStatusList[index].Id);
		}
		// Sends the final position rounded to an int and the elapsed battle time in whole seconds
		// since StartTime.
		var eb = new WebAPI.Gen.EndBattle(questId, areaManagedId, areaType,
		                                  (int)Math.Round(saveInfos.StageCurrentPostion),
		                                  (int)(Time.time - saveInfos.StartTime),
		                                  saveInfos.MaxDamage,
                                          saveInfos.UseSummonPoints,
                                          (int)saveInfos.SkillChainCount,
		                                  0,
		                                  saveInfos.PartyId,
                                          saveInfos.MemberId[0],
		                                  saveInfos.MemberId[1],
		                                  saveInfos.MemberId[2],
		                                  saveInfos.MemberId[3],
		                                  saveInfos.MemberId[4],
		                                  itemList);
		eb.checkCrossDateLine = false;
		eb.Call();
		return eb.ToObservable().Select(r => r);
	}

	/// <summary>
	/// 戦闘リタイア API呼び出し
	/// </summary>
	/// <returns></returns>
	public static UniRx.IObservable<WebAPI.Gen.RetireBattle.RetireBattleResponse> CallRetireBattle()
	{
		// Sends the retire request at once; the returned observable yields its response.
		var rb = new WebAPI.Gen.RetireBattle();
		rb.Call();
		return rb.ToObservable().Select(r => r);
	}

    /// <summary>
    /// 石交換 API呼び出し
    /// </summary>
    /// <returns></returns>
    public static UniRx.IObservable<WebAPI.Gen.ExchangeStone.ExchangeStoneResponse> CallExchangeStone(int type, int count)
    {
        // Sends the stone exchange at once with the given type and count.
        var es = new WebAPI.Gen.ExchangeStone(type, count);
        es.Call();
        return es.ToObservable().Select(r => r);
    }
	#endregion

    /// <summary>
    /// Values index ATTR_TO_DAMAGE_EFFECT_NAME, mEnemyAttributeEffectTrigger and the rows and
    /// results of ATTR_BUFF_TBL; NONE is the one value with no aura.
    /// </summary>
    public enum CharaAttribute
    {
        FIRE = 0,
        WATER = 1,
        TREE = 2,
        LITE = 3,
        DARKNESS = 4,
        NONE = 5,
    }

    /// <summary>
    /// Race values compared by the leader skill conditions and the special skill target filters.
    /// </summary>
    public enum CharaRace
    {
        VAMPIRE = 0,
        JOHN = 1,
        HUMAN = 2,
        DEMON = 3,
    }

    /// <summary>
    /// Type values tested by the position conditions of CheckLeaderSkillCond.
    /// </summary>
    public enum CharaType
    {
        SIDE = 0,
        FRONT = 1,
        BEHIND = 2,
        NONE = 3,
    }

    /// <summary>
    /// PlayerStatus.Status（PlayerObject.BattleStatus の値）の別名、撤退の状態はないので不明と同じ
    /// </summary>
    public enum CharacterState
    {
        /// <summary>
        /// Both names are aliases for PlayerObject.BattleStatus values so they can be compared with
        /// PlayerStatus.Status.
        /// </summary>
        PERMANENT_DEATH = (int)PlayerObject.BattleStatus.DEAD,
        ESCAPE = (int)PlayerObject.BattleStatus.UNKNOWN,
    }

    /// <summary>
    /// Rank values start at 0, one below the drop rank values 1 to 4 used by the drop handlers.
    /// </summary>
    public enum DrapItemRank
    {
        N = 0,
        R = 1,
        SR = 2,
        SSR = 3,
    }

    /// <summary>
    /// Usual flow: WAIT, then ENEMY_SORTIE, ROUND_START and ON_GAME for each enemy, with
    /// BOSS_SORTIE before the last boss; WIN or LOSE run once and switch to NOP, and CONTINUE
    /// returns to ON_GAME.
    /// </summary>
    public enum GameState
    {
        NOP = 0,
        WAIT = 1,
        ENEMY_SORTIE = 2,
        BOSS_SORTIE = 3,
        ROUND_START = 4,
        CONTINUE = 5,
        ON_GAME = 6,
        WIN = 7,
        LOSE = 8,
    }

    /// <summary>
    /// Values of LeaderSkill.Effect; the code acts on HP_UP, RECOVER_UP, ENEMY_MOVE_DECRESE,
    /// RESIST_UP and BREAK_RATE_UP.
    /// </summary>
    public enum LeaderSkillEffect
    {
        HP_UP = 0,
        ATTACK_UP = 1,
        DEFFENSE_UP = 2,
        RECOVER_UP = 3,
        UNISON_UP = 4,
        AGILITY_UP = 5,
        ENEMY_MOVE_DECRESE = 6,
        EXP_UP = 7,
        GOLD_UP = 8,
        VITALITY_UP = 9,
        SORTIE_COST_DOWN = 10,
        RESIST_UP = 11,
        BREAK_RATE_UP = 12,
    }

    /// <summary>
    /// Values are indexes into mFieldInfo and the standing position list; MAX is the number of
    /// places.
    /// </summary>
    public enum PositionName
    {
        BEHIND_1 = 0,
        SIDE_1 = 1,
        FRONT_2 = 2,
        FRONT_1 = 3,
        SIDE_2 = 4,
        BEHIND_2 = 5,
        MAX = 6,
    }

    /// <summary>
    /// Values index the TIME_SCALE table in SetSpeed and the SpeedButton array.
    /// </summary>
    public enum RunSpeed
    {
        VERY_SLOW = 0,
        NORMAL = 1,
        FAST = 2,
        VERY_FAST = 3,
        ULTRA_FAST = 4,
    }
}
