/*
 * Steps the attached particle system by unscaled frame time each Update, so the effect keeps its
 * speed whatever Time.timeScale is.
 */
using UnityEngine;

/// <summary>
/// エフェクトのタイムスケールを無視して再生させる
/// 表示速度を変更するとエフェクトの表示速度が遅くなったり表示されなくなるのを対策する
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class ParticleIgnoreTimeScale : MonoBehaviour
{
	[SerializeField]
	ParticleSystem mParticle;

	void Reset()
	{
		mParticle = GetComponent<ParticleSystem>();
	}

	void Update()
	{
		if (mParticle != null)
		{
			// Passing false for restart advances the current simulation instead of starting it
			// over.
			mParticle.Simulate(Time.unscaledDeltaTime, true, false);
		}
	}
}
