/*
 * On click, plays a sound and passes its set difficulty to the QuestStageList found among its
 * parents in Awake, and exposes a display name.
 */
using UnityEngine;

public class QuestDifficultyTab : MonoBehaviour
{
	[SerializeField]
	private QuestStageList.Difficulty Difficulty   = QuestStageList.Difficulty.Usually;
	[SerializeField]
    private string DifficultyName                  = "";

	private QuestStageList mStageList              = null;

    public string difficultyName
    {
        get { return DifficultyName; }
    }

	void Awake() {
		mStageList = GetComponentInParent<QuestStageList>();
	}

	void OnClick() {
		SoundManager.Play(SoundID.SE_0002, false, 2);
		mStageList.SetDifficulty(Difficulty);
	}
}
