// Stand-in for iTween: MoveTo moves the object evenly over "time" seconds of simulated time, then sends "oncomplete" to "oncompletetarget".
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	Vector3 mFrom;
	Vector3 mTo;
	float mTime;
	float mElapsed;
	string mOnComplete;
	GameObject mOnCompleteTarget;

	public static Hashtable Hash(params object[] args)
	{
		var hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	// A new move on the same object replaces the running one (its oncomplete is not sent).
	public static void MoveTo(GameObject target, Hashtable args)
	{
		var tween = target.GetComponent<iTween>();
		if (tween == null)
		{
			tween = target.AddComponent<iTween>();
		}
		var from = target.transform.position;
		tween.mFrom = from;
		tween.mTo = new Vector3(Get(args, "x", from.x), Get(args, "y", from.y), Get(args, "z", from.z));
		tween.mTime = Get(args, "time", 1f);
		tween.mElapsed = 0f;
		tween.mOnComplete = args["oncomplete"] as string;
		tween.mOnCompleteTarget = args.ContainsKey("oncompletetarget") ? args["oncompletetarget"] as GameObject : target;
		tween.enabled = true;
	}

	static float Get(Hashtable args, string key, float defaultValue)
	{
		return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : defaultValue;
	}

	void Update()
	{
		mElapsed += Time.deltaTime;
		var t = mTime > 0f ? Mathf.Clamp01(mElapsed / mTime) : 1f;
		transform.position = Vector3.Lerp(mFrom, mTo, t);
		if (t < 1f) return;
		enabled = false;
		if (mOnComplete != null && mOnCompleteTarget != null)
		{
			mOnCompleteTarget.SendMessage(mOnComplete, SendMessageOptions.DontRequireReceiver);
		}
	}
}
