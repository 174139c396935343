/*
 * A back button for the quest screen with two modes. When Window is open, it closes it. It also
 * clears the scroll view, restarts emergency handling on every stage button and current area
 * banner info, and turns scrolling back on for every scroll wheel. When Window is closed, it
 * leaves for MypageScene. The wheels and stage buttons are collected from the scene root once in
 * Awake, so ones created later are not included.
 */
using UnityEngine;

public class QuestReturnButton : MonoBehaviour {
	#region 変数
	[SerializeField]
	private QuestScrollView QuestScrollView;

	[SerializeField] private GameObject Window;
	
	[SerializeField] private QuestEventButton EventButton;

	private QuestScrollWheel[] mScrollWheels;

	private QuestStageButton[] mStageButtons;
	#endregion

	void Awake()
	{
		mScrollWheels = transform.root.GetComponentsInChildren<QuestScrollWheel>();
		mStageButtons = transform.root.GetComponentsInChildren<QuestStageButton>();
	}
	#region メッセージ

	void OnClick()
	{
		if( this.Window.activeSelf )
		{
			SoundManager.Play(SoundID.SE_0003, false, 2);
			this.QuestScrollView.Delete();
			foreach( QuestStageButton stageButton in mStageButtons  )
			{
				stageButton.SetReStartEmergency();
			}
			QuestAreaBanner.Info[] bannerInfo = EventButton.GetNowAreaBannerInfo();

			for( int i = 0; i < bannerInfo.Length; i++ )
			{
				bannerInfo[i].isMoveEmergency = true;
			}
			
			foreach( QuestScrollWheel scrollWheel in mScrollWheels )
			{
				scrollWheel.isScroll = true;
			}
			Window.SetActive( false );
		}else
		{
			SoundManager.Play(SoundID.SE_0003, false, 2);
			SceneManager.ChangeScene< MypageSceneContext >( "MypageScene", new MypageSceneContext(), false );
		}
	}
	#endregion
}
