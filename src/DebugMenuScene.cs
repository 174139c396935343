#if UNITY_EDITOR || UNITY_DEBUG || BUILD_TYPE_DEBUG || BUILD_TYPE_DEVELOPMENT

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

/// <summary>
/// DebugMenuScene.
/// </summary>
public class DebugMenuScene : MonoBehaviour
{
	#region fields
	/// <summary>BackButton.</summary>
	public UIButton BackButton;

	/// <summary>Console.</summary>
	public UILabel Console;

	/// <summary>cardMenu.</summary>
	public DebugMenuScene.CardMenu cardMenu;

	/// <summary>statusMenu.</summary>
	public DebugMenuScene.StatusMenu statusMenu;
	#endregion

	#region static methods
	/// <summary>Open this scene.</summary>
	public static void Open() {
		Application.LoadLevel("__DebugMenuScene");
	}
	#endregion

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake() {

		CommonUI.Instance.Header.gameObject.SetActive(false);
		CommonUI.Instance.Footer.gameObject.SetActive(false);

		this.cardMenu.Menu = this;
		this.statusMenu.Menu = this;

		this.cardMenu.Init();
		this.statusMenu.Init();

		EventDelegate.Add(this.BackButton.onClick, this.Back);
	}

	private void Back() {
		Destroy(this.gameObject);
		PlayerDataManager.GetInfo (PlayerDataManager.InfoKey.Player, PlayerDataManager.InfoKey.Card, PlayerDataManager.InfoKey.Item)
			.Subscribe(_ => {
				SceneManager.ChangeScene<MypageSceneContext>("MypageScene", new MypageSceneContext(), false);
		});
	}

	#region CardMenu
	/// <summary>Card menu.</summary>
	[Serializable]
	public class CardMenu
	{
		/// <summary>Menu.</summary>
		[NonSerialized]
		public DebugMenuScene Menu;

		/// <summary>ListNodePrefab.</summary>
		public GameObject ListNodePrefab;

		/// <summary>ListView.</summary>
		public UIScrollView ListView;

		/// <summary>GiveButton.</summary>
		public UIButton GiveButton;

		private Dictionary<GameObject, Data.Gen.MstCardInfo> infoTable;
		private Data.Gen.MstCardInfo selection;
		private UILabel centeredLabel;

		/// <summary>
		/// Init this instance.
		/// </summary>
		public void Init() {
			this.infoTable = MasterData.All<Data.Gen.MstCardInfo>().ToDictionary(info => {
				var node = NGUITools.AddChild(this.ListView.gameObject, this.ListNodePrefab);
				node.name = string.Format("ListNode_{0}", info.Id);

				var label = node.GetComponentInChildren<UILabel>();
				label.text = string.Format("{0}: [{3}]{1} {2}", info.Id, info.mci_alias, info.mci_name, info.mci_rarity);
				return node;
			});

			this.ListView.GetComponent<UICenterOnChild>().onCenter += this.OnCenterCallback;
			this.ListView.GetComponent<UIGrid>().Reposition();

			EventDelegate.Add(this.GiveButton.onClick, this.GiveCard);
		}

		private void OnCenterCallback(GameObject centered) {
			if (this.centeredLabel != null) {
				this.centeredLabel.color = Color.white;
			}

			this.centeredLabel = centered.GetComponentInChildren<UILabel>();
			this.centeredLabel.color = Color.green;

			this.selection = this.infoTable[centered];
			this.Menu.Console.text = string.Format("{0} : {1} {2}を選択.", this.selection.Id, this.selection.mci_alias, this.selection.mci_name);
		}

		private void GiveCard() {
			if (this.selection == null) {
				this.Menu.Console.text = string.Format("カードが選択されていません.");
				return;
			}

			this.Menu.Console.text = string.Format("{0} : {1} {2}を付与します.", this.selection.Id, this.selection.mci_alias, this.selection.mci_name);
			var request = new WebAPI.Gen.AddCardData((int)selection.mci_id, 1, 1);
			request.Call();

			request.ToObservable().Subscribe(_ => {
				this.Menu.Console.text = string.Format("{0} : {1} {2}の付与に成功しました.", this.selection.Id, this.selection.mci_alias, this.selection.mci_name);
				}, ex => {
					this.Menu.Console.text = string.Format("{0} : {1} {2}の付与に失敗しました.", this.selection.Id, this.selection.mci_alias, this.selection.mci_name);
					Debug.LogError(ex.Message);
				});
		}
	}
	#endregion

	#region StatusMenu
	/// <summary>Status menu.</summary>
	[Serializable]
	public class StatusMenu
	{
		/// <summary>Menu.</summary>
		[NonSerialized]
		public DebugMenuScene Menu;

		/// <summary>InputField.</summary>
		public UIInput InputField;

		/// <summary>TypeSelection.</summary>
		public UIPopupList TypeSelection;

		/// <summary>GiveButton.</summary>
		public UIButton GiveButton;

		private Dictionary<object, string> selectionTable;

		/// <summary>
		/// Init this instance.
		/// </summary>
		public void Init() {
			this.selectionTable = new Dictionary<object, string>{
				{ 1, "鬼呪石" },
				{ 2, "メダル" },
				{ 5, "ゴールド" },
				{ 6, "カード経験値" },
			};

			var values = this.selectionTable.Keys.ToList();
			this.TypeSelection.itemData = values;

			var labels = this.selectionTable.Values.ToList();
			this.TypeSelection.items = labels;

			EventDelegate.Add(this.GiveButton.onClick, this.GivePoint);
		}

		private void GivePoint() {
			int point;
			if(!int.TryParse(this.InputField.value, out point)) {
				point = 0;
			}

			this.Menu.Console.text = string.Format("{0}{1}を付与します.", point, this.TypeSelection.value);
			var request = new WebAPI.Gen.AddPlayerStatusData((int)TypeSelection.data, point);
			request.Call();

			request.ToObservable().Subscribe(_ => {
				this.Menu.Console.text = string.Format("{0}{1}の付与に成功しました.", point, this.TypeSelection.value);
			}, ex => {
				this.Menu.Console.text = string.Format("{0}{1}の付与に失敗しました.", point, this.TypeSelection.value);
				Debug.LogError(ex.Message);
			});
		}
	}
	#endregion
}
#endif
