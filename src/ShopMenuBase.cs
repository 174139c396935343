/*
 * Shared helpers and constants for the shop sub-scenes. Init either loads a scene additively by
 * name or reactivates an existing instance and runs its open callback, and Close hides the
 * instance and runs the close callback. The server error codes and the expansion step of 5 are
 * used by the expansion dialogs.
 */
using UnityEngine;

public class ShopMenuBase : MonoBehaviour
{
	public const int ERROR_CODE_STONE_SHORTAGE = 90303;

	public const int ERROR_CODE_EXPAND_LIMIT_REACH = 91004;

	public const int ERROR_CODE_ALREADY_FULL_AP = 91006;

	public const int ERROR_CODE_FRIEND_MAX_REACH = 91008;

	public const int FRIEND_MAXIMUM_EXPANSION_SPACE = 5;

	public const int CHARACTER_BOX_EXPANSION_SPACE = 5;

	//------------------------------------------------------------------
	// 開く
	// 引数 onOpen：本シーンが開かれる時に呼び出される引数なしdelegate
	//--------
	public static void Open(System.Action onOpen)
	{
		if (onOpen != null)
		{
			onOpen();
		}
	}
	
	//------------------------------------------------------------------
	// 文字通りの初期化
	// 引数 onOpen：本シーンが開かれる時に呼び出される引数なしdelegate
	//      scene：既に開かれているシーン
	//      addSceneName：追加するシーンの名前
	//--------
	public static void Init<T>(System.Action onOpen, T scene, string addSceneName) where T : MonoBehaviour
	{
		if(scene == null)
		{
			Application.LoadLevelAdditive(addSceneName);
		}
		else
		{
			scene.gameObject.SetActive(true);
			ShopMenuBase.Open(onOpen);
		}
	}

	//------------------------------------------------------------------
	// シーンを閉じる
	// 引数 scene：ダイアログ
	//      target：sceneが未設定の時に取得元となるゲームオブジェクト
	//      onClose：シーンが閉じられる時に呼び出される引数なしdelegate
	//--------
	public static void Close<T>(ref T scene, GameObject target, System.Action onClose) where T : MonoBehaviour
	{
		if(scene == null)
		{
			// Fills the caller's static reference through ref, so later Init calls see a non-null
			// scene and reactivate it instead of loading it again.
			scene = target.GetComponent<T>();
		}

		scene.gameObject.SetActive(false);

		// 終了時に渡された処理を行う
		if (onClose != null)
		{
			onClose();
		}
	}
}
