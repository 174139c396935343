#if UNITY_EDITOR || UNITY_DEBUG || BUILD_TYPE_DEBUG || BUILD_TYPE_DEVELOPMENT

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// DebugBootMenuScene.
/// </summary>
public class DebugBootMenuScene : MonoBehaviour
{
	#region foeldrs
	/// <summary>Version.</summary>
	public UILabel Version;

	/// <summary>GameStartButton.</summary>
	public UIButton GameStartButton;

	/// <summary>userMenu.</summary>
	public DebugBootMenuScene.UserMenu userMenu;

	/// <summary>optionMenu.</summary>
	public DebugBootMenuScene.OptionMenu optionMenu;

	/// <summary>serverMenu.</summary>
	public DebugBootMenuScene.ServerMenu serverMenu;

	private static Action mCallback;
	#endregion

	#region static methods
	/// <summary>Open the specified callback.</summary>
	/// <param name="callback">Callback.</param>
	public static void Open(Action callback)
	{
		mCallback = callback;
		Application.LoadLevel("__DebugBootMenuScene");
	}
	#endregion

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake() {
		this.userMenu.Menu = this;
		this.optionMenu.Menu = this;
		this.serverMenu.Menu = this;

		this.userMenu.Init();
		this.optionMenu.Init();
		this.serverMenu.Init();

		this.Version.text = string.Format("version {0}({1})", AppInfo.info.version, AppInfo.info.versionCode);

		EventDelegate.Add(this.GameStartButton.onClick, this.GameStart);
	}

	/// <summary>ゲーム開始.</summary>
	private void GameStart() {
		Destroy(this.gameObject);

		if ((bool)(this.optionMenu.LogViewerSelector.data)) {
			Application.LoadLevelAdditive("__DebugUIScene");
		}
			
		if (this.optionMenu.UseAssetBundleSelector.data != null) {
			if (!((bool)(this.optionMenu.UseAssetBundleSelector.data))) {
				// リソースから読み込む
				WebAPI.WebAPIConf.UseResources = true;
			}
		}

		Debug.Log("useResource = " + WebAPI.WebAPIConf.UseResources);

		var serverdata = this.serverMenu.ServerSelector.data as ServerMenu.ServerData;

		WebAPI.WebAPIConf.ServerPath = serverdata.serverPath;
		WebAPI.WebAPIConf.StorageServerPath = serverdata.storageServerPath;
		WebAPI.WebAPIConf.contentType = (WebAPI.WebAPIConf.ContentType)this.serverMenu.RequestSelector.data;
		WebAPI.WebAPIConf.viewType = (WebAPI.WebAPIConf.ViewType)this.serverMenu.ResultSelector.data;

		if (mCallback != null) {
			mCallback();
			mCallback = null;
		}
	}

	#region UserMenu
	/// <summary>User menu.</summary>
	[Serializable]
	public class UserMenu
	{
		/// <summary>Menu.</summary>
		[NonSerialized]
		public DebugBootMenuScene Menu;

		/// <summary>UserID.</summary>
		public UILabel UserID;

		/// <summary>GUID.</summary>
		public UILabel GUID;

		/// <summary>ClearButton.</summary>
		public UIButton ClearButton;

		private bool confirm;

		/// <summary>
		/// Init this instance.
		/// </summary>
		public void Init() {
			var opt = PlayerOption.Load();
			this.UserID.text = string.Format("PlayerID={0}", opt.PlayerID);
			this.GUID.text = string.Format("DeviceID={0}", opt.DeviceID);
			EventDelegate.Add(this.ClearButton.onClick, this.OnTapClear);
		}

		private void OnTapClear() {
			if (!this.confirm) {
				this.ClearButton.normalSprite = "button_m_red";
				this.ClearButton.pressedSprite = "button_m_red_on";
				this.ClearButton.GetComponentInChildren<UILabel>().text = "削除確認";
				this.confirm = true;
			} else {
				this.ClearButton.gameObject.SetActive(false);
				DataStorage.Prefs.Clear();
				DataStorage.Temp.Clear();
				PlayerOption opt = new PlayerOption();
				opt.Save();
				this.UserID.text = string.Empty;
				this.GUID.text = string.Empty;
			}
		}
	}
	#endregion

