/*
 * Holds the NGUI widgets that one item row fills in.
 */
using UnityEngine;

public class ItemListNode : MonoBehaviour {

	public UITexture 	Texture = null;
	public UILabel 		Name = null;
	public UILabel 		Count = null;
	public UILabel 		Text = null;
}
