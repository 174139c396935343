/*
 * Holds one static flag shared by every instance, read through GetIsReturn.
 */
using UnityEngine;

/// <summary>
/// 課金前の年齢確認
/// 確認で戻るを選んだら、ストーン購入を閉じる
/// </summary>
public class AgeConfirmationScene : MonoBehaviour
{
	static bool mIsReturn;

	public static bool GetIsReturn()
	{
		return mIsReturn;
	}
}
