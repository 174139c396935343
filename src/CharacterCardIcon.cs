/*
 * Fills a card thumbnail from master card data. It sets the icon texture, builds the background,
 * frame and rarity sprite names from the attribute and rarity, and shows each position marker
 * whose flag equals 1.
 */
using Data.Gen;
using UnityEngine;

public class CharacterCardIcon : MonoBehaviour
{
	public UISprite Background;

	public UITexture Icon;

	public UISprite Frame;

	public UISprite Rarity;

	public UISprite Type;

	public UISprite TypeFront1;

	public UISprite TypeFront2;

	public UISprite TypeSide1;

	public UISprite TypeSide2;

	public UISprite TypeBehind1;

	public UISprite TypeBehind2;

	public void SetCard(MstCardInfo info, Texture iconTexture)
	{
		Icon.mainTexture = iconTexture;
		// Attribute IDs 1 to 5 give a name part and any other ID gives an empty part. For example,
		// ID 2 with rarity 3 yields thumbnail_mizu_bg and thumbnail_sr_mizu, while ID 9 yields
		// thumbnail__bg.
		string attribute = ((info.mci_attribute_id == 1) ? "hi" : ((info.mci_attribute_id == 2) ? "mizu" : ((info.mci_attribute_id == 3) ? "ki" : ((info.mci_attribute_id != 4) ? ((info.mci_attribute_id != 5) ? string.Empty : "yami") : "hikari"))));
		Background.spriteName = $"thumbnail_{attribute}_bg";
		Frame.spriteName = $"thumbnail_{attribute}_frame";
		Rarity.spriteName = $"thumbnail_{(info.mci_rarity switch { 1u => "n", 2u => "r", 3u => "sr", 4u => "ssr", _ => string.Empty, })}_{attribute}";
		TypeFront1.gameObject.SetActive(info.mci_best_place_flont1 == 1);
		TypeFront2.gameObject.SetActive(info.mci_best_place_flont2 == 1);
		TypeSide1.gameObject.SetActive(info.mci_best_place_side1 == 1);
		TypeSide2.gameObject.SetActive(info.mci_best_place_side2 == 1);
		TypeBehind1.gameObject.SetActive(info.mci_best_place_behind1 == 1);
		TypeBehind2.gameObject.SetActive(info.mci_best_place_behind2 == 1);
	}
}
