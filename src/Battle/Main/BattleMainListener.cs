/*
 * Base for battle UI parts that poll the battle scene each frame through a disposable subscription
 * that skips frames while its menu is open.
 */
using System;
using UniRx;
using UnityEngine;

namespace Battle.Main
{
	/// <summary>
	/// バトル画面のUI部品の基底
	/// StartListening で毎フレームの更新処理をシーンに登録する
	/// </summary>
	public class BattleMainListener : MonoBehaviour
	{
		public virtual void Awake()
		{
		}

		public virtual void Start()
		{
		}

		public virtual void OnDestroy()
		{
		}

		/// <summary>
		/// メニューを開いていないフレームごとに action を呼ぶ、Dispose で止まる
		/// </summary>
		protected IDisposable StartListening(Action<BattleMainScene> action)
		{
			// Reads BattleMainScene.Instance anew each frame rather than caching it; disposing the
			// returned subscription is the only way to stop the calls.
			return Observable.EveryUpdate()
				.Select(_ => BattleMainScene.Instance)
				.Where(main => !main.IsMenuOpen)
				.Subscribe(main => action(main));
		}
	}
}
