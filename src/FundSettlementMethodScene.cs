/*
 * Scene that only runs its open callback on Awake. In OnClose it plays the SE_0003 sound and hides
 * itself through ShopMenuBase.Close, which then runs the close callback.
 */
using UnityEngine;

using WebAPI;


public class FundSettlementMethodScene : MonoBehaviour
{
	static System.Action mOnOpen;

	static System.Action mOnClose;

	static FundSettlementMethodScene mScene;

	public static void Open(System.Action onOpen, System.Action onClose)
	{
		mOnOpen = onOpen;
		mOnClose = onClose;
		ShopMenuBase.Init<FundSettlementMethodScene>(mOnOpen, mScene, "FundSettlementMethodScene");
	}

	public void OnClose()
	{
		SoundManager.Play(SoundID.SE_0003, false, 2);

		ShopMenuBase.Close<FundSettlementMethodScene>(ref mScene, gameObject, mOnClose);
	}

	void Awake()
	{
		ShopMenuBase.Open(mOnOpen);
	}
}