	#region OptionMenu
	/// <summary>Option menu.</summary>
	[Serializable]
	public class OptionMenu
	{
		/// <summary>Menu.</summary>
		[NonSerialized]
		public DebugBootMenuScene Menu;

		/// <summary>LogViewerSelector.</summary>
		public UIPopupList LogViewerSelector;

		/// <summary>UseAssetBundle.</summary>
		public GameObject UseAssetBundle;

		/// <summary>UseAssetBundleSelector.</summary>
		public UIPopupList UseAssetBundleSelector;

		/// <summary>CheckCRC.</summary>
		public GameObject CheckCRC;

		/// <summary>CheckCRCSelector.</summary>
		public UIPopupList CheckCRCSelector;

		/// <summary>
		/// Init this instance.
		/// </summary>
		public void Init() {
			var dict = new Dictionary<object, string> { { true, "ON" }, { false, "OFF" } };

			var values = dict.Keys.ToList();
			var labels = dict.Values.ToList();

			this.LogViewerSelector.itemData = values;
			this.LogViewerSelector.items = labels;
			this.LogViewerSelector.value = dict[false];

			this.UseAssetBundle.SetActive(false);
			this.CheckCRC.SetActive(false);
		}
	}
	#endregion

	#region ServerMenu
	/// <summary>Server menu.</summary>
	[Serializable]
	public class ServerMenu
	{
		/// <summary>Menu.</summary>
		[NonSerialized]
		public DebugBootMenuScene Menu;

		/// <summary>ServerSelector.</summary>
		public UIPopupList ServerSelector;

		/// <summary>ServerPath.</summary>
		public UILabel ServerPath;

		/// <summary>AssetServerPath.</summary>
		public UILabel AssetServerPath;

		/// <summary>RequestSelector.</summary>
		public UIPopupList RequestSelector;

		/// <summary>ResultSelector.</summary>
		public UIPopupList ResultSelector;

		/// <summary>
		/// Init this instance.
		/// </summary>
		public void Init() {
			var svList = new List<ServerData> {
				new ServerData { name = "DEV1", serverPath = "http://dev1.api.example", storageServerPath = "https://storage.example/data/DEV1/JP"},
				new ServerData { name = "QA1", serverPath = "http://qa1.api.example", storageServerPath = "https://storage.example/data/QA1/JP" },
				new ServerData { name = "DEV2", serverPath = "http://dev2.api.example", storageServerPath = "https://storage.example/data/DEV2/JP" },
				new ServerData { name = "QA2", serverPath = "http://qa2.api.example", storageServerPath = "https://storage.example/data/QA2/JP" },
				new ServerData { name = "STG", serverPath = "https://stg.api.example", storageServerPath = "https://storage.example/data/STG/JP"},
				new ServerData { name = "PRDUCT", serverPath = "https://api.example", storageServerPath = "https://storage.example/data/REL/JP"},
			};
			this.ServerSelector.itemData = svList.Cast<object>().ToList();
			this.ServerSelector.items = svList.Select(x => x.name).ToList();

			EventDelegate.Add(this.ServerSelector.onChange, this.UpdatePathLabel);

			var reqList = new[] {
				new { name = "Form", type = WebAPI.WebAPIConf.ContentType.Form },
				new { name = "Msgpack", type = WebAPI.WebAPIConf.ContentType.Msgpack }
			};
			this.RequestSelector.itemData = reqList.Select(x => x.type).Cast<object>().ToList();
			this.RequestSelector.items = reqList.Select(x => x.name).ToList();

			var resList = new[] {
				new{ name = "Json", type = WebAPI.WebAPIConf.ViewType.Json },
				new{ name = "Msgpack", type = WebAPI.WebAPIConf.ViewType.Msgpack }
			};
			this.ResultSelector.itemData = resList.Select(x => x.type).Cast<object>().ToList();
			this.ResultSelector.items = resList.Select(x => x.name).ToList();
		}

		private void UpdatePathLabel() {
			var v = this.ServerSelector.data as ServerData;
			if (v != null) {
				this.ServerPath.text = v.serverPath;
				this.AssetServerPath.text = v.storageServerPath;
			}
		}

		/// <summary>Server data.</summary>
		public class ServerData
		{
			/// <summary>name.</summary>
			public string name;

			/// <summary>serverPath.</summary>
			public string serverPath;

			/// <summary>storageServerPath.</summary>
			public string storageServerPath;
		}
	}
	#endregion
}

#endif
