/*
 * Shows the card count against capacity as "count/capacity", rewriting the label only when the
 * card count changes; a change in capacity alone does not update it.
 */
using System;
using UnityEngine;

public class CardListCapacity : MonoBehaviour
{
	public UILabel Label;

	int cardCount;
	
	void Awake ()
	{
		cardCount = PlayerData.Card.Count;
		UpdateLabel ();
	}

	void Update ()
	{
		if (cardCount != PlayerData.Card.Count)
		{
			cardCount = PlayerData.Card.Count;
			UpdateLabel ();
		}
	}

	void UpdateLabel ()
	{
		Label.text = string.Format ("{0}/{1}", cardCount, PlayerData.Status.CardCapacity);
	}
}
