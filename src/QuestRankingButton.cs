/*
 * On click, plays a sound effect and switches to the ranking select scene with a new context.
 */
using UnityEngine;

public class QuestRankingButton : MonoBehaviour {

	void OnClick()
	{
		SoundManager.Play(SoundID.SE_0002, false, 2);
		SceneManager.ChangeScene< RankingSelectSceneContext >( "RankingSelectScene", new RankingSelectSceneContext(), false );
	}
}
