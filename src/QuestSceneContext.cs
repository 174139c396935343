/*
 * Prepares the data and assets the quest scene needs. PreLoad is a coroutine that fetches the
 * user's area list, collects party card icons and background paths without duplicates, fetches the
 * item list, then loads every collected asset through one AssetLoader with icon paths first.
 * Callers must run PreLoad to completion before reading assets, itemListResponse,
 * userAreaListResponse or isNew, because those fields are filled inside it. Any request or load
 * error is rethrown from the coroutine. Dispose releases the loader once, and later calls do
 * nothing.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System;

public class QuestSceneContext : ISceneContext
{
	
	/// <summary>
	/// Prefix for background assets. PreLoad appends each area image name to it with the extension
	/// cut off.
	/// </summary>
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

	/// <summary>
	/// Sets only the area id. The other constructors leave it at 0 and set the prefecture and
	/// difficulty, plus either a description or an item name and count.
	/// </summary>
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
			// True when the area list response reports new_area_flg as exactly 1; any other value
			// gives false.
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
		// Each request is polled once per frame by yielding null until isDone. Its error is then
		// thrown, so the caller sees the failure before any asset loading starts.
		var getUserAreaList = new WebAPI.Gen.GetUserAreaList();
		getUserAreaList.Call();
		while (!getUserAreaList.isDone) {
			yield return null;
		}
		if (getUserAreaList.error != null) throw getUserAreaList.error;

		var resources = new List<string>();

		// The response is stored in mUserAreaListResponse only at the end, so isNew fails with a
		// null reference until PreLoad has run to completion.
		var response = getUserAreaList.result;

		// 部隊のカード
		foreach (var party in PlayerData.Party.Values) {
			foreach (var card in party.GetMembers()) {
				if (card == null) continue;
				var path = card.GetInfo().GetIconPath();
				// Several parties can share a card, so paths are de-duplicated to avoid
				// preparing the same icon twice.
				if (!resources.Contains(path))
					resources.Add(path);
			}
		}

		// 背景、エリアと防衛エリアの背景画像の拡張子を除いたもの
		foreach (var userAreaList in response.user_area_list.Values) {
			// Flattens the nested area dictionaries into one sequence of background image names.
			// Defense areas are added only when that map exists.
			var areas = userAreaList.Values.SelectMany(x => x.Values.Select(area => area.background_img));
			if (userAreaList.defense_area != null)
				areas = areas.Concat(userAreaList.defense_area.Values.Select(area => area.background_img));
			foreach (var image in areas) {
				// Keeps the text before the first dot, so an image named bg01.png becomes
				// Quest/BackGround/bg01.
				var path = PATH_BACKGROUND + image.Substring(0, image.IndexOf("."));
				if (!resources.Contains(path))
					resources.Add(path);
			}
		}

		var getItemList = new WebAPI.Gen.GetItemList();
		getItemList.Call();
		while (!getItemList.isDone) {
			yield return null;
		}
		if (getItemList.error != null) throw getItemList.error;

		mItemListResponse = getItemList.result;

		// 表示したいアイテム
		resources.Add(PATH_ITEM_DOPING);
		// Like the doping icon above, this is added without the duplicate check. Both paths
		// contain _icon_, so they land in the icon group below.
		resources.Add(PATH_ITEM_DEFENSEWALL);

		mAssets = new AssetLoader();
		// The loader's preference map is set right after construction, before any path is added or
		// Load is called.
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
		// Where is lazy, but allResources is complete before either sequence is enumerated. Paths
		// containing _icon_ go to the loader ahead of all others, and each group keeps its
		// relative order.
		var otherResources = allResources.Where(item =>  !item.Contains("_icon_"));

		foreach (var item in iconResources) {
			mAssets.Add(item);
		}

		foreach (var item in otherResources) {
			mAssets.Add(item);
		}

		mAssets.Load();
		while (!mAssets.isDone) {
			yield return null;
		}
		if (mAssets.error != null) throw mAssets.error;
		mUserAreaListResponse = response;
	}

	protected virtual void Dispose(bool disposing)
	{
		// The mDisposed guard makes repeated calls do nothing. Nulling mAssets makes the assets
		// getter return null afterward.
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
