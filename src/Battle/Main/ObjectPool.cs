/*
 * Fixed-size pools of pre-created effect objects: inactive children are made up front, handed out
 * on request and taken back once they have turned themselves off.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.Main
{
	/// <summary>
	/// 演出オブジェクトを数を決めて先に作っておき、使い回す
	/// 非表示に戻ったものが次に使える
	/// </summary>
	public class ObjectPool<T> where T : Component
	{
		/// <summary>
		/// Objects handed out and not yet seen inactive; they return to the queue only on the next
		/// GetNextInstance.
		/// </summary>
		public List<T> usingObjects = new List<T>();

		public Queue<T> objectsPool = new Queue<T>();

		public ObjectPool(GameObject prefab, GameObject parent, int count)
		{
			for (int i = 0; i < count; i++)
			{
				// Every object is created at construction, so the pool never grows beyond count.
				var obj = NGUITools.AddChild(parent, prefab);
				obj.SetActive(false);
				objectsPool.Enqueue(obj.GetComponent<T>());
			}
		}

		/// <summary>
		/// 空きがなければ null
		/// </summary>
		public T GetNextInstance()
		{
			// FindAll builds a separate list, so removing from usingObjects inside this loop is
			// allowed; an object counts as finished once its own Update deactivated it.
			foreach (var used in usingObjects.FindAll(o => !o.gameObject.activeSelf))
			{
				usingObjects.Remove(used);
				objectsPool.Enqueue(used);
			}
			if (0 == objectsPool.Count)
			{
				// Callers must handle null: once all count objects are active the request is
				// dropped.
				return null;
			}
			var next = objectsPool.Dequeue();
			usingObjects.Add(next);
			return next;
		}
	}

	/// <summary>ダメージ数字</summary>
	public class DamagePopupManager : ObjectPool<DamagePopup>
	{
		public DamagePopupManager(GameObject prefab, GameObject parent) : base(prefab, parent, Const.MAX_DAMAGE_POPUP) { }
	}

	/// <summary>被弾エフェクト</summary>
	public class DamageEffectManager : ObjectPool<ParamFluctuateEffect>
	{
		/// <summary>
		/// Hit effects reuse the ParamFluctuateEffect component, but get their own pool size.
		/// </summary>
		public DamageEffectManager(GameObject prefab, GameObject parent) : base(prefab, parent, Const.MAX_DAMAGE_EFFECT) { }
	}

	/// <summary>ステータス変動エフェクト</summary>
	public class ParamFluctuateEffectManager : ObjectPool<ParamFluctuateEffect>
	{
		public ParamFluctuateEffectManager(GameObject prefab, GameObject parent) : base(prefab, parent, Const.MAX_PARAM_FLUCTUATE_EFFECT) { }
	}
}
