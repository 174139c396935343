/*
 * Runs a vertical dial wheel that cycles a fixed pool of banner objects through their cached start
 * positions to scroll a longer list of visible infos. Touch or mouse drags that begin inside a
 * band of screen height set a speed and a direction (State Up or Down). Each frame, Update
 * advances mRate between neighbouring slots through MoveUp or MoveDown. At half a step, mNumber
 * changes, the banners are given new infos, and the receivers get the new number by message. Awake
 * must run before Init, and Init must run before any movement, because both feed the arrays that
 * movement reads. SetTarget drives the wheel automatically toward a chosen number.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestScrollWheel : MonoBehaviour
{
	// バナー
	[SerializeField]
	private QuestAreaBanner[] Banners = null;

	// アクティブ時の初期バナー
	[SerializeField]
	private QuestAreaBanner InitActiveBanner = null;

	// ナンバーのメッセージを受け取るためのオブジェクト
	[SerializeField]
	private GameObject[] NumberReceives = null;

	// スクロールの始点
	[SerializeField]
	private GameObject RotateObject = null;

	/// <summary>
	/// Speed removed at each number change during free spin. With mV at 20, one change leaves 15.
	/// </summary>
	[SerializeField]
	float WheelFriction = 5f;

	/// <summary>
	/// A released wheel with no target stops once its speed is at or below this value.
	/// </summary>
	[SerializeField]
	float WheelStopV = 5f;

	// ナンバーを変えたときに、飛ばすメソッド
	[SerializeField]
	string NumberMethodName = "OnNumber";

	// ナンバーを初期化するときに、飛ばすメソッド
	[SerializeField]
	string InitNumberMethodName = "OnInitNumber";

	// 基準の dpi
	[SerializeField]
	float BaseDpi = 326f;

	// タッチの値
	[SerializeField]
	float TouchWheelV = 0.25f;

	// クリックの値（テスト）
	[SerializeField]
	float MouseWheelV = 0.5f;

	// 値
	[SerializeField]
	float LimitWheelRate = 0.25f;

	// ターゲットの値
	[SerializeField]
	float AutoV = 4f;

	// ターン時の有効範囲
	[SerializeField]
	float ScrollTopRate = 0.435f;

	// ターン時の有効範囲
	[SerializeField]
	float ScrollBottomRate = 0.125f;

	// 回転の値
	float MaxTouchDial = 40f;

	// 回転が元に戻るときの値
	float DialReturnV = 200f;

	// 回転オブジェクトのオフセット値
	[SerializeField]
	float RatateObjectOffset = 1f;

	// フリック検知規定時間
	[SerializeField]
	float FlickTime = 0.3f;

	// フリック検知規定範囲
	[SerializeField]
	float FlickRange = 16f;

	/// <summary>
	/// Last y position for each finger id; mouse input uses key 0. Only presses that began inside
	/// the scroll band get an entry, and only those drive the wheel.
	/// </summary>
	private Dictionary<int, float> mOldTouchY = new Dictionary<int, float>();

	private State mState;
	private Vector3[] mInitPositions;
	/// <summary>
	/// Progress from 0 to 1 between two slot positions; the number changes when it passes 0.5.
	/// </summary>
	private float mRate;
	private float mV;
	/// <summary>
	/// Position among the visible infos, stepped by one for each slot passed.
	/// </summary>
	private int mNumber;
	private int mRealNumber;
	private int mInitActiveNumber;
	/// <summary>
	/// Shift of -1, 0 or 1 applied to banner indexes after the number has changed mid-step.
	/// </summary>
	private int mOffset;
	private QuestAreaBanner.Info[] mInfos;
	private bool mIsDraw;
	/// <summary>
	/// -1 means there is no target; any new drag clears it.
	/// </summary>
	private int mTargetNumber = -1;
	private int mAreaBannerLength;
	private float mDialY;
	private float mBaseLocalZ;

	private bool mIsScroll = true;
	private int mBackupTargetNumber = -1;
	private float mStartTouchTime;
	private Vector2 mStartTouchPosition;

	public QuestAreaBanner.Info[] infos
	{
		get
		{
			return mInfos;
		}
	}

	public int number
	{
		get
		{
			return mNumber;
		}
	}

	public int areaBannerLength
	{
		get 
		{
			return mAreaBannerLength;
		}
	}

	public QuestAreaBanner areaBannerActive
	{
		get 
		{
			return InitActiveBanner;
		}
	}

	public bool isNumberReceive
	{
		get
		{
			return NumberReceives != null;
		}
	}

	// 描画、非描画を切り替える
	public void SetIsDraw(bool isDraw)
	{
		// The active banners form a window that starts at mInitActiveNumber - mNumber, with one
		// banner per visible info. With 7 banners, active banner 3, mNumber 1 and 4 visible infos,
		// banners 2 to 5 are shown.
		mIsDraw = isDraw;
		if (isDraw)
		{
			int i = mInitActiveNumber - mNumber;
			for (int j = 0; j < Banners.Length; j++)
			{
				if (i <= j && j < areaBannerLength + i)
				{
					Banners[j].gameObject.SetActive(true);
				}
				else
				{
					Banners[j].gameObject.SetActive(false);
				}
			}

			SetNumber();
		}
		else
		{
			foreach (var banner in Banners)
			{
				banner.gameObject.SetActive(false);
			}
		}
	}

	public bool isScroll
	{
		set
		{
			mIsScroll = value;
		}
	}

	// バナーを上下に動かす
	public void MoveBanner(float v)
	{
		// 上に動かすとき
		if (v > 0f)
		{
			SetUp();
			// mV always holds the speed as a positive magnitude, and the direction lives in
			// mState. A zero value keeps the state but sets the speed to zero.
			mV = v;
		}
		// 下に動かすとき
		else if (v < 0f)
		{
			SetDown();
			mV = -v;
		}
		// 止める
		else
		{
			mV = 0f;
		}
	}

	// 初期化
	public void Init(QuestAreaBanner.Info[] infos, int number=0)
	{
		// 初期化
		mInfos = infos;
		// Searches forward with wraparound for a visible info. With visibility [no, yes, no, yes]
		// and number 2, the search lands on 3. If no info is visible, the loop ends back at the
		// starting index.
		mRealNumber = number;

		// numberを正しく設定する
		do
		{
			// 表示していいなら握る
			if (mInfos[number].isVisible)
				break;

			// 次のナンバーに移る
			number = (number + 1) % mInfos.Length;
		}
		while (mRealNumber != number);

		mRealNumber = number;
		int a = 0;
		// mNumber counts the visible infos before the chosen index, so the example above gives 1.
		for (int i = 0; i < number; i++)
		{
			if (mInfos[i].isVisible) a++;
		}
		mNumber = a;

		// 止める
		SetStop();

		// 初期値を出力しておく
		mInitActiveNumber = Banners.Length;
		// If InitActiveBanner is not in Banners, the index stays at Banners.Length.
		for (int i = 0; i < Banners.Length; i++)
		{
			mInitPositions[i] = Banners[i].transform.position;
			if (Banners[i] == InitActiveBanner)
				mInitActiveNumber = i;
		}

		mAreaBannerLength = GetAreaBannerLength();
	}

	// ターゲットの番号を入力する
	public void SetTarget(int number)
	{
		// Does nothing when there are no receivers. A number equal to mNumber starts no motion but
		// still copies the current target into the backup.
		if(!isNumberReceive) return;

		// ナンバーより前なら上に
		if (number < mNumber)
		{
			mTargetNumber = number;
			MoveBanner(AutoV);
		}
		// ナンバーより後なら下に
		else if (number > mNumber)
		{
			mTargetNumber = number;
			MoveBanner(-AutoV);
		}

		mBackupTargetNumber = mTargetNumber;
	}

	// 動いてる最中のターゲットを一気に動かす
	public void MoveTargetNow()
	{
		// Jumps straight to the last target given to SetTarget. The backup is cleared afterwards,
		// so a second call does nothing.
		if (mBackupTargetNumber < 0)
			return;

		SetStop();
		InitTarget(mBackupTargetNumber);
		mBackupTargetNumber = -1;
	}

	public void InitTarget(int number)
	{
		mNumber = number;
		// SetNumber assigns infos only while drawing is on. Drawing is therefore forced on, the
		// messages are sent, and the previous flag is restored, which hides every banner again if
		// drawing was off.
		bool isDraw = mIsDraw;
		SetIsDraw(true);
		if (NumberReceives != null)
		{
			foreach (GameObject obj in NumberReceives)
			{
				obj.SendMessage(InitNumberMethodName, mNumber, SendMessageOptions.DontRequireReceiver);
				obj.SendMessage(NumberMethodName, mNumber, SendMessageOptions.DontRequireReceiver);
			}
		}
		SetIsDraw(isDraw);
	}

	/// <summary>
	/// タッチをクリアーする
	/// </summary>
	public void ClearTouch()
	{		
		// Drops every tracked finger so no drag continues, and snaps the dial back to zero
		// rotation.
		mOldTouchY.Clear();
		RotateObject.transform.rotation = Quaternion.Euler(0, 0, 0);
		mDialY = 0;
	}

	void Awake()
	{
		mInitPositions = new Vector3[Banners.Length];
		mBaseLocalZ = transform.localPosition.z;
	}

	void Update()
	{		
		// タッチをしているか？
		bool isPress = false;
		if (mIsDraw)
		{
			var touches = Input.touches;
			if (touches.Length > 0)
			{
				foreach (var t in Input.touches)
				{
					var l = t.position;
					// Fraction of screen height measured from the bottom. With the defaults, only
					// presses between 12.5% and 43.5% start a drag.
					var touchHeight = l.y / Screen.height;
					switch (t.phase)
					{
						// タッチしたとき
						case TouchPhase.Began:

							if (mIsScroll && touchHeight >= ScrollBottomRate && touchHeight <= ScrollTopRate)
							{
								mOldTouchY[t.fingerId] = t.position.y;
								isPress = true;
								mTargetNumber = -1;
								mStartTouchPosition = t.position;
								mStartTouchTime = Time.time;
							}
							break;

						// 動かしているとき
						case TouchPhase.Stationary:
						case TouchPhase.Moved:
							if (mOldTouchY.ContainsKey(t.fingerId))
							{
								// A stationary finger gives a zero delta, which sets the speed to
								// 0 but keeps the direction state.
								SetMoveBanner(CalculateDpi(TouchWheelV), t.position.y, mOldTouchY[t.fingerId], ref isPress);
								mOldTouchY[t.fingerId] = t.position.y;
							}
							break;
						
						// 指が離れたとき
						case TouchPhase.Ended:
							if (mOldTouchY.ContainsKey(t.fingerId))
							{
								SetMoveBanner(CalculateDpi(TouchWheelV), t.position.y, mOldTouchY[t.fingerId], ref isPress);
								mOldTouchY.Remove(t.fingerId);

								// フリック音
								var delta = t.position - mStartTouchPosition;
								// The distance is normalized to BaseDpi before the flick test. If
								// the touch lasted at most 0.3 s and the squared distance is at
								// least 16, the flick sound plays.
								delta *= BaseDpi / Screen.dpi;

								if (Time.time - mStartTouchTime <= FlickTime && delta.sqrMagnitude >= FlickRange)
								{
									SoundManager.Play(SoundID.SE_0005, false, 2);
								}
							}

							// Nudges the wheel forward a little from its starting depth on every touch end,
							// so its local z stays the same across releases.
							var localPos = transform.localPosition;
							localPos.z = mBaseLocalZ + 0.01f;
							transform.localPosition = localPos;
							break;
						// 不明になったとき
						case TouchPhase.Canceled:
							if (mOldTouchY.ContainsKey(t.fingerId))
							{
								mOldTouchY.Remove(t.fingerId);
							}
							break;
					}
				}
			}
			else
			{
				var touchHeight = Input.mousePosition.y / Screen.height;

				// チェック
				if (Input.GetMouseButtonDown(0) && mIsScroll && touchHeight >= ScrollBottomRate && touchHeight <= ScrollTopRate)
				{
					mOldTouchY[0] = Input.mousePosition.y;
					isPress = true;
					mTargetNumber = -1;
					mStartTouchPosition = Input.mousePosition;
					mStartTouchTime = Time.time;
				}
				
				// タッチしている
				if (Input.GetMouseButton(0) && mOldTouchY.ContainsKey(0))
				{
					// Mouse drags use MouseWheelV without dpi scaling.
					SetMoveBanner(MouseWheelV, Input.mousePosition.y, mOldTouchY[0], ref isPress);
					mOldTouchY[0] = Input.mousePosition.y;
				}

				// 離す
				if (Input.GetMouseButtonUp(0) && mOldTouchY.ContainsKey(0))
				{
					SetMoveBanner(MouseWheelV, Input.mousePosition.y, mOldTouchY[0], ref isPress);
					mOldTouchY.Remove(0);

					// フリック音
					var delta = (Vector2)Input.mousePosition - mStartTouchPosition;
					if (Time.time - mStartTouchTime <= FlickTime && delta.sqrMagnitude >= FlickRange)
					{
						SoundManager.Play(SoundID.SE_0005, false, 2);
					}
				}
			}

			// 処理を終えているかチェック
			if (isPress)
			{
				if (mState == State.Down)
				{
					// While pressed, the dial tilts with the drag speed, clamped to ±MaxTouchDial.
					// The rotate object then turns mDialY × RatateObjectOffset degrees around z.
					mDialY += mV;
					if (mDialY > MaxTouchDial)
						mDialY = MaxTouchDial;
				}
				else if (mState == State.Up)
				{
					mDialY -= mV;
					if (mDialY < -MaxTouchDial)
						mDialY = -MaxTouchDial;
				}

				RotateObject.transform.rotation = Quaternion.Euler(0, 0, mDialY * RatateObjectOffset);
			}
			else
			{
				// 規定位置に戻す
				if (mDialY > 0)
				{
					// When released, the dial returns to zero at DialReturnV per second, so from
					// 40 it takes 0.2 s.
					mDialY -= DialReturnV * Time.deltaTime;
					if (mDialY <= 0)
					{
						mDialY = 0;
					}
				}
				else
				{
					mDialY += DialReturnV * Time.deltaTime;
					if (mDialY >= 0)
					{
						mDialY = 0;
					}
				}

				RotateObject.transform.rotation = Quaternion.Euler(0, 0, mDialY * RatateObjectOffset);
			}
		}
		
		// Motion continues even while drawing is off; only the None state does nothing.
		switch (mState)
		{
			case State.Up:
				MoveUp(isPress);
				break;

			case State.Down:
				MoveDown(isPress);
				break;
		}
	}

	private int GetAreaBannerLength()
	{
		int num = 0;
		foreach (var info in mInfos)
		{
			if (info.isVisible) num++;
		}

		return num;
	}

	private void SetMoveBanner(float wheelV, float nowY, float oldY, ref bool isPress)
	{
		// Upward movement gives a positive delta and selects Up. The speed is this frame's delta
		// rather than a running total: a 10 px move with factor 0.5 sets mV to 5.
		var v = nowY - oldY;
		MoveBanner(v * wheelV);
		isPress = true;
		mTargetNumber = -1;
	}

	private float CalculateDpi(float val)
	{
		// On a 163 dpi screen, the default 0.25 becomes 0.5, so equal physical drags give equal
		// speed.
		return val * BaseDpi / Screen.dpi;
	}

	private void SetUp()
	{
		// Reversing mid-step mirrors the progress so the banners stay in place: rate 0.3 becomes
		// 0.7. A mirrored rate of 0.5 or more sets a nonzero offset, which keeps MoveV from making
		// the half-step number change again.
		if (mState == State.Down)
		{
			mRate = 1f - mRate;
			if (mRate >= 0.5f)
			{
				mOffset = 1;
			}
			else
			{
				mOffset = 0;
			}
		}
		mState = State.Up;
	}

	private void SetDown()
	{
		if (mState == State.Up)
		{
			mRate = 1f - mRate;
			if (mRate >= 0.5f)
			{
				mOffset = -1;
			}
			else
			{
				mOffset = 0;
			}
		}
		mState = State.Down;
	}

	private void MoveUp(bool isPress)
	{
		MoveV(isPress);

		// Each banner object is lerped from slot i toward slot i+1 by mRate, and its own z is
		// kept. mOffset shifts which object occupies slot i once the number has changed. The end
		// banners are hidden first and shown again only if they fall inside the visible window.
		int initActiveNumber = mInitActiveNumber - mNumber - mOffset;
		int a = Banners.Length - 1;
		Banners[0].gameObject.SetActive(false);
		Banners[a].gameObject.SetActive(false);
		for (int i = 0; i < a; i++)
		{
			Vector3 pos = Vector3.Lerp(mInitPositions[i], mInitPositions[i + 1], mRate);
			int index = i + mOffset;
			pos.z = Banners[index].transform.position.z;
			Banners[index].transform.position = pos;

			if (initActiveNumber <= i && i < areaBannerLength + initActiveNumber && mIsDraw)
			{
				Banners[index].gameObject.SetActive(true);
			}
			else
			{
				Banners[index].gameObject.SetActive(false);
			}
		}
	}

	private void MoveDown(bool isPress)
	{
		MoveV(isPress);

		int initActiveNumber = mInitActiveNumber - mNumber - mOffset;
		Banners[0].gameObject.SetActive(false);
		Banners[Banners.Length - 1].gameObject.SetActive(false);
		for (int i = 1; i < Banners.Length; i++)
		{
			// Mirror of MoveUp: slot i moves toward i-1. Offset -1 from SetPlusNumber keeps index
			// i-1 in range.
			Vector3 pos = Vector3.Lerp(mInitPositions[i], mInitPositions[i - 1], mRate);
			int index = i + mOffset;
			pos.z = Banners[index].transform.position.z;
			Banners[index].transform.position = pos;

			if (initActiveNumber <= i && i < areaBannerLength + initActiveNumber && mIsDraw)
			{
				Banners[index].gameObject.SetActive(true);
			}
			else
			{
				Banners[index].gameObject.SetActive(false);
			}
		}
	}

	private void MoveV(bool isPress)
	{
		float delta = mV * Time.deltaTime;
		mRate += delta;
		int nextNum = mNumber + mOffset;

		// At either end of the visible list, progress is capped at LimitWheelRate, a quarter slot
		// by default, so the wheel only stretches and then stops. At the cap it stops on release;
		// below the cap it stops once released and slowed to WheelStopV.
		if ((mState == State.Up && nextNum <= 0) || 
			(mState == State.Down && nextNum >= areaBannerLength - 1))
		{
			if (mRate >= LimitWheelRate)
			{
				mRate = LimitWheelRate;
				if (!isPress)
				{
					SetStop();
				}
			}
			else if (!isPress)
			{
				if (mV <= WheelStopV)
				{
					SetStop();
				}
			}
		}
		else
		{
			// The number changes once per step, at half progress. SetMinusNumber and SetPlusNumber
			// set a nonzero offset, which blocks a second change until the step completes.
			if (mOffset == 0)
			{
				if (mRate >= 0.5f)
				{
					switch (mState)
					{
						case State.Up:
							SetMinusNumber();
							break;

						case State.Down:
							SetPlusNumber();
							break;
					}

					if (mTargetNumber < 0)
					{
						mV -= WheelFriction;
						if (mV <= 0f)
						{
							mV = 0f;
						}
					}
				}
			}

			// A full step resets the offset and keeps the overshoot, so rate 1.2 continues as 0.2.
			// A targeted move stops when it reaches its number.
			if (mRate >= 1f)
			{
				mOffset = 0;
				mRate = Mathf.Repeat(mRate, 1);
				if (mTargetNumber >= 0 && mNumber == mTargetNumber)
				{
					SetStop();
				}
			}

			// Free spin ends once the wheel is released and its speed is at or below WheelStopV.
			// Targeted moves skip this check and run at AutoV until they reach the target.
			if (!isPress && mTargetNumber < 0 && mV <= WheelStopV)
			{
				SetStop();
			}
		}
	}

	/// <summary>
	/// Returns to idle: no target, no offset, and zero progress and speed.
	/// </summary>
	private void SetStop()
	{
		mTargetNumber = -1;
		mOffset = 0;
		mRate = 0f;
		mV = 0f;
		mState = State.None;
	}

	private void SetNumber()
	{
		if (!mIsDraw)
		{
			return;
		}
		
		int index = 0;
		for (int i = 0; i < Banners.Length; i++)
		{
			// Maps banner slot i to info index i - mInitActiveNumber + mNumber. Hidden infos are
			// skipped without using a banner, while out-of-range slots still use one, so later
			// banners shift up past hidden entries.
			int info = i - mInitActiveNumber + mNumber;
			if (0 <= info && info < mInfos.Length)
			{
				if (mInfos[info].isVisible)
				{
					Banners[index].SetInfo(mInfos[info]);
					index++;
				}
			}
			else 
			{
				index++;
			}
		}
	}

	private void SetPlusNumber()
	{
		mOffset = -1;
		// Offset -1 matches MoveDown, where the lerp from slot i toward i-1 then drives object i-1
		// for the rest of the step.
		mNumber++;
		SetNumber();
		SetNumberReceive();
	}

	private void SetMinusNumber()
	{
		mOffset = 1;
		mNumber--;
		SetNumber();
		SetNumberReceive();
	}

	private void SetNumberReceive()
	{
		if (NumberReceives != null)
		{
			foreach (GameObject obj in NumberReceives)
			{
				obj.SendMessage(NumberMethodName, mNumber, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// None means idle; Update moves banners only in Up or Down.
	/// </summary>
	private enum State
	{
		None,
		Up,
		Down,
	}
}
