/*
 * Stretches and turns a UI sprite so that it spans the segment between two local points. The
 * sprite is centred on the midpoint, its width is the segment length rounded up, and its angle
 * comes from atan2. Awake caches the sprite, so it has to run before SetLine.
 */
using UnityEngine;

[RequireComponent( typeof( UIBasicSprite ) )]
public class QuestMapLine : MonoBehaviour {

	private UIBasicSprite mBasicSprite;

	public void SetLine( Vector2 first, Vector2 second )
	{
		Vector2 centerPoint = ( first + second ) / 2;

		Vector3 pos = transform.localPosition;
		pos.x = centerPoint.x;
		pos.y = centerPoint.y;
		transform.localPosition = pos;

		Vector2 diff = second - first;
		mBasicSprite.width = Mathf.CeilToInt( diff.magnitude );

		float angle = Mathf.Atan2( diff.y, diff.x ) * Mathf.Rad2Deg;
		transform.rotation = Quaternion.Euler( 0, 0, angle);
	}

	void Awake()
	{
		mBasicSprite = GetComponent< UIBasicSprite >();
	}
}
