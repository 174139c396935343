/*
 * Shows a damage number at a target, plays its animation and turns itself off when the animation's
 * first pass ends, letting the object pool reuse it.
 */
using UnityEngine;

namespace Battle.Main
{
	/// <summary>
	/// 対象の位置にダメージ値を出す、アニメーションが終わると消える
	/// </summary>
	[RequireComponent(typeof(UILabel), typeof(Animator))]
	public class DamagePopup : MonoBehaviour
	{
		/// <param name="isLarge">属性有利の大ダメージなら大きく出す</param>
		public void Show(int damage, GameObject target, bool isLarge)
		{
			GetComponent<UILabel>().text = damage.ToString();
			transform.position = target.transform.position;
			// Example: a large hit scales by LARGE_DAMAGE_POP_SIZE, while a normal one keeps scale
			// 1.
			transform.localScale = Vector3.one * (isLarge ? Const.LARGE_DAMAGE_POP_SIZE : 1f);
			gameObject.SetActive(true);
			GetComponent<Animator>().SetTrigger("Show");
		}

		void Update()
		{
			// A normalizedTime of 1 or more means layer 0 has played through once; deactivating
			// here is what hands the popup back to ObjectPool.
			if (1f <= GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
