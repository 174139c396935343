/*
 * Drives the quest confirmation screen: it shows the chosen quest's stamina, difficulty and
 * support skill, lets the player page through parties, equips consumable items, and starts the
 * battle. OnInit must run before Create, because it moves the state to Init; the first Create then
 * reads item stock, builds one banner per party and moves to Create, and later calls only refresh
 * the labels and items. Item stock is kept in mDopingNumber and mDefenseWallNumber, which go down
 * when an item is added and back up when it is released. Sortie checks stamina, then the quest
 * condition, then hands the quest and the equipped items to the battle scene. Dialogs for stones,
 * recovery and purchases call back into this class.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WebAPI;
using WebAPI.Gen;
using Data;
using Data.Player;
using Data.Gen;

public class QuestConfirm : MonoBehaviour
{
	/// <summary>
	/// Condition kinds matched by number in GetIsQuestLimit; value 2 has no entry, so a condId of 2
	/// falls to the default there and returns false.
	/// </summary>
	public enum CondId
	{
		AttributeLimit = 1,
		RaceLimit = 3,
		CharacterLimit = 4,
		CharacterCost = 5,
		LeaderSkillsInvalid = 6,
		SameRarityLimit = 7,
		FollowingRarityLimit = 8,
		GradeLimit = 9,
	}

	/// <summary>
	/// Create does nothing and returns false while None; OnInit sets Init, and the first Create
	/// advances to Create.
	/// </summary>
	public enum State
	{
		None = 0,
		Init = 1,
		Create = 2,
	}
	
	public struct Info
	{
		public string title;
		public int consumptionStamina;
		public string difficulty;
		public bool isDefenseWallActive;
		public int questId;
		public int areaManagerId;
		public string questName;
		public int condId;
		public int condParam;
		public string condName;
		public SupportSelectionScene supportSelectionScene;
	}

	/// <summary>
	/// Returns a copy of the struct, so assigning a field of it changes nothing here, but writing
	/// through supportSelectionScene still reaches the shared scene object.
	/// </summary>
	public Info info
	{
		get	{ return mInfo; }
	}
	
	/// <summary>
	/// Name of the message sent to a receiver when an item is added; OnAddDoping and
	/// OnAddDefenseWall both send it.
	/// </summary>
	[SerializeField]
	string OnDopingFunction = "OnDoping";
	[SerializeField]
	private QuestScrollBanner ScrollBanner          = null;
	[SerializeField]
	private GameObject BannerPrefab                 = null;
	[SerializeField]
	private GameObject LightPrefab                  = null;
	[SerializeField]
	private UILabel Page                            = null;
	[SerializeField]
	private UILabel Name                            = null;
	[SerializeField]
	private GameObject Target                       = null;
	[SerializeField]
	private UILabel Title                           = null;
	[SerializeField]
	private UILabel ConsumptionStaminaNumber        = null;
	[SerializeField]
	private UILabel Difficulty                      = null;
	[SerializeField]
	private UILabel Doping                          = null;
	[SerializeField]
    private UILabel DefenseWall                     = null;
	[SerializeField]
	private string UnitName                         = "";
	[SerializeField]
	private string NoName                           = "";
	[SerializeField]
	private GameObject DefenseWallOut               = null;
	[SerializeField]
	private PurchaseText DopingText                 = default(PurchaseText);
	[SerializeField]
	private PurchaseText DefenseWallText            = default(PurchaseText);
	[SerializeField]
	private PurchaseText StoneText                  = default(PurchaseText);
	[SerializeField]
	private PurchaseText RecoveryText               = default(PurchaseText);
	[SerializeField]
	private string QuestLimitCaption                = "";
	[SerializeField, Multiline]
	private string QuestLimitMessage                = "";
	[SerializeField]
	private string QuestClassLimitCaption           = "";
	[SerializeField, Multiline]
	private string QuestClassLimitMessage           = "";
	[SerializeField]
	private QuestItemButton[] DopingButtons         = null;  
	[SerializeField]
	private QuestItemButton   DefenseWallButton     = null;
	[SerializeField]
	private QuestFlashing Flashing                  = null;
	[SerializeField]
	private QuestScene Scene                        = null;
	[SerializeField]
	private UILabel LeaderSkillsName                = null;
	[SerializeField]
	private UILabel LeaderSkillsContent             = null;
	[SerializeField]
	private UILabel CooperationRankContent          = null;
	[SerializeField]
	private UILabel SupportSkillsName               = null;
	[SerializeField]
	private UILabel SupportSkillsContent            = null;
	[SerializeField]
	private QuestStageList StageList                = null;
	[SerializeField]
	private QuestEventButton EventButton            = null;
	[SerializeField]
	private GameObject MessageDialogPrefab          = null;
	[SerializeField]
	private string SupportUnnecessaryMessage        = "";

    /// <summary>
    /// Party keys in the order PlayerData.Party.Keys gave them at Init; mNumber indexes into this
    /// array to pick the current party.
    /// </summary>
    private int[] mPartyKeys                        = null;
    private State mState                            = State.None;
    private Info mInfo                              = default(Info);
    private QuestTroopsMember[] mTroopsMembers      = null;
    /// <summary>
    /// Zero-based index of the shown party, set by OnPage.
    /// </summary>
    private int mNumber                             = 0;
	/// <summary>
	/// Stock counts shown on the labels, excluding items added to buttons.
	/// </summary>
	private int mDefenseWallNumber                  = 0;
	private int mDopingNumber                       = 0;
	/// <summary>
	/// Product bought by OnPurchase; it is set just before the purchase dialog opens.
	/// </summary>
	private int mProductId                          = 0;
	/// <summary>
	/// Quest id of the last Create, compared in InitItem to return added items when the quest
	/// changes.
	/// </summary>
	private int mOldQuestId                         = 0;

	[Serializable]
	public struct PurchaseText
	{
		public string title;
		public string yesName;
		[Multiline]
		public string message;
	}

	public int dopingId
	{
		get { return DopingId; }
	}

    [SerializeField]
	private int DopingId                            = 501001;
	[SerializeField]
	private int DefenseWallId                       = 501002;
	[SerializeField]
	private int DopingProductId                     = 502001;
	[SerializeField]
	private int DefenseWallProductId                = 502003;

	/// <summary>
	/// Stores info even in State.None, but returns true only when the screen was built or
	/// refreshed.
	/// </summary>
	public bool Create(Info info) {
		mInfo = info;

		var result = false;
		switch (mState)
		{
		case State.Init :
			{
				// Counts restart at zero and stay zero if the server list lacks these item ids.
				mDopingNumber = 0;
			    mDefenseWallNumber = 0;

				foreach (var button in DopingButtons)
				{
					button.item.GetComponent<UITexture>().mainTexture = Scene.context.assets.Get("Item/item_icon_501001") as Texture;
				}

				DefenseWallButton.item.GetComponent<UITexture>().mainTexture = Scene.context.assets.Get("Item/item_icon_501002") as Texture;

				// The server list is keyed by item id as a string, so the ids are compared through
				// ToString.
				var items = Scene.context.itemListResponse.item_list;
				if (items != null) {
					foreach (var key in items.Keys) {
						if (key == DopingId.ToString()) {
							mDopingNumber = items[key].item_count;
						} else if (key == DefenseWallId.ToString())	{
							mDefenseWallNumber = items[key].item_count;
						}
					}
				}
				
				result = true;
				Target.SetActive(true);
				
				mPartyKeys                  = new int[PlayerData.Party.Keys.Count];
				// index ends as the last party with SelectFlag 1, or 0 if none is flagged; it sets
				// the page the banner scroll opens on.
				int i = 0, index            = 0;
				foreach (var key in PlayerData.Party.Keys)
				{
					mPartyKeys[i]           = key;
					if (PlayerData.Party[key].SelectFlag == 1)
					{
						index               = i;
					}
					++i;
				}
				
				SetInfo(mInfo);
				
				// The template is active only while ScrollBanner.Create copies it, so it stays
				// hidden afterward.
				BannerPrefab.SetActive(true);
				var troopsBanners = ScrollBanner.Create(BannerPrefab, LightPrefab, PlayerData.Party.Keys.Count, gameObject,
					index, "OnPage", 100, 200, 100,
					"Banner", "Light", "OnLightOn", "OnLightOff");
				BannerPrefab.SetActive(false);

				i = 0;
				// Banner j gets the party at mPartyKeys[j], so banner order matches the page order
				// OnPage uses.
				for (var j = 0; j < PlayerData.Party.Keys.Count; ++j, ++i)
				{
					var troopsBanner		= troopsBanners[j].GetComponent<QuestTroopsBanner>();
					troopsBanner.SetParty(PlayerData.Party[mPartyKeys[j]], Flashing, Scene, this);
				}

			    // Collected only after the banners are built, since GetComponentsInChildren sees
			    // just the children present at this point.
			    mTroopsMembers = GetComponentsInChildren<QuestTroopsMember>();

				// On the first Create mOldQuestId is 0, so any nonzero quest id runs InitItem's
				// reset.
				InitItem();

				mOldQuestId = mInfo.questId;

				mState = State.Create;
			}
			break;

		case State.Create :
			{
				SetInfo(mInfo);
				InitItem();
				mOldQuestId = mInfo.questId;
				result      = true;
				Target.SetActive(true);
			}
			break;
		}
		
		return result;
	}
	
	/// <summary>
	/// The defense wall is usable only in defense or struggle stages; elsewhere the cover is shown,
	/// clicks are blocked, and an added wall goes back to stock. Labels use the info argument,
	/// while the support text reads mInfo.
	/// </summary>
	public void SetInfo(Info info) {
		if (StageList.GetIsDefense() || StageList.GetStruggle()) {
			DefenseWallOut.SetActive(false);
			DefenseWallButton.GetComponent<Collider>().enabled = true;
		} else {
			DefenseWallOut.SetActive(true);
			DefenseWallButton.GetComponent<Collider>().enabled = false;
			if (DefenseWallButton.isActive) {
				++mDefenseWallNumber;
				DefenseWallButton.SetActive(false);
			}
		}

		Title.text                      = info.title;
		ConsumptionStaminaNumber.text   = info.consumptionStamina.ToString();
		Difficulty.text                 = info.difficulty;
		Doping.text                     = mDopingNumber.ToString();
		DefenseWall.text                = mDefenseWallNumber.ToString();

		// With no support scene, or one that marks support as unnecessary, both labels show the
		// same fallback text.
		if ((mInfo.supportSelectionScene == null) || mInfo.supportSelectionScene.isSupportUnnecessary) {
			SupportSkillsName.text      = SupportUnnecessaryMessage;
			SupportSkillsContent.text   = SupportUnnecessaryMessage;
		} else {
			SupportSkillsName.text      = mInfo.supportSelectionScene.tapBanner.specialName;
			SupportSkillsContent.text   = mInfo.supportSelectionScene.tapBanner.specialDescription;
		}
	}
	
	public void Delete() {
		Target.SetActive(false);
	}
	
	/// <summary>
	/// Order matters: low AP opens the recovery dialog before conditions are checked, and a failed
	/// condition shows a message instead of starting the battle.
	/// </summary>
	public void OnClickSortie() {
		SoundManager.Play(SoundID.SE_0002, false, 2);
		if (PlayerStatusExtension.MathAP(PlayerData.Status) < mInfo.consumptionStamina) {
			SetRecoveryDialog();
        } else if (GetIsQuestLimit(mInfo.condId, mInfo.condParam)) {
            // Grade limits use their own caption and message; both messages insert condName
            // through string.Format.
            if (mInfo.condId == (int)CondId.GradeLimit) {
                MessageDialog dialog = CommonUI.OpenDialog(MessageDialogPrefab, null, true).GetComponent<MessageDialog>();
                dialog.SetMessage(QuestClassLimitCaption, string.Format(QuestClassLimitMessage, mInfo.condName));
    			dialog.AddButton("OK", dialog.Close, "bule");
            } else {      
                MessageDialog dialog = CommonUI.OpenDialog(MessageDialogPrefab, null, true).GetComponent<MessageDialog>();
                dialog.SetMessage(QuestLimitCaption, string.Format(QuestLimitMessage, mInfo.condName));
                dialog.AddButton("OK", dialog.Close, "bule");
            }
		} else {
			ChangeBattleScene();
        }
	}

	/// <summary>
	/// Called from the recovery dialog's yes button. With no stones it first offers the stone shop
	/// and reopens the recovery dialog when the shop closes; otherwise it runs the exchange
	/// request.
	/// </summary>
	void OnSortie() {
		if (PlayerData.Status.Stones <= 0) {
			SetStone(()=> SetRecoveryDialog());
		} else {
			StartCoroutine(CallGen());
		}
	}
	
	/// <summary>
	/// Releasing a doping returns it to stock and recomputes attack from the buttons still active.
	/// </summary>
	void OnReleaseDoping() {
		SoundManager.Play(SoundID.SE_0003, false, 2);
		++mDopingNumber;
		Doping.text = mDopingNumber.ToString();

		SetDoping();
	}
	
	/// <summary>
	/// With stock, one item is taken and the receiver gets the OnDopingFunction message; with none,
	/// the purchase dialog opens for the doping product. SetDoping runs in both cases.
	/// </summary>
	void OnAddDoping(GameObject receiveGameObject) {
		SoundManager.Play(SoundID.SE_0002, false, 2);
		if (mDopingNumber > 0)
		{
			--mDopingNumber;
			Doping.text = mDopingNumber.ToString();
			receiveGameObject.SendMessage(OnDopingFunction);
		} else {
			mProductId = DopingProductId;
			SetPurchaseDialog(DopingText);
		}

		SetDoping();
	}

	void OnReleaseDefenseWall() {
		SoundManager.Play(SoundID.SE_0003, false, 2);
		++mDefenseWallNumber;
		DefenseWall.text = mDefenseWallNumber.ToString();
	}
	
	/// <summary>
	/// Works like OnAddDoping but for the single defense wall, and leaves attack unchanged.
	/// </summary>
	void OnAddDefenseWall(GameObject receiveGameObject) {
		SoundManager.Play(SoundID.SE_0002, false, 2);
		if (mDefenseWallNumber > 0) {
			--mDefenseWallNumber;
			DefenseWall.text = mDefenseWallNumber.ToString();
			receiveGameObject.SendMessage(OnDopingFunction);
		} else {
			mProductId = DefenseWallProductId;
			SetPurchaseDialog(DefenseWallText);
		}
	}

 	/// <summary>
 	/// Must run before Create, which does nothing in State.None.
 	/// </summary>
 	void OnInit() {
		mState = State.Init;
	}

	/// <summary>
	/// number is 1-based: page 2 of 3 shows "2/3" and sets mNumber to 1. The party also goes into
	/// the scene context, and the leader skill comes from the first member's card, so members[0]
	/// must be present.
	/// </summary>
	void OnPage(int number) {
        Page.text       = number + "/" + PlayerData.Party.Keys.Count;
        mNumber         = number - 1;

        var party		= PlayerData.Party[mPartyKeys[mNumber]];
		Scene.context.party = party;
        Name.text       = party.Name;

		var members     = party.GetMembers();
		var info		= MasterData.Get<MstCardInfo>(members[0].CardId);
		var skill       = MasterData.Get<MstLeaderSkill>(info.mci_leaderskill_id.ToString());
		LeaderSkillsContent.text        = skill.mls_text;
		LeaderSkillsName.text           = skill.mls_name;
		CooperationRankContent.text     = party.GetRank().ToString();
	}

	/// <summary>
	/// Acts only when the quest changed: each active doping and the defense wall go back to stock,
	/// and every troop member's attack is reset to None.
	/// </summary>
	void InitItem() {
		if (mOldQuestId != info.questId) {
			foreach (var button in DopingButtons) {
				if (button.isActive) {
					++mDopingNumber;
					Doping.text = mDopingNumber.ToString();
					button.SetActive(false);
			        foreach (var troopsmember in mTroopsMembers) {
						troopsmember.SetAttack(QuestTroopsMember.AttackUp.None);
					}
				}
			}

			if (DefenseWallButton.isActive) {
				++mDefenseWallNumber;
				DefenseWall.text = mDefenseWallNumber.ToString();
				DefenseWallButton.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Returns true when the current party breaks the quest's condition; condId 6 and unknown ids
	/// return false, and 9 compares the player's grade: condParam 10 with grade 8 blocks.
	/// </summary>
	bool GetIsQuestLimit(int condId, int condParam) {
		switch(condId) {
		case 1 : return GetIsAttributeLimit(condParam);
		case 3 : return GetIsRaceLimit(condParam);
		case 4 : return GetIsCharacterLimit(condParam);
		case 5 : return GetIsCharacterCost(condParam);
		case 6 : return false;
		case 7 : return GetIsSameRarityLimit(condParam);
		case 8 : return GetIsFollowingRarityLimit(condParam);
        case 9 : return PlayerData.Status.Grade < condParam;
        default: return false;
		}
	}

    /// <summary>
    /// This check and the ones below scan the current party and return true at the first non-null
    /// member that breaks the rule, so empty slots are skipped and an all-empty party passes. Here
    /// any member whose attribute differs from condParam blocks.
    /// </summary>
    bool GetIsAttributeLimit(int condParam) {
		var members = PlayerData.Party[mPartyKeys[mNumber]].GetMembers();
		foreach (var member in members) {
			if (member != null && member.GetInfo().mci_attribute_id != condParam) {
				return true;
			}
		}
		return false;
	}

	bool GetIsRaceLimit(int condParam) {
		var members = PlayerData.Party[mPartyKeys[mNumber]].GetMembers();
		foreach (var member in members) {
			if (member != null && member.GetInfo().mci_race != condParam) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Blocks if any member's level is below condParam: levels 5 and 12 with condParam 10 block.
	/// </summary>
	bool GetIsCharacterLimit(int condParam) {
		var members = PlayerData.Party[mPartyKeys[mNumber]].GetMembers();
		foreach (var member in members) {
			if (member != null && member.Level < condParam) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Blocks if any single member's team cost exceeds condParam; the costs are not summed.
	/// </summary>
	bool GetIsCharacterCost(int condParam) {
		var members = PlayerData.Party[mPartyKeys[mNumber]].GetMembers();
		foreach (var member in members) {
			if (member != null && member.GetInfo().mci_teamcost > condParam) {
				return true;
			}
		}
		return false;
	}
	
    /// <summary>
    /// Every member must have exactly rarity condParam.
    /// </summary>
    bool GetIsSameRarityLimit(int condParam) {
		var members = PlayerData.Party[mPartyKeys[mNumber]].GetMembers();
		foreach (var member in members) {
			if (member != null && member.GetInfo().mci_rarity != condParam) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Blocks if any member's rarity is above condParam, so rarities up to it pass.
	/// </summary>
	bool GetIsFollowingRarityLimit(int condParam) {
		var members = PlayerData.Party[mPartyKeys[mNumber]].GetMembers();
		foreach (var member in members) {
			if (member != null && member.GetInfo().mci_rarity > condParam) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The message adds the current stone count and unit name to the configured text; the No button
	/// gets no action, and yes goes to OnSortie.
	/// </summary>
	void SetRecoveryDialog() {
		MessageDialog dialog = CommonUI.OpenDialog(MessageDialogPrefab, null, true).GetComponent<MessageDialog>();
		var message = RecoveryText.message + PlayerData.Status.Stones + UnitName;
		dialog.SetMessage(RecoveryText.title, message);
		dialog.AddButton(NoName, null, "red");
		dialog.AddButton(RecoveryText.yesName, OnSortie, "bule");
	}

	/// <summary>
	/// mProductId must be set before this runs, since the yes button reaches OnPurchase, which
	/// reads it. With no stones it goes through the stone shop and reopens itself afterward.
	/// </summary>
	void SetPurchaseDialog(PurchaseText purchaseText) {
		if (PlayerData.Status.Stones <= 0) {
			SetStone(()=> SetPurchaseDialog(purchaseText));
		} else {
			MessageDialog dialog = CommonUI.OpenDialog(MessageDialogPrefab, null, true).GetComponent<MessageDialog>();
			var message = purchaseText.message + PlayerData.Status.Stones + UnitName;
			dialog.SetMessage(purchaseText.title, message);
			dialog.AddButton(NoName, null, "red");
			dialog.AddButton(purchaseText.yesName, OnPurchase, "bule");
		}

	}
	
	void OnPurchase() {
		StartCoroutine(CallBuyProduct(mProductId));
	}
	/// <summary>
	/// Polls each frame until the request is done; on error the global handler takes over and
	/// nothing local changes.
	/// </summary>
	IEnumerator CallBuyProduct(int productId) {
		var gen = new BuyProduct(productId);
		gen.Call();
		while(!gen.isDone)
			yield return null;
		if (gen.error != null) {
			SceneManager.ErrorHandler(gen.error);
		} else {
			var result					        = gen.result;
			PlayerData.Status.Stones            = result.total_stone;
			PlayerData.Status.Gold              = result.total_gold;

			// The local item table is cleared and rebuilt from the response, so items missing from
			// it are dropped; a key that fails to parse is stored under id 0.
			PlayerData.Item.Clear();
			foreach (var key in result.result_item_list.Keys) {
				int id;
				Int32.TryParse(key, out id);
				var item                        = new Item();
				item.Id                         = id;
				item.Count                      = result.result_item_list[key];
				PlayerData.Item[id]             = item;
				if (key == DopingId.ToString()) {
					// Server counts include items added to buttons, so those are subtracted: 3
					// owned with 2 doping buttons active shows 1.
					mDopingNumber               = result.result_item_list[key] - DopingButtons.Count(b => b.isActive);
					Doping.text                 = mDopingNumber.ToString();
				} else if (key == DefenseWallId.ToString()) {
					mDefenseWallNumber          = result.result_item_list[key] - (DefenseWallButton.isActive ? 1 : 0);
					DefenseWall.text            = mDefenseWallNumber.ToString();
				}
			}
		}
	}

	/// <summary>
	/// This screen's root is hidden while the stone shop is open, then shown again before onClose
	/// runs when the shop closes.
	/// </summary>
	void SetStone(Action onClose)
	{
		MessageDialog dialog = CommonUI.OpenDialog(MessageDialogPrefab, null, true).GetComponent<MessageDialog>();
		var message = StoneText.message + PlayerData.Status.Stones + UnitName;
		dialog.SetMessage(StoneText.title, message);
		
		dialog.AddButton(NoName, null, "red");
		dialog.AddButton(StoneText.yesName, delegate { StonePurchaseScene.Open(()=> transform.root.gameObject.SetActive(false), ()=> { transform.root.gameObject.SetActive(true); onClose(); });}, "bule");
	}
	
	/// <summary>
	/// Builds the battle item map from the doping id with the number of active buttons, plus the
	/// wall id with 1 if it is active; an item with nothing active is left out. A missing support
	/// scene sends supporter id 0.
	/// </summary>
	void ChangeBattleScene() {
		int        dopingNumber 		= 0;
		foreach (var button in DopingButtons) {
			if (button.isActive) {
				++dopingNumber;
			}
		}
		var questItems				    = new Dictionary<int, int>();
		if (dopingNumber > 0) {
			questItems.Add(DopingId, dopingNumber);
		}
		if (DefenseWallButton.isActive) {
			questItems.Add(DefenseWallId, 1);
		}
		var quest                       = new Battle.Main.QuestInfo(
			mInfo.questId,
			mInfo.areaManagerId,
			StageList.GetIsEmergency() ? Battle.Main.EventValue.AreaType.Emergency : Battle.Main.EventValue.AreaType.Normal,
			(int)StageList.info.state,
			StageList.GetDifficulty(),
			mInfo.consumptionStamina,
			StageList.info.chapterNo,
			StageList.info.area,
			mInfo.questName);
		SceneManager.ChangeScene("BattleMainScene", new BattleMainSceneContext(quest, PlayerData.Party[mPartyKeys[mNumber]].Id, mInfo.supportSelectionScene != null ? mInfo.supportSelectionScene.suppoterId : 0, questItems), true);
	}

	/// <summary>
	/// The count of active doping buttons is cast straight to AttackUp, so two active buttons pass
	/// the value 2 to every troop member.
	/// </summary>
	void SetDoping() {
		var dopingNumber 		= 0;
		foreach (var button in DopingButtons) {
			if (button.isActive) {
				++dopingNumber;
			}
		}

		foreach (var troopsmember in mTroopsMembers) {
			troopsmember.SetAttack((QuestTroopsMember.AttackUp)dopingNumber);
		}
	}
	/// <summary>
	/// The loading indicator stays up until the using block ends, after the request finishes either
	/// way.
	/// </summary>
	IEnumerator CallGen() {
		using (CommonUI.ShowLoadingIndicator(false)) {
			var gen                 = new ExchangeStone(1, 1);
			gen.Call();
			while(!gen.isDone) yield return null;
			if (gen.error != null) {
				var ex              = gen.error;
				if (ex is WebAPIException) {
					var errorCode   = ((WebAPIException)ex).ErrorCode;
					switch (errorCode) {
					// Error 91006 goes straight to the battle, and 90303 offers the stone shop and
					// then the recovery dialog; other errors go to the global handler.
					case 91006:
						ChangeBattleScene();
						break;
					case 90303:
						SetStone(()=> SetRecoveryDialog());
						break;
					default:
						SceneManager.ErrorHandler(gen.error);
						break;
					}
				} else {
					SceneManager.ErrorHandler(gen.error);
				}
			} else {
				// On success the stones are updated, the recovery time is reset to now and MaxAP
				// is added to AP; the battle is not started here.
				var result               = gen.result;
				PlayerData.Status.Stones = result.total_stones;
				PlayerData.Status.RecoveryTime = WebAPI.Time.Now;
				PlayerData.Status.AP += PlayerData.Status.MaxAP;
			}
		}
	}
}
