/*
 * Holds one persistent set of tutorial guide objects and dialog prefabs, reached through Instance;
 * the first copy survives scene loads and starts inactive, and later copies destroy themselves.
 */
using UnityEngine;

public class TutorialScene : MonoBehaviour
{
	public GameObject GuideArrow;
	public GameObject GuideMove;
	public GameObject GuideFlickSide;
	public GameObject GuideFlickDown;
	public GameObject GuideTap;
	public TutorialNaviDialog NaviDialogPrefab;
	public TutorialSlideDialog SlideDialogPrefab;

	static TutorialScene mInstance;
	public static TutorialScene Instance { get { return mInstance; } }

	void Awake ()
	{
		if (mInstance == null) {
			// First Instance
			mInstance = this;
			DontDestroyOnLoad (gameObject);
			gameObject.SetActive (false);
		} else {
			Destroy (gameObject);
		}
	}

	void OnDestroy ()
	{
		if (mInstance == this) {
			mInstance = null;
		}
	}
}
