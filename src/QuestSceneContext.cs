using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System;

public class QuestSceneContext : ISceneContext
{
	
	public const string PATH_BACKGROUND = "Quest/BackGround/";
	public const string PATH_ITEM_DOPING = "Item/item_icon_501001";
	public const string PATH_ITEM_DEFENSEWALL = "Item/item_icon_501002";
	
	private AssetLoader mAssets;
	private Data.Gen.MstCardMotion mCharacterMotion;
	private bool mDisposed = false;
	private int mAreaManagerId;
	private string mAreaPrefecture;
	private string mDescription;
	private int mDifficulity;
	private string mItemName;
	private int mItemCount;

	private Data.Player.Party mParty;

	private WebAPI.Gen.GetUserAreaList.GetUserAreaListResponse mUserAreaListResponse;
	private WebAPI.Gen.GetItemList.GetItemListResponse mItemListResponse;

	public QuestSceneContext(int areaManagerId = 0)
	{
		mAreaManagerId = areaManagerId;
	}

	public QuestSceneContext(string areaPrefecture, string description, int difficulity) {
		mAreaPrefecture = areaPrefecture;
		mDescription = description;
		mDifficulity = difficulity;
	}

	public QuestSceneContext(string areaPrefecture, string itemName, int itemCount, int difficulity) {
		mAreaPrefecture = areaPrefecture;
		mItemName = itemName;
		mItemCount = itemCount;
		mDifficulity = difficulity;
	}

	public Data.Player.Party party
	{
		get
		{
			return this.mParty;
		}

		set
		{
			this.mParty = value;
		}
	}

	public int areaManagerId
	{
		get {
			return mAreaManagerId;
		}
	}

	public string areaPrefecture
	{
		get {
			return mAreaPrefecture;
		}
	}

	public string itemName
	{
		get {
			return mItemName;
		}
	}

	public int itemCount
	{
		get {
			return mItemCount;
		}
	}

	public string description
	{
		get {
			return mDescription;
		}
	}

	public int difficulity
	{
		get {
			return mDifficulity;
		}
	}

	public AssetLoader assets
	{
		get
		{
			return mAssets;
		}
	}

	public Data.Gen.MstCardMotion characterMotion
	{
		get
		{
			return mCharacterMotion;
		}
	}




	public bool isNew
	{
		get {
			return mUserAreaListResponse.new_area_flg == 1;
		}
	}

	public WebAPI.Gen.GetUserAreaList.GetUserAreaListResponse userAreaListResponse
	{
		get
		{
			return mUserAreaListResponse;
		}
	}

	public WebAPI.Gen.GetItemList.GetItemListResponse itemListResponse
	{
		get
		{
			return mItemListResponse;
		}
	}

