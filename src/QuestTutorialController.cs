/*
 * Runs the quest screen's step-by-step tutorial, one step per visit, choosing the step from the
 * tutorial flags that are not yet finished. SetUp must run before Init: it picks the first
 * unfinished step in a fixed order and, for the first four steps, locks the screen by disabling
 * every BoxCollider under the scene root, the scroll wheel and the footer buttons. Init then
 * starts the coroutine for the chosen step. Each coroutine shows its navigation messages and then
 * waits on the shared mIsDone flag. Other code sets that flag through SetNextEvent or
 * SetSupportBannerCollider, and each such call moves the coroutine one wait forward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UniRx;

public class QuestTutorialController : MonoBehaviour
{
	[SerializeField] QuestScrollWheel ScrollWheel = null ;
	[SerializeField] Collider Sortie = null ;
	[SerializeField] QuestScene Scene = null ;
	[SerializeField] Collider StoryCollider = null ;
	[SerializeField] Vector3 GashaPosition = new Vector3( 44 , -470 , 0 ) ;
	[SerializeField] Vector3 AreaBannerPosition = new Vector3( -260 , -200 , 0 ) ;
	[SerializeField] Vector3 DetailBannerPosition = new Vector3( -16 , 152 , 0 ) ;
	[SerializeField] Vector3 SupportBannerPosition = new Vector3( -16 , 292 , 0 ) ;
	[SerializeField] Vector3 SortiePosition = new Vector3( -16 , -313 , 0 ) ;

	/// <summary>
	/// A one-shot signal that the running coroutine polls once per frame. Each wait sets it to
	/// false and then loops until SetNextEvent sets it true, so a signal that arrives before that
	/// reset is overwritten.
	/// </summary>
	bool mIsDone = false ;
	TutorialFlag mTutorialFlag ;
	/// <summary>
	/// Becomes true only when Init matched one of the five steps and started its coroutine.
	/// </summary>
	bool mIsInit = false ;

	public TutorialFlag tutorialFlag { get{ return mTutorialFlag ; } }
	public bool isInit { get{ return mIsInit ; } }

	public void SetUp()
	{
		// The checks run in order and the first unfinished flag wins. For example, if SelectQuest1
		// is finished but NavigateGasha is not, the NavigateGasha step is chosen and no later flag
		// is looked at.
		if( !TutorialController.IsFinished( TutorialFlag.SelectQuest1 ) )
		{
			SetInvalidCollider() ;
			mTutorialFlag = TutorialFlag.SelectQuest1 ;

		}
		else if( !TutorialController.IsFinished( TutorialFlag.NavigateGasha ) )
		{
			SetInvalidCollider() ;
			mTutorialFlag = TutorialFlag.NavigateGasha ;

		}
		else if( !TutorialController.IsFinished( TutorialFlag.SelectQuest2 ) )
		{
			SetInvalidCollider() ;
			mTutorialFlag = TutorialFlag.SelectQuest2 ;

		}
		else if( !TutorialController.IsFinished( TutorialFlag.NavigateMedalGasha ) )
		{
			SetInvalidCollider() ;
			mTutorialFlag = TutorialFlag.NavigateMedalGasha ;

		}
		else if( !TutorialController.IsFinished( TutorialFlag.SlideshowDefense ) )
		{
			// The defense slideshow is chosen only when vampire_call_flg is 1. If the flag is not
			// 1, or if every step is finished, mTutorialFlag is not assigned here. Unlike the
			// other steps, this one locks the colliders later, in Init.
			if( Scene.context.userAreaListResponse.vampire_call_flg == 1 )
			{
				mTutorialFlag = TutorialFlag.SlideshowDefense ;
			}
		}
	}

	public void Init()
	{
		// Any other flag value matches no case, so no coroutine starts and mIsInit stays false.
		switch( mTutorialFlag )
		{
		case TutorialFlag.SelectQuest1 :
			mIsInit = true ;
			StartCoroutine( StartQuest1Tutorial() ) ;
			break ;

		case TutorialFlag.NavigateGasha :
			mIsInit = true ;
			StartCoroutine( StartNavigateGasha() ) ;
			break ;

		case TutorialFlag.SelectQuest2 :
			mIsInit = true ;
			StartCoroutine( StartQuest2Tutorial() ) ;
			break ;

		case TutorialFlag.NavigateMedalGasha :
			mIsInit = true ;
			StartCoroutine( StartNavigateMedalGasha() ) ;
			break ;

		case TutorialFlag.SlideshowDefense :
			mIsInit = true ;
			SetInvalidCollider() ;
			StartCoroutine( StartSlideshowDefense() ) ;
			break ;
		}
	}

	public void SetNextEvent()
	{
		mIsDone = true ;
	}

	/// <summary>
	/// Does nothing outside a tutorial step. It disables the Collider on every banner and then
	/// enables the one on activeBanner, so the active banner ends up enabled even when it is also
	/// in the array.
	/// </summary>
	public void SetBannerCollider( GameObject[] banners , GameObject activeBanner )
	{
		if( ! GetIsActive() )
		{
			return ;
		}

		foreach( var banner in banners )
		{
			banner.GetComponent<Collider>().enabled = false ;
		}

		activeBanner.GetComponent<Collider>().enabled = true ;
	}

	/**
	 * ガチャから戻って来て、またサポート選択の時はこちら
	 * ( ものによっては２セットあるからね )
	 */
	public void SetInvalidSupportCollider( Transform root )
	{
		if( ! GetIsActive() )
		{
			return ;
		}

		// Passing true also collects colliders on inactive children.
		Collider[] colliders = root.GetComponentsInChildren<Collider>( true ) ;
		
		foreach( var collider in colliders )
		{
			collider.enabled = false ;
		}
	}
	/**
	 * ガチャから戻って来て、またサポート選択の時はこちら
	 * ( ものによっては２セットあるからね )
	 */
	public void SetSupportBannerCollider( GameObject banner )
	{
		if( ! GetIsActive() )
		{
			return ;
		}

		banner.GetComponent<Collider>().enabled = true ;
		// Enabling the support banner also signals the waiting coroutine. In StartQuest2Tutorial
		// this ends the wait that follows the detail banner.
		SetNextEvent() ;
	}

	/// <summary>
	/// Returns true exactly for the five flags that SetUp can assign.
	/// </summary>
	public bool GetIsActive()
	{
		switch( mTutorialFlag )
		{
		case TutorialFlag.SelectQuest1        :
		case TutorialFlag.NavigateGasha     :
		case TutorialFlag.SelectQuest2        :
		case TutorialFlag.NavigateMedalGasha:
		case TutorialFlag.SlideshowDefense :
			return true ;
		default :
			return false ;
		}
	}

	IEnumerator StartQuest1Tutorial()
	{
		// バナーへの促し
		yield return TutorialNavi.TutorialPhase01_Area1_Select.Show().ToLazyTask().Start() ;
		// The area banner's collider is enabled only while the guide arrow is shown, and disabled
		// again after the tap so it cannot be pressed twice.
		ScrollWheel.areaBannerActive.collider.enabled = true ;
		mIsDone = false ;
		// Disposing the handle at the end of the using block removes the guide arrow once the wait
		// ends.
		using( TutorialController.ShowGuideAllow( AreaBannerPosition ) )
		{
			while( ! mIsDone ) { yield return null ; }			
		}
		ScrollWheel.areaBannerActive.collider.enabled = false ;

		// エリアから戻って来るまで待つ
		mIsDone = false ;
		// A second wait with no guide, which ends on the next SetNextEvent.
		while( ! mIsDone ) { yield return null ; }

		// The flag is reset before the navigation message, so a signal sent while the message is
		// showing already satisfies the next wait.
		mIsDone = false ;

		// フルバナーへの促し
		yield return TutorialNavi.TutorialPhase01_Quest1_Select.Show().ToLazyTask().Start() ;
		using( TutorialController.ShowGuideAllow( DetailBannerPosition ) )
		{
			while( ! mIsDone ) { yield return null ; }			
		}

		// 出撃ボタンにおす
		Sortie.enabled = true ;
		mIsDone = false ;
		using( TutorialController.ShowGuideAllow( SortiePosition ) )
		{
			while( ! mIsDone ) {yield return null ;}
		}

		// 終了
		SetFooterButton( true ) ;
	}

	IEnumerator StartNavigateGasha()
	{
		// The gasha button is enabled on its own, ahead of the rest of the footer, so it is the
		// only footer button that works while the guide points at GashaPosition.
		CommonUI.Instance.Footer.GashaButton.enabled = true ;
		yield return TutorialNavi.TutorialPhase03_Reward.Show().ToLazyTask().Start() ;
		yield return TutorialNavi.TutorialPhase03_Gasha01_Intro.Show().ToLazyTask().Start() ;

		mIsDone = false ;
		using( TutorialController.ShowGuideAllow( GashaPosition ) )
		{
			while( ! mIsDone ) { yield return null ; }			
		}

		SetFooterButton( true ) ;
	}

	IEnumerator StartQuest2Tutorial()
	{
		// バナーへの促し
		yield return TutorialNavi.TutorialPhase03_Area2_Select.Show().ToLazyTask().Start() ;
		ScrollWheel.areaBannerActive.collider.enabled = true ;
		mIsDone = false ;
		using( TutorialController.ShowGuideAllow( AreaBannerPosition ) )
		{
			while( ! mIsDone ) { yield return null ; }			
		}
		ScrollWheel.areaBannerActive.collider.enabled = false ;

		// エリアから戻って来るまで待つ
		mIsDone = false ;
		while( ! mIsDone ) { yield return null ; }

		// フルバナーへの促し
		yield return TutorialNavi.TutorialPhase03_Quest2_Select.Show().ToLazyTask().Start() ;
		mIsDone = false ;
		using( TutorialController.ShowGuideAllow( DetailBannerPosition ) )
		{
			while( ! mIsDone ) { yield return null ; }			
		}

		// サポートに戻って来るまで待つ
		mIsDone = false ;
		while( ! mIsDone ) { yield return null ; }

		// サポート選択について促す
		yield return TutorialNavi.TutorialPhase03_Support2_Select.Show().ToLazyTask().Start() ;
		using( TutorialController.ShowGuideAllow( SupportBannerPosition ) )
		{
			// Here the reset happens after the guide arrow is already showing.
			mIsDone = false ;
			while( ! mIsDone ) { yield return null ; }
		}

		// 出撃ボタンにおす
		Sortie.enabled = true ;
		mIsDone = false ;
		using( TutorialController.ShowGuideAllow( SortiePosition ) )
		{
			while( ! mIsDone ) {yield return null ;}
		}

		// 終了
		SetFooterButton( true ) ;
	}

	IEnumerator StartNavigateMedalGasha()
	{
		CommonUI.Instance.Footer.GashaButton.enabled = true ;
		yield return TutorialNavi.TutorialPhase05_Medal01_Intro.Show().ToLazyTask().Start() ;
		yield return TutorialNavi.TutorialPhase05_Medal02.Show().ToLazyTask().Start() ;

		mIsDone = false ;
		using( TutorialController.ShowGuideAllow( GashaPosition ) )
		{
			while( ! mIsDone ) { yield return null ; }			
		}

		SetFooterButton( true ) ;
	}

	/**
	 * 防衛戦の説明
	 */
	IEnumerator StartSlideshowDefense()
	{
		yield return TutorialNavi.DefenseBattleMessage1.Show().ToLazyTask().Start() ;
		yield return TutorialNavi.DefenseBattleMessage2.Show().ToLazyTask().Start() ;
		yield return TutorialNavi.DefenseBattleMessage3.Show().ToLazyTask().Start() ;
		yield return TutorialNavi.DefenseBattleMessage4.Show().ToLazyTask().Start() ;

		yield return TutorialController.ShowSlideShow( "51-1" , 5 ).ToLazyTask().Start() ;

		// Undoes SetInvalidCollider by enabling every BoxCollider under the root, inactive ones
		// included. StoryCollider is then disabled again, because this pass would have turned it
		// on.
		BoxCollider[] colliders = transform.root.GetComponentsInChildren<BoxCollider>( true ) ;
		foreach( BoxCollider collider in colliders )
		{
			collider.enabled = true ;
		}
		StoryCollider.enabled = false ;
		ScrollWheel.enabled = true ;
		SetFooterButton( true ) ;
	}

	void SetInvalidCollider()
	{
		// Inactive children are included, so objects that become active later are locked as well.
		BoxCollider[] colliders = transform.root.GetComponentsInChildren<BoxCollider>( true ) ;
		foreach( BoxCollider collider in colliders )
		{
			collider.enabled = false ;
		}

		ScrollWheel.enabled = false ;
		SetFooterButton( false ) ;
	}

	/// <summary>
	/// Sets the same enabled state on six footer buttons.
	/// </summary>
	void SetFooterButton( bool isEnabled )
	{
		CommonUI.Instance.Footer.MypageButton.enabled = isEnabled;
		CommonUI.Instance.Footer.CharacterButton.enabled = isEnabled;
		CommonUI.Instance.Footer.QuestButton.enabled = isEnabled;
		CommonUI.Instance.Footer.GashaButton.enabled = isEnabled;
		CommonUI.Instance.Footer.ShopButton.enabled = isEnabled;
		CommonUI.Instance.Footer.FriendButton.enabled = isEnabled;
	}
}
