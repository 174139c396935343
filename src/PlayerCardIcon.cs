/*
 * Displays one player card: a CharacterCardIcon child is spawned once and reused, and each card
 * change reloads it and rebuilds the level label. NotifyUpdate first hides every badge, then
 * invokes the update callback, so the owner can re-apply badges after each change.
 */
using System;
using UnityEngine;

public class PlayerCardIcon : MonoBehaviour
{
	public CharacterCardIcon CardIconPrefab;
	public UILabel Label;
	public GameObject BlackCover;
	public UISprite PartyIcon;
	public UISprite LockIcon;
	public UISprite NewIcon;
	public UISprite OverlayIcon;

	private Data.Player.Card mCard;
	private CharacterCardIcon mIcon;
	private Action<PlayerCardIcon, Data.Player.Card> mUpdateCallback;

	private void Awake()
	{
		Reset();
	}


	/// <summary>
	/// Badges set through SetBlackCover or SetOverlay are hidden again on every NotifyUpdate.
	/// </summary>
	private void Reset()
	{
		Label.text = string.Empty;
		BlackCover.SetActive(false);
		PartyIcon.gameObject.SetActive(false);
		LockIcon.gameObject.SetActive(false);
		NewIcon.gameObject.SetActive(false);
		OverlayIcon.gameObject.SetActive(false);
	}


	public void Init(Data.Player.Card card, Texture texture, Action<PlayerCardIcon, Data.Player.Card> updateCallback)
	{
		mUpdateCallback = updateCallback;

		// Lets drags started on this icon scroll the enclosing UIScrollView.
		if (gameObject.GetComponentInParent<UIScrollView>() != null)
		{
			NGUITools.AddMissingComponent<UIDragScrollView>(gameObject);
		}

		ChangeCard(card, texture);
	}


	public void ChangeCard(Data.Player.Card card, Texture texture)
	{
		mCard = card;

		if (mIcon == null)
		{
			mIcon = NGUITools.AddChild(gameObject, CardIconPrefab.gameObject).GetComponent<CharacterCardIcon>();
		}

		if (mCard == null)
		{
			mIcon.gameObject.SetActive(false);
		}
		else
		{
			if (mIcon.gameObject.activeSelf == false)
			{
				mIcon.gameObject.SetActive(true);
			}

			mIcon.SetCard(mCard.GetInfo(), texture);
		}

		NotifyUpdate();
	}


	public void SetEvents(Action<Data.Player.Card> onTap, Action<Data.Player.Card> onLongPress)
	{
		if (onTap != null)
		{
			var et = NGUITools.AddMissingComponent<UIEventTrigger>(gameObject);
			// The lambda reads mCard when tapped, so it follows later ChangeCard calls; Set
			// replaces earlier handlers rather than stacking them.
			EventDelegate.Set(et.onClick, () => onTap(mCard));
		}

		if (onLongPress != null)
		{
			var lp = NGUITools.AddMissingComponent<UILongPress>(gameObject);
			EventDelegate.Set(lp.onLongPress, () => onLongPress(mCard));
		}
	}


	public void NotifyUpdate()
	{
		Reset();

		if (mCard != null)
		{
			var levelText = string.Format("Lv.{0}", mCard.Level);

			// Example: MaxLevel 50, limit level 60. Level 40 gives plain "Lv.40", level 55 gives
			// yellow "Lv.55", and level 60 gives red "Lv.MAX".
			if (mCard.Level < mCard.MaxLevel)
			{
				Label.text = levelText;
			}
			else if (mCard.Level < mCard.GetMaster().mcs_limitlevel)
			{
				Label.text = string.Format("[ffff00]{0}[-]", levelText);
			}
			else
			{
				Label.text = "[ff0000]Lv.MAX[-]";
			}
		}

		if (mUpdateCallback != null)
		{
			mUpdateCallback(this, mCard);
		}
	}


	public void SetBlackCover(bool enable)
	{
		BlackCover.SetActive(enable);
	}


	public void SetOverlay(string spriteName)
	{
		if (string.IsNullOrEmpty(spriteName))
		{
			OverlayIcon.gameObject.SetActive(false);
		}
		else
		{
			OverlayIcon.gameObject.SetActive(true);
			OverlayIcon.spriteName = spriteName;
			// Resizes the sprite to its native pixel size.
			OverlayIcon.MakePixelPerfect();
		}
	}
}
