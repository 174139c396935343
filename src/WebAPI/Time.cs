/*
 * Estimates server time as the last server timestamp plus local time elapsed since it arrived, and
 * detects crossing a day boundary shifted by the APP_DATE_LINE setting. UpdateServerTime also
 * starts a hidden listener that requests game status when the app resumes.
 */
using System;
using UnityEngine;
using UniRx;

namespace WebAPI
{
	public static class Time
	{
		private static DateTime lastServerTime = DateTime.MinValue;
		private static DateTime lastClientTime = DateTime.MinValue;

		public static DateTime Now{
			get{
				// Before the first UpdateServerTime both fields are MinValue, so this equals the
				// local clock.
				return lastServerTime.Add(DateTime.Now.Subtract(lastClientTime));
			}
		}

		private static DateTime lastCheckCrossDateLineTime = DateTime.MaxValue;

		public static bool CheckCrossDateLine()
		{
			var now = Time.Now;
			var lastTime = lastCheckCrossDateLineTime;
			if(lastTime >= now) {
				//前回より戻ってたら日付変更線問題はない
				lastCheckCrossDateLineTime = now;
				return false;
			}
			var date_line = MasterData.Get<Data.Gen.MstSettingParams>("APP_DATE_LINE");
			if(date_line == null) {
				//補正時間なければ無視
				lastCheckCrossDateLineTime = now;
				return false;
			}
			var offset = TimeSpan.Parse(date_line.sp_value);
			// Both times are shifted back by the offset before comparing dates: with offset 04:00,
			// 03:00 and 05:00 on one day count as different days.
			var checkDateLine = lastTime - offset;
			if(checkDateLine.Date < (now-offset).Date) {
				// MaxValue makes the next check just record the time and return false.
				lastCheckCrossDateLineTime = DateTime.MaxValue;
				return true;
			}
			lastCheckCrossDateLineTime = now;
			return false;
		}

		public static void UpdateServerTime(DateTime cur_time)
		{
			FocusListener.Init();
			lastServerTime = cur_time;
			lastClientTime = DateTime.Now;
		}

		/// <summary>
		/// アプリがアクティブになったときに日時をチェックする
		/// </summary>
		private class FocusListener : MonoBehaviour
		{
			#region singleton
			private static FocusListener instance;
			public static void Init()
			{
				if (instance != null)
				{
					return;
				}

				instance = new GameObject().AddComponent<FocusListener>();
				DontDestroyOnLoad(instance.gameObject);
				instance.gameObject.hideFlags = HideFlags.HideInHierarchy;
			}
			#endregion

			void OnApplicationPause(bool pauseStatus)
			{
				if(!pauseStatus) {
					//日付変更をまたいだチェックを日付が進んだ可能性のあるタイミングで行う
					var gameStatus = new WebAPI.Gen.GetGameStatus{
						checkCrossDateLine=false,
						disableRetry=true
					};
					gameStatus.Call();
					gameStatus.ToObservable().Subscribe(
						_=>{},
						ex=>{}
					);
				}
			}
		}
	}
}