	public IEnumerator PreLoad()
	{
		var getUserAreaList = new WebAPI.Gen.GetUserAreaList(true);

		var resources = new List<string>();

		// Response is read before any asset is prepared; the same object is stored in
		// mUserAreaListResponse only at the end, so isNew fails with a null reference until
		// PreLoad has run to completion.
		var response = getUserAreaList.Response;

		// 地域
		if (response.runningArea != null) {
			foreach (var qit in response.runningArea) {
				foreach (var qu in qit.Value) {
					var path = qu.Value.card_info.GetIconPath();
					// Several areas can share a card, so paths are de-duplicated to avoid
					// preparing the same icon twice.
					if (!resources.Contains(path))
						resources.Add(path);
				}
			}
		}

		// エリアマネージャー
		if (response.runAreaManager != null) {
			foreach (var qit in response.runAreaManager) {
				foreach (var qu in qit.Value) {
					var path = qu.Value.card_info.GetIconPath();
					if (!resources.Contains(path))
						resources.Add(path);
				}
			}
		}

		var getItemList = new WebAPI.Gen.GetItemList(null, true);

		mItemListResponse = getItemList.Response;

		// 表示したいアイテム
		if (mItemListResponse.userItemListSpecialItemSmashOnly != null) {
			foreach (var userItemListSpecialItemSmashOnlyEntry in mItemListResponse.userItemListSpecialItemSmashOnly) {
				var item = userItemListSpecialItemSmashOnlyEntry.Value.item_info;
				// Only the single pickup item's icon is preloaded; every other special item is
				// skipped.
				if (item.id != Data.Gen.Gen_Defines.PICKUP_ITEM_ID_0000001) {
					continue;
				}
				var path = item.GetIconPath();
				if (!resources.Contains(path))
					resources.Add(path);
			}
		}

		mAssets = new AssetLoader();
		// Redirects the "ui" and "ui.character.tachie" bundles to "quest_03" for this loader only.
		mAssets.preferenceChangeAB = new Dictionary<string, string> {
			{"ui", "quest_03"},
			{"ui.character.tachie", "quest_03"},
		};

		var allResources = new List<string>{
			AssetDataPathQuest._UIPrefab_QuestTopPanel,
			AssetDataPathQuest._UIPrefab_QuestIchiran01,
			AssetDataPathQuest._UIPrefab_QuestIchiran02,
			AssetDataPathQuest._UIPrefab_QuestIchiran03,
			AssetDataPath._UICommonPath_head_title_panel_quest,
			AssetDataPath._UICommonPath_sozai_button_button_Panel_tob,
			AssetDataPath._UICommonPath_button_button_03_0_99_override_controller,
			AssetDataPath._UICommonPath_button_button_23_0_29_override_controller,
			AssetDataPath._UICommonPath_button_button_13_0_29_override_controller,
		};

		allResources.Add("Quest/sozai/Title_Quest");
		allResources.Add("Quest/QuestTop/Top_Panel0");
		allResources.Add("UI/sozai/label_pagenation_tencontrol_1");
		allResources.Add("UI/sozai/icon_PagenationController");

		foreach (var item in resources) {
			allResources.Add(item);
		}

		// アイコンを最初にロードする
		var iconResources = allResources.Where(item =>  item.Contains("_icon_"));
		var otherResources = allResources.Where(item =>  !item.Contains("_icon_"));

		foreach (var item in iconResources) {
			mAssets.Add(item);
		}

		foreach (var item in otherResources) {
			mAssets.Add(item);
		}

		// キャラクタモーションをロードする
		var check = 0;
		// With several party cards, mCharacterMotion ends up describing the last non-null card
		// that has motions, always at motion index 0.
		if (mParty != null) foreach (var card in mParty.cards)
		{
			if(card  == null) continue;
			var cmlist = Data.Gen.MstTableCache.CardMotion.GetMstCardMotionList(card.index);
			if(cmlist == null || cmlist.Count == 0) continue;
			
			
			var loadresources = cmlist.Where(item2 =>  item2.filename != null);
			foreach (var itemidx in loadresources)
			{
				if(itemidx == null || itemidx.filename == null || itemidx.filename.Length == 0) continue;
				// Bit n of check marks that motion_index n was loaded, e.g. indices 0 and 1 give
				// check = 0b11.
				check |= (int)1 << itemidx.motion_index;
				mAssets.Add(string.Format("Motion/{0}", itemidx.filename));
			}

			mCharacterMotion = new Data.Gen.MstCardMotion();
			mCharacterMotion.filename = cmlist[0].filename;
			mCharacterMotion.motion_index = 0;
		}
		
		// Bit 1 clear means no motion with index 1 was loaded, so the character resource is
		// prepared separately.
		if((check & 2) == 0 && mCharacterMotion != null)
		{
			var resource = mCharacterMotion.GetCharacter();
			if(resource != null)
			{
				mAssets.Add(resource);
			}
		}

		// Always prepares motions 1 to 5 of one fixed character file, whatever the party holds.
		for (int i = 1; i <= 5; i++){
			var item = new Data.Gen.MstCardMotion();
			item.filename = "ch024_10100_1";
			item.motion_index = i;
			var resource = item.GetCharacter();
			mAssets.Add(resource);
		}
		mAssets.Load();
		while (!mAssets.isDone) {
			yield return null;
		}
		if (mAssets.error != null) throw mAssets.error;
		mUserAreaListResponse = getUserAreaList.Response;
	}

	/// <summary>
	/// Guarded by mDisposed so a second call does nothing; mAssets is nulled after disposal.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (!mDisposed)
		{
			if (mAssets != null)
			{
				mAssets.Dispose();
				mAssets = null;
			}
			mDisposed = true;
		}
	}
}
