using UnityEngine;

/// <summary>
/// キャラ成長メーター
/// </summary>
public class CharacterGrowMeterButton : MonoBehaviour
{
	/// <summary>
	/// 直線の補間、t秒のときの値(開始値b、変化量c、所要時間d)
	/// </summary>
	public static float easeLinear(float t, float b, float c, float d)
	{
		return c * t / d + b;
	}
}
