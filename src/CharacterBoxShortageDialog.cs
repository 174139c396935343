/*
 * Stone shortage dialog. Cancel just closes it, while the purchase button opens the stone purchase
 * scene on top and then closes itself. While that scene is open, its open callback disables every
 * sprite, collider and widget under the common overlay and deactivates the root objects of both
 * stored transforms. The close callback turns all of them back on. Init must supply both
 * transforms before the purchase button is pressed, since both callbacks use their roots.
 */
using UnityEngine;

public class CharacterBoxShortageDialog : MonoBehaviour
{
	Transform mCharacterBoxTarget;

	Transform mShopTarget;

	public void Init(Transform shopTarget, Transform characterBoxTarget)
	{
		mShopTarget = shopTarget;
		mCharacterBoxTarget = characterBoxTarget;
	}

	public void OnClickCancel()
	{
		SoundManager.Play(SoundID.SE_0003, false, 2);

		Destroy(gameObject);
	}

	public void OnClickStonePurchase()
	{
		SoundManager.Play(SoundID.SE_0002, false, 2);

		// ほかのダイアログの上にダイアログを載せられるので重ねる時はこの方式で
		StonePurchaseScene.Open(()=> 
				                {
								UISprite[] sprites = CommonUI.Instance.Overlay.GetComponentsInChildren<UISprite>();
								foreach (var sprite in sprites)
								{
									sprite.enabled = false;
			                    }

								Collider[] colliders = CommonUI.Instance.Overlay.GetComponentsInChildren<Collider>();
								foreach (var collider in colliders)
								{
									collider.enabled = false;
								}

								UIWidget[] widgets = CommonUI.Instance.Overlay.GetComponentsInChildren<UIWidget>();
								foreach(var widget in widgets)
								{
									widget.enabled = false;
								}

				                // root deactivates the whole top-level hierarchy that contains the
				                // target, not just the target itself.
				                mShopTarget.root.gameObject.SetActive(false);
				                mCharacterBoxTarget.root.gameObject.SetActive(false);
				                },
		                        ()=>
				                {
								UISprite[] sprites = CommonUI.Instance.Overlay.GetComponentsInChildren<UISprite>();
								foreach (var sprite in sprites)
								{
									sprite.enabled = true;
								}

								Collider[] colliders = CommonUI.Instance.Overlay.GetComponentsInChildren<Collider>();
								foreach (var collider in colliders)
								{
									collider.enabled = true;
				                }

								UIWidget[] widgets = CommonUI.Instance.Overlay.GetComponentsInChildren<UIWidget>();
								foreach(var widget in widgets)
								{
									widget.enabled = true;
								}

				                mShopTarget.root.gameObject.SetActive(true);
			                    mCharacterBoxTarget.root.gameObject.SetActive(true);
				                });

		Destroy(gameObject);
	}
}
