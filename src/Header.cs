/*
 * Header bar whose back button starts hidden when it awakes.
 */
using UnityEngine;

/// <summary>
/// 共通ヘッダー
/// </summary>
public class Header : MonoBehaviour
{
	public BackButton BackButton;

	void Awake()
	{
		BackButton.gameObject.SetActive(false);
	}
}
