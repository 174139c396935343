/*
 * Fades registered sprites in and out together: Update computes one alpha from the time since
 * Start and gives it to every target. Add activates a target's object, and Remove deactivates it.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestLightDark : MonoBehaviour
{
	[SerializeField]
	private float		   Cycle	= 0.75f;
	private float		   mOldTime;

	private List<UISprite> mTargets = new List<UISprite>();

	public void				Add(UISprite target)
	{
		if (!mTargets.Contains(target))
		{
			target.gameObject.SetActive(true);
			mTargets.Add(target);
		}
	}

	public void				Remove(UISprite target)
	{
		if (mTargets.Contains(target))
		{
			target.gameObject.SetActive(false);
			mTargets.Remove(target);
		}
	}

	void				Start()
	{
		mOldTime = Time.time;
	}

	void				Update()
	{
		float current = (Time.time - mOldTime) % Cycle;
		current /= Cycle;
		// A cosine ease from 0 to 1 and back once per Cycle. With the default 0.75 s cycle, alpha
		// is 0 at 0 s and 1 at 0.375 s, then returns to 0.
		current = .5f * (1f - Mathf.Cos(current * 2 * Mathf.PI));
		foreach (var target in mTargets)
		{
			target.alpha = current;
		}
	}
}
