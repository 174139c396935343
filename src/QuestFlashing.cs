/*
 * Blinks registered objects on and off together: Update flips one shared flag every BlinkRate
 * seconds and applies it to all targets. Add brings a new target into the current phase, while
 * Remove takes a target out and leaves it active.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestFlashing : MonoBehaviour
{
	public void Add(GameObject target)
	{
		if (!mTargets.Contains(target))
		{
			target.SetActive(mIsActive);
			mTargets.Add(target);
		}
	}

	public void Remove(GameObject target)
	{
		if (mTargets.Contains(target))
		{
			target.SetActive(true);
			mTargets.Remove(target);
		}
	}

	void Start()
	{
		mOldTime = Time.time;
	}

	void Update()
	{
		if (Time.time - mOldTime >= BlinkRate) {
			mIsActive = !mIsActive;
			foreach (var target in mTargets) {
				target.SetActive(mIsActive);
			}
			mOldTime = Time.time;
		}
	}

	[SerializeField]
	private float BlinkRate = 0.5f;

	private float mOldTime;

	private List<GameObject> mTargets = new List<GameObject>();
	private bool mIsActive;
}
