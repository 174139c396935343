/*
 * When the download tutorial is finished but the prologue is not, preloading redirects to the talk
 * scene, which is set to continue to QuestScene with context 0.
 */
using System.Collections;
using System.Collections.Generic;

public class InitialDownloadSceneContext : ISceneContext {
	
	public IEnumerator
	PreLoad() {
		if ( TutorialController.IsFinished( TutorialFlag.Download ) && !TutorialController.IsFinished( TutorialFlag.Prologue ) ) {
			var context = new TalkSceneContext();
			context.SetNextScene( "QuestScene", new QuestSceneContext( 0 ) );
			SceneManager.ChangeScene< TalkSceneContext >( "TalkScene", context );
		}
		yield break;
	}
}
