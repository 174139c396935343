using UnityEngine;

/// <summary>
/// クエストに表示されるバナーのライトを操作する
/// </summary>
[RequireComponent(typeof(UIBasicSprite))]
public class QuestScrollLight : MonoBehaviour
{
	private UIBasicSprite mBasicSprite;

	/// <summary>
	/// ライトをつける
	/// </summary>
	void OnLightOn () {
		mBasicSprite.enabled = true;
	}

	/// <summary>
	/// ライトを消す
	/// </summary>
	void OnLightOff () {
		mBasicSprite.enabled = false;
	}

	/// <summary>
	/// 初期設定
	/// </summary>
	void Awake () {
		mBasicSprite = GetComponent<UIBasicSprite>();
	}
}
