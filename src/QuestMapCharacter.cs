/*
 * Moves a character along a chain of map pieces, one neighbouring piece at a time, until it
 * reaches a target piece index. SetMoveCharacter (also reached through the OnNumber message)
 * records the target and switches to Move. Update then calls MoveCharacter every frame with the
 * next index toward the target, until the character arrives and drops back to Idle. OnInitNumber
 * has to run first. The piece indices start at -1, and it is OnInitNumber that places the
 * character on a piece and sets both indices.
 */
using UnityEngine;

public class QuestMapCharacter : MonoBehaviour {
	#region 変数

	[SerializeField] private QuestMap Map;

	[SerializeField] private QuestScene Scene;

	[SerializeField] private float Speed = 1;

	private int AddY;

	/// <summary>
	/// 目標の駒番号。
	/// </summary>
	private int mTargetPartsNumber = -1;
	/// <summary>
	///現在いる駒番号。
	/// </summary>
	private int mNowPartsNumber = -1;

	private State mState;

	#endregion

	#region プロパティ

	/// <summary>
	/// 目標の駒番号。
	/// </summary>
	public int targetPartsNumber { get { return mTargetPartsNumber; } }

	/// <summary>
	/// 現在いる駒番号。
	/// </summary>
	public int nowPartsNumber { get { return mNowPartsNumber; } }

	public State state { get { return mState; } }

	public float v { get { return Speed;} }

	#endregion

	#region メッセージ
	/// <summary>
	/// スライダーを利用して駒にキャラクターが移動す。
	/// </summary>
	/// <param name="partsNumber">目標の駒番号</param>
	public void SetMoveCharacter( int partsNumber )
	{
		switch( mState )
		{
			case State.Idle:
				// A request for the piece the character already stands on is ignored, so the state
				// stays Idle.
				if ( partsNumber != mNowPartsNumber )
				{
					mTargetPartsNumber = partsNumber;
					mState = State.Move;
				}
				break;
				case State.Move:
				//駒を移動中に目的の駒番号を変更された時、移動先の次の駒にしかいけないのでこの計算が必要。
				if( ( partsNumber - mNowPartsNumber ) >= 0 && ( mTargetPartsNumber - mNowPartsNumber ) < 0 )
				{
					mNowPartsNumber -= 1;
				}
				else if( ( partsNumber - mNowPartsNumber ) <= 0 && ( mTargetPartsNumber - mNowPartsNumber ) > 0 )
				{
					mNowPartsNumber += 1;
				}
				mTargetPartsNumber = partsNumber;
				break;
		}
	}
	#endregion
	#region ローカルメッセージ

	void Update()
	{
		if( mState == State.Move )
		{
			// When the indices are equal, nothing moves, but the state stays Move until the next
			// arrival sets Idle.
			if( mNowPartsNumber < mTargetPartsNumber )
			{
				MoveCharacter( mNowPartsNumber + 1 );
			}
			else if ( mNowPartsNumber > mTargetPartsNumber )
			{
				MoveCharacter( mNowPartsNumber - 1 );
			}
		}
	}

	/// <summary>
	/// スライダーの値が変更された時に呼ばれる
	/// </summary>
	/// <param name="number">スライダーの値</param>
	void OnNumber( int number )
	{
		SetMoveCharacter( number );
	}

	/// <summary>
	/// Snaps the character straight onto the piece with no movement, and makes it the current piece
	/// and the target.
	/// </summary>
	void OnInitNumber( int number )
	{
		mNowPartsNumber = number;
		mTargetPartsNumber = number;
		QuestMapParts moveParts = Map.parts[ number ];
		Vector3 pos = transform.position;
		pos.x = moveParts.transform.position.x;
		pos.y = moveParts.transform.position.y + AddY;
		transform.position = pos;
		mState = State.Idle;
	}

	#endregion
	#region プライベートメソッド
	/// <summary>
	/// キャラクタを駒に向かって移動させる。
	/// </summary>
	/// <param name="nextPartsIndex">The next parts index.</param>
	private void MoveCharacter ( int nextPartsIndex )
	{
		QuestMapParts moveParts = Map.parts[ nextPartsIndex ];
		Vector3 pos = transform.position;
		Vector2 moveVector = ( Vector2 )( moveParts.transform.position - pos );
		Vector2 dir = moveVector.normalized;
		float distance = moveVector.magnitude;
		// This is the distance still left after this frame's step of Speed units per second.
		// Example: with 5 units left, Speed 60 and a frame of 0.05 s, 2 units remain.
		distance -= ( Time.deltaTime * Speed );
		// On arrival or overshoot, the distance is clamped to 0, so the character lands exactly on
		// the piece. The Idle state and the sound happen only at the final target.
		if( distance <= 0 )
		{
			mNowPartsNumber = nextPartsIndex;
			if( mNowPartsNumber == mTargetPartsNumber )
			{
				SoundManager.Play(SoundID.SE_0017, false, 2);
				mState = State.Idle;
			}
			distance = 0f;
		}
		// Places the character that remaining distance back from the piece along the direction of
		// travel. AddY shifts only the vertical position.
		pos.x = moveParts.transform.position.x - ( distance * dir.x );
		pos.y = ( moveParts.gameObject.transform.position.y - ( distance * dir.y ) + AddY );
		transform.position = pos;
	}
	#endregion
	#region 公開列挙型

	public enum State{
		Idle,
		Move
	}
	#endregion
}
