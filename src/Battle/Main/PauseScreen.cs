using UnityEngine;

namespace Battle.Main
{
	/// <summary>
	/// バトルの上に開く画面（メニュー、コンティニュー、リザルト）の基底
	/// Open で表示し、IsDone が立つまで開いた側が待つ
	/// </summary>
	public class PauseScreen : MonoBehaviour
	{
		/// <summary>画面での操作が終わったか</summary>
		public bool IsDone { get; set; }

		protected virtual void Awake()
		{
		}

		/// <summary>
		/// 表示する
		/// </summary>
		public void Open()
		{
			IsDone = false;
			gameObject.SetActive(true);
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		public void Close()
		{
			gameObject.SetActive(false);
		}
	}
}
