// Stand-in for the QuestScene scene asset (Unity's part): the objects the scene holds, the links between them and the components beside each script, as the editor sets them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public class QuestSceneAsset : MonoBehaviour
	{
		// The scene's objects are made inactive and woken together, as a loaded scene is.
		void Awake()
		{
			var root = new GameObject("UIRoot");
			root.SetActive(false);
			root.transform.SetParent(transform, false);
			root.AddComponent<UIRoot>();

			var scene = Child(root, "QuestScene", typeof(QuestScene)).GetComponent<QuestScene>();
			var tutorial = Get<QuestTutorialController>(scene, "QuestTutorialController");
			var events = Get<QuestEventButton>(scene, "EventButton");
			events.gameObject.name = "QuestEventButton";
			events.gameObject.AddComponent<UISprite>();
			EventDelegate.Add(Get<UIButton>(events, "StoryButton").onClick, events.OnClickStory);
			EventDelegate.Add(Get<UIButton>(events, "EventButton").onClick, events.OnClickEvent);
			Link(events, "Scene", scene);
			Link(events, "QuestTutorialController", tutorial);
			Link(tutorial, "StoryCollider", Get<UIButton>(events, "StoryButton").gameObject.AddComponent<BoxCollider>());
			Get<UIButton>(events, "EventButton").gameObject.AddComponent<BoxCollider>();
			// Made anew here, not as the engine makes a field's object so deep, so their dialogs are whole.
			var ranking = Get<GameObject>(events, "RankingButton");
			ranking.AddComponent<UIButton>();
			ranking.AddComponent<QuestRankingButton>();
			var notice = Child(events.gameObject, "Notice", typeof(QuestNotice)).GetComponent<QuestNotice>();
			Link(events, "Notice", notice);
			var vampire = Child(events.gameObject, "VampireMakie", typeof(QuestVampireMakie)).GetComponent<QuestVampireMakie>();
			Link(events, "VampireMakie", vampire);
			Link(notice, "Scene", scene);
			Link(notice, "TutorialController", tutorial);
			// The new area's effect is hidden till the notice shows it.
			Get<Animation>(notice, "NewAreaOpen").gameObject.SetActive(false);
			// The reward of a cleared area, a dialog copied from this hidden one, and the difficulties it names by number.
			var reward = Get<GameObject>(notice, "RewardDialog");
			EventDelegate.Add(Child(reward, "RewardYes", typeof(UIButton)).GetComponent<UIButton>().onClick, reward.AddComponent<QuestRewardDialog>().OnClickYes);
			reward.SetActive(false);
			Set(notice, "DifficultyName", new[] { "DifficultyName0", "DifficultyName1", "DifficultyName2", "DifficultyName3" });

			// The story and event wheels of area banners, five slots each with the middle one in front.
			var story = Wheel(root, "StoryQuestWheel");
			var eventWheel = Wheel(root, "EventQuestWheel");
			SetWheel(events, "StoryQuestInfo", story);
			SetWheel(events, "EventQuestInfo", eventWheel);
			Link(vampire, "ScrollWheel", story);
			Link(tutorial, "ScrollWheel", story);
			Link(tutorial, "Scene", scene);

			// The map: a marker for each story area, joined by lines.
			var map = Get<QuestMap>(events, "Map");
			var parts = new QuestMapParts[3];
			for (int i = 0; i < parts.Length; i++)
			{
				parts[i] = Child(map.gameObject, "MapParts" + i, typeof(QuestMapParts)).GetComponent<QuestMapParts>();
			}
			Set(map, "Parts", parts);
			Get<GameObject>(map, "LinePrefab").AddComponent<QuestMapLine>();
			Child(root, "QuestLightDark", typeof(QuestLightDark));

			// The background of the area in front and the character walking the map, told by the wheels and the category buttons.
			var background = Child(root, "QuestBackground", typeof(UITexture), typeof(QuestBackground)).GetComponent<QuestBackground>();
			Link(background, "Map", map.gameObject);
			Link(background, "Scene", scene);
			Link(background, "EventButton", events);
			var walker = Child(map.gameObject, "QuestMapCharacter", typeof(QuestMapCharacter)).GetComponent<QuestMapCharacter>();
			Link(walker, "Map", map);
			Link(walker, "Scene", scene);
			Set(story, "NumberReceives", new[] { background.gameObject, walker.gameObject });
			Set(eventWheel, "NumberReceives", new[] { background.gameObject });
			Set(events, "ReceiveClickEvents", new[] { background.gameObject });

			// The stage list, its difficulty tabs, the banners it makes and the defense area's release.
			var list = Child(root, "StageList", typeof(QuestStageList)).GetComponent<QuestStageList>();
			Link(list, "EventButton", events);
			Link(list, "Scene", scene);
			Link(list, "Quest", list.gameObject);
			Get<UISprite>(list, "Title").gameObject.AddComponent<UILabel>();
			var tabs = new[] { "UsuallyButton", "SeverityButton", "DemonButton" };
			for (int i = 0; i < tabs.Length; i++)
			{
				Set(Get<UIButton>(list, tabs[i]).gameObject.AddComponent<QuestDifficultyTab>(), "Difficulty", (QuestStageList.Difficulty)i);
			}
			var scrollView = Get<QuestScrollView>(list, "QuestScrollView");
			scrollView.gameObject.AddComponent<UIPanel>();
			var banner = Get<GameObject>(list, "QuestBannerPrefab").GetComponent<QuestBanner>();
			Set(banner, "EvalutionIcons", new[] { Child(banner.gameObject, "EvalutionIcon", typeof(UISprite)).GetComponent<UISprite>() });
			banner.gameObject.AddComponent<Animator>();
			banner.gameObject.AddComponent<BoxCollider>();
			var request = Get<QuestRequestButton>(list, "RequestButton");
			request.gameObject.AddComponent<UIButton>();
			request.transform.SetParent(Get<GameObject>(list, "Request").transform, false);
			Link(request, "StageList", list);

			// The sortie panel beside the list: the parties to page through, the items and the sortie.
			var confirm = Get<QuestConfirm>(list, "Confirm");
			confirm.transform.SetParent(root.transform, false);
			var target = Get<GameObject>(confirm, "Target");
			var children = new List<Transform>();
			foreach (Transform child in confirm.transform) if (child.gameObject != target) children.Add(child);
			foreach (var child in children) child.SetParent(target.transform, false);
			target.SetActive(false);
			Link(confirm, "Scene", scene);
			Link(confirm, "StageList", list);
			Link(confirm, "EventButton", events);
			var scrollBanner = Get<QuestScrollBanner>(confirm, "ScrollBanner");
			scrollBanner.gameObject.AddComponent<UIPanel>();
			Get<GameObject>(scrollBanner, "lights").AddComponent<UIGrid>();
			var troops = Get<GameObject>(confirm, "BannerPrefab").AddComponent<QuestTroopsBanner>();
			Get<GameObject>(troops, "Team").AddComponent<UIGrid>();
			var member = Get<GameObject>(troops, "MemberPrefab").AddComponent<QuestTroopsMember>();
			Get<GameObject>(member, "CardIconPrefab").AddComponent<CharacterCardIcon>();
			member.gameObject.AddComponent<UIButton>();
			Get<GameObject>(confirm, "LightPrefab").AddComponent<UISprite>();
			var dopings = new QuestItemButton[3];
			for (int i = 0; i < dopings.Length; i++)
			{
				dopings[i] = Item(Child(target, "DopingButton" + i).AddComponent<QuestItemButton>(), confirm);
			}
			Set(confirm, "DopingButtons", dopings);
			var wall = Item(Get<QuestItemButton>(confirm, "DefenseWallButton"), confirm);
			Set(wall, "OnAddItemFunction", "OnAddDefenseWall");
			Set(wall, "OnReleaseItemFunction", "OnReleaseDefenseWall");
			var sortie = Child(target, "Sortie", typeof(UIButton), typeof(BoxCollider));
			EventDelegate.Add(sortie.GetComponent<UIButton>().onClick, confirm.OnClickSortie);
			Link(tutorial, "Sortie", sortie.GetComponent<Collider>());
			EventDelegate.Add(Get<UIWidget>(scrollBanner, "NextButton").gameObject.AddComponent<UIButton>().onClick, scrollBanner.OnClickNext);
			EventDelegate.Add(Get<UIWidget>(scrollBanner, "PrevButton").gameObject.AddComponent<UIButton>().onClick, scrollBanner.OnClickPrev);
			var back = Child(target, "ConfirmReturn", typeof(UIButton), typeof(QuestConfirmReturn)).GetComponent<QuestConfirmReturn>();
			Link(back, "Quest", list.gameObject);
			Link(back, "Confirm", confirm);

			// The return button: closes the stage list, or goes home.
			var ret = Child(root, "ReturnButton", typeof(UIButton), typeof(QuestReturnButton)).GetComponent<QuestReturnButton>();
			Link(ret, "QuestScrollView", scrollView);
			Link(ret, "Window", list.gameObject);
			Link(ret, "EventButton", events);

			Set(scene, "receiveGameObjects", new[] { events.gameObject, confirm.gameObject });
			foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true)) if (c.GetType().Name.StartsWith("Quest")) Name(c);
			root.SetActive(true);
		}

		// A wheel and its banners: a QuestAreaBanner with its QuestStageButton on each, the middle one the front banner.
		static QuestScrollWheel Wheel(GameObject root, string name)
		{
			var wheel = Child(root, name, typeof(QuestScrollWheel)).GetComponent<QuestScrollWheel>();
			var banners = new QuestAreaBanner[5];
			for (int i = 0; i < banners.Length; i++)
			{
				var go = i == 2 ? Get<QuestAreaBanner>(wheel, "InitActiveBanner").gameObject : Child(wheel.gameObject, "AreaBanner" + i);
				go.AddComponent<UISprite>();
				go.AddComponent<UIButton>();
				go.AddComponent<Animator>();
				go.AddComponent<BoxCollider>();
				banners[i] = go.GetComponent<QuestAreaBanner>() ?? go.AddComponent<QuestAreaBanner>();
				Link(banners[i], "StageButton", go.AddComponent<QuestStageButton>());
			}
			Set(banners[2], "IsCenter", true);
			Set(wheel, "Banners", banners);
			return wheel;
		}

		static void SetWheel(QuestEventButton events, string field, QuestScrollWheel wheel)
		{
			var info = Get<QuestEventButton.Info>(events, field);
			info.scrollWheel = wheel;
			Set(events, field, info);
		}

		// An item slot: a tap reaches it through QuestLongPress, and it tells the confirm panel.
		static QuestItemButton Item(QuestItemButton button, QuestConfirm confirm)
		{
			button.gameObject.AddComponent<UISprite>();
			button.gameObject.AddComponent<BoxCollider>();
			Link(button.gameObject.AddComponent<QuestLongPress>(), "ReceiveGameObject", button.gameObject);
			Get<GameObject>(button, "Item").AddComponent<UITexture>();
			Link(button, "receiveGameObject", confirm.gameObject);
			return button;
		}

		static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			foreach (var type in components) go.AddComponent(type);
			return go;
		}

		static FieldInfo Field(object target, string field)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			throw new ArgumentException(target.GetType().Name + " has no field " + field);
		}

		static T Get<T>(object target, string field)
		{
			return (T)Field(target, field).GetValue(target);
		}

		static void Set(object target, string field, object value)
		{
			Field(target, field).SetValue(target, value);
		}

		// A link to another object of the scene: the object the engine made for the field is dropped.
		static void Link(object target, string field, object value)
		{
			var made = Field(target, field).GetValue(target);
			var go = made is Component ? ((Component)made).gameObject : made as GameObject;
			if (go != null)
			{
				go.SetActive(false);
				go.transform.SetParent(null, false);
				Destroy(go);
			}
			Set(target, field, value);
		}

		// The designer's strings that the scripts rely on get the field's name: the dialogs' button labels (a button is
		// found by its label), the messages given to string.Format and the vampire call's gray sprite name.
		static void Name(object target, string prefix = "")
		{
			for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (f.FieldType == typeof(string) && f.GetValue(target) == null && Array.IndexOf(Labels, f.Name) >= 0) f.SetValue(target, prefix + f.Name);
					else if (f.FieldType.IsValueType && f.FieldType.IsDefined(typeof(SerializableAttribute), false) && f.FieldType.Namespace == null)
					{
						var value = f.GetValue(target);
						Name(value, prefix + f.Name + ".");
						f.SetValue(target, value);
					}
				}
			}
		}

		static readonly string[] Labels = { "YesName", "NoName", "ShopName", "yesName", "ConfirmMessage", "QuestLimitMessage", "QuestClassLimitMessage", "GraySpriteName" };
	}
}
