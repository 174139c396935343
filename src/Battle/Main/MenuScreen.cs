using System.Collections;
using UnityEngine;

namespace Battle.Main {

	/// <summary>
	/// Menu screen.
	/// </summary>
	public class MenuScreen : PauseScreen {

		/// <summary>
		/// Return code
		/// </summary>
		public enum ReturnCode {

			/// <summary>
			/// 不正な値
			/// </summary>
			UNKNOWN,

			/// <summary>
			/// 戻る
			/// </summary>
			BACK,

			/// <summary>
			/// 戦闘から離脱
			/// </summary>
			RETIRE
		}

		/// <summary>
		/// Return code
		/// </summary>
		protected ReturnCode mReturnCode;

		/// <summary>
		/// 開閉処理が終わったかどうか
		/// </summary>
		protected bool mIsOpen;

		/// <summary>
		/// 終了コード
		/// </summary>
		public ReturnCode Code { get { return mReturnCode; } }

		/// <summary>
		/// Gets a value indicating whether this <see cref="Battle.Main.MenuScreen"/> is open.
		/// </summary>
		/// <value><c>true</c> if is open; otherwise, <c>false</c>.</value>
		public bool IsOpen { get { return mIsOpen; } }

		/// <summary>
		/// メニュー実行
		/// </summary>
		/// <returns>The run.</returns>
		public IEnumerator Run() {
			// mIsOpen is set before the wait starts, so callers see the menu as open from the
			// first frame.
			mIsOpen = true;

			mReturnCode = ReturnCode.UNKNOWN;

			Time.timeScale = 0f;
			
			Open();
			
			// The back button acts like "back to battle" while the menu is waiting for a choice.
			using (CommonUI.BackButton.AddCallback(OnClickBackToBattleButton, true))
			{
				while(!IsDone)
				{
					yield return null;
				}

				if (mReturnCode == ReturnCode.BACK) {
					Close();
				// Restores the scene's own time scale rather than 1, so any speed-up set in the
				// battle is kept.
				Time.timeScale = BattleMainScene.Instance.TimeScale;
				}
			}
		}

		/// <summary>
		/// 戦闘を離脱するボタン
		/// </summary>
		public void OnClickRetirementButton() {
			SoundManager.Play(SoundID.SE_0015, false, 2);
			mReturnCode = ReturnCode.RETIRE;
			IsDone = true;
			mIsOpen = false;
		}

		/// <summary>
		/// バトルに戻るボタン
		/// </summary>
		public void OnClickBackToBattleButton() {
			SoundManager.Play(SoundID.SE_0015, false, 2);
			mReturnCode = ReturnCode.BACK;
			IsDone = true;
			mIsOpen = false;
		}
	}
}
