/*
 * Each card in the collection list is built from one collection master entry, and Init must run
 * before anything else. Init looks up card info and status by the entry's card id, decides
 * ownership from the server's collection list and shows either the icon or a question mark. Taps
 * reach the scene only for owned cards, and skill lookups use the unlocked level that Init stored.
 */
using UnityEngine;

public class CollectionListCard : MonoBehaviour
{
	[SerializeField] CharacterCardIcon icon;
	[SerializeField] UILabel collectionId;
	[SerializeField] UISprite qMark;

	// 参照
	private CollectionScene mScene;

	// ここから所持データ
	private Data.Gen.MstCardInfo mCardInfo;
	public Data.Gen.MstCardInfo CardInfo
	{
		get
		{
			return mCardInfo;
		}
	}

	private Data.Gen.MstCardCollection mCardCollection;
	public Data.Gen.MstCardCollection CardCollection
	{
		get
		{
			return mCardCollection;
		}
	}

	private Data.Gen.MstCardStatus mCardStatus;
	public Data.Gen.MstCardStatus CardStatus
	{
		get
		{
			return mCardStatus;
		}
	}

	// スキル解放済み段階
	public int SkillLevel = 0;

	// 所持済みカード判定・ソート用
	public bool hasCard = false;

	public void Init(CollectionScene scene, Data.Gen.MstCardCollection master)
	{
		mScene = scene;
		mCardCollection = master;
		mCardInfo = MasterData.Get<Data.Gen.MstCardInfo>(master.mcc_cid.ToString());
		mCardStatus = MasterData.Get<Data.Gen.MstCardStatus>(master.mcc_cid.ToString());
		// Shows the collection id padded to four digits, so 7 becomes 0007.
		collectionId.text = string.Format("{0:0000}", mCardCollection.mcc_id);

		var key = mCardCollection.mcc_id.ToString();
		// Ownership is keyed by the collection id rather than the card id, and it also needs card
		// info to exist. A card with no card info counts as unowned.
		this.hasCard = mCardInfo != null && scene.Context.getCardCollectionListResponse.collection_list.ContainsKey(key);

		icon.gameObject.SetActive(hasCard);
		qMark.gameObject.SetActive(!hasCard);

		if (hasCard)
		{
			SkillLevel = scene.Context.getCardCollectionListResponse.collection_list[key].opened_ss_level;

			// アイコンをセット
			icon.SetCard(mCardInfo, scene.Context.assets.Get(mCardInfo.GetIconPath()) as Texture);
		}

		SetSpeed();
	}

	// タップ
	public void OnClick()
	{
		if (!hasCard)
		{
			return;
		}
		mScene.OnTapCard(this);
	}

	// 生データ参照用
	public Data.Gen.MstCardInfo GetInfo()
	{
		return mCardInfo;
	}

	// スキル生データ参照用
	public Data.Gen.MstSpecialSkill GetSkillInfo()
	{
		return GetSkillInfo(this.SkillLevel);
	}

	public Data.Gen.MstSpecialSkill GetSkillInfo(int level)
	{
		// Levels 1 to 4 pick the matching skill id. Any other level, including the default 0 of an
		// unowned card, returns null.
		switch (level)
		{
			case 1:
				return MasterData.Get<Data.Gen.MstSpecialSkill>(mCardInfo.mci_specialskill1_id.ToString());
			case 2:
				return MasterData.Get<Data.Gen.MstSpecialSkill>(mCardInfo.mci_specialskill2_id.ToString());
			case 3:
				return MasterData.Get<Data.Gen.MstSpecialSkill>(mCardInfo.mci_specialskill3_id.ToString());
			case 4:
				return MasterData.Get<Data.Gen.MstSpecialSkill>(mCardInfo.mci_specialskill4_id.ToString());
		}
		return null;
	}

	// 素早さセット
	int speed;
	public int GetSpeed()
	{
		return speed;
	}
	void SetSpeed()
	{
		// A temporary player card is built from the id alone, so every card, owned or not, gets a
		// speed value.
		var card = new Data.Player.Card();
		card.CardId = mCardCollection.mcc_cid.ToString();
		speed = card.GetSpeed();
	}
}
