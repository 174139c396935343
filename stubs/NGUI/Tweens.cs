// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenScale, TweenPosition): values advance each frame on the engine stand-in's clock.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Once tween begun with zero or negative duration reaches its end on the next Update, whereas
/// NGUI's Begin applies the end value at once.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	float mDirection = 1f;

	// Applies the value at factor f (0 = from, 1 = to).
	protected abstract void OnUpdate(float f);

	// Starts the tween over from its beginning (used by each Begin).
	protected void Restart(float duration)
	{
		this.duration = duration;
		mFactor = 0f;
		mDirection = 1f;
		enabled = true;
	}

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		mFactor += duration > 0f ? mDirection * delta / duration : mDirection;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= (float)System.Math.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -1f; }
			else if (mFactor < 0f) { mFactor = -mFactor; mDirection = 1f; }
		}

		if (style == Style.Once && mFactor >= 1f)
		{
			mFactor = 1f;
			OnUpdate(mFactor);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else
		{
			OnUpdate(mFactor);
		}
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	/// <summary>
	/// Only a UIWidget's alpha is used, so nothing fades without one, unlike NGUI's TweenAlpha,
	/// which also fades a UIPanel.
	/// </summary>
	float value
	{
		get { var w = GetComponent<UIWidget>(); return w != null ? w.alpha : to; }
		set { var w = GetComponent<UIWidget>(); if (w != null) w.alpha = value; }
	}

	protected override void OnUpdate(float f)
	{
		value = from + (to - from) * f;
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		var tween = NGUITools.AddMissingComponent<TweenAlpha>(go);
		tween.from = tween.value;
		tween.to = alpha;
		tween.Restart(duration);
		return tween;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float f)
	{
		transform.localScale = from * (1f - f) + to * f;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		var tween = NGUITools.AddMissingComponent<TweenScale>(go);
		tween.from = go.transform.localScale;
		tween.to = scale;
		tween.Restart(duration);
		return tween;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float f)
	{
		transform.localPosition = from * (1f - f) + to * f;
	}
}
