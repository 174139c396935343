/*
 * Plays a named animation trigger at a target's position and deactivates itself after one pass,
 * which lets its pool reclaim it.
 */
using UnityEngine;

namespace Battle.Main
{
	/// <summary>
	/// 対象の位置で effectName のエフェクトを再生する、アニメーションが終わると消える
	/// </summary>
	[RequireComponent(typeof(Animator))]
	public class ParamFluctuateEffect : MonoBehaviour
	{
		public void Show(string effectName, GameObject target)
		{
			transform.position = target.transform.position;
			gameObject.SetActive(true);
			// effectName must match a trigger in the Animator; it selects which effect plays.
			GetComponent<Animator>().SetTrigger(effectName);
		}

		void Update()
		{
			// Same end test as DamagePopup: one full pass of layer 0 ends the effect.
			if (1f <= GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
