// The host example: plays Unity's part for the game. It starts the server stand-in, creates the boot object and runs frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Host
{
	public class Player : IDisposable
	{
		// Frames in which nothing changes on screen and nothing is loading before the game counts as settled; the host
		// waits out the game's timed shows (a new area's notice stays 5 s, a lost battle's continue comes after 7 s).
		public int QuietFrames = 90;

		public readonly GameServer.Server Server;
		public readonly string DataPath;
		readonly bool mKeepData;
		int mInputFrame;

		// dataPath: a folder kept from an earlier run (the device's data and the server's players), else a new one.
		public Player(string dataPath = null)
		{
			Engine.Reset();
			Server = GameServer.Server.Start(0, Path.Combine(AppContext.BaseDirectory, "assets"));
			mKeepData = dataPath != null;
			DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-host-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataPath);
			Server.Keep(Path.Combine(DataPath, "server.json"));
			Application.persistentDataPath = Path.Combine(DataPath, "persistent");
			Application.temporaryCachePath = Path.Combine(DataPath, "cache");
			Directory.CreateDirectory(Application.persistentDataPath);
			Directory.CreateDirectory(Application.temporaryCachePath);
			// A new start of the app: the game's storage takes this run's folders and reads the options again.
			var basePath = typeof(DataStorage.DataAccessor).GetField("basePath", BindingFlags.NonPublic | BindingFlags.Instance);
			basePath.SetValue(DataStorage.Prefs, Application.persistentDataPath);
			basePath.SetValue(DataStorage.Temp, Application.temporaryCachePath);
			typeof(PlayerOption).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			// Scenes whose component is not named like the scene.
			Engine.Scenes["StartupNotesScene"] = typeof(StartupNoteScene);
			Engine.Scenes["SmartBeat"] = typeof(SmartBeat.SmartBeatBehaviour);
			// The debug boot menu, whose servers (API and storage) are each this machine's server stand-in.
			Engine.Scenes["__DebugBootMenuScene"] = null;
			Engine.Contents["__DebugBootMenuScene"] = go =>
			{
				foreach (DebugBootMenuScene.ServerMenu.ServerData server in go.AddComponent<DebugBootMenuScene>().serverMenu.ServerSelector.itemData)
				{
					WWW.Hosts[server.serverPath] = Server.Url;
					WWW.Hosts[server.storageServerPath] = Server.Url;
				}
			};
			Engine.Contents["UserMenu.ClearButton"] = go => NGUITools.AddChild<UILabel>(go);
			Engine.Scenes["__DebugUIScene"] = typeof(DebugUIScene);
			Engine.Scenes["__DebugMenuScene"] = typeof(DebugMenuScene);
			// The card detail dialogs' scenes and the quest map's, which hold more than their component's fields.
			Engine.Scenes["CharacterDetailScene"] = typeof(DetailScene<CharacterDetailScene>);
			Engine.Scenes["CollectionDetailScene"] = typeof(DetailScene<CollectionDetailScene>);
			Engine.Scenes["QuestScene"] = typeof(QuestSceneAsset);
			// What scenes and prefabs hold beyond their serialized fields: the components and parts their code looks up.
			Engine.Contents["CardMenu.ListView"] = go => { go.AddComponent<UIGrid>(); go.AddComponent<UICenterOnChild>(); };
			Engine.Contents["CardMenu.ListNodePrefab"] = go => { NGUITools.AddChild<UILabel>(go); go.AddComponent<UICenterOnClick>(); };
			Engine.Contents["StatusMenu.GiveButton"] = go => go.name = "GivePointButton";
			Engine.Contents["ItemListScene.ItemListView"] = go => go.AddComponent<UIGrid>();
			Engine.Contents["SupportSelectionScene.BannerPrefab"] = go => go.AddComponent<BoxCollider>();
			Engine.Contents["PresentBoxScene.receiveAllButton"] = go => go.AddComponent<UISprite>();
			Engine.Contents["PresentBoxScene.badgeLabel"] = go => go.transform.parent = go.transform.parent.Find("badge");
			Engine.Contents["CommonUI"] = go => { go.AddComponent<UIRoot>(); go.AddComponent<UIPanel>(); };
			// The gasha movie's camera with the listener that the scene turns off, and the skill voice among the voices.
			Engine.Contents["GashaMovieScene"] = go => NGUITools.AddChild<Camera>(go).gameObject.AddComponent<AudioListener>();
			Engine.Contents["GashaMovieScene.VoiceObjectContainer"] = go => go.transform.parent.Find("CharacterSkillVoice").parent = go.transform;
			// The SoundManager scene: its contents add the manager (the table names none) with a blank clip for each id that SoundID and
			// SystemVoiceID list, set before it wakes.
			Engine.Scenes["SoundManager"] = null;
			Engine.Contents["SoundManager"] = go =>
			{
				go.SetActive(false);
				var manager = go.AddComponent<SoundManager>();
				Clips(manager, "BGMResources", typeof(SoundID), "bgm_");
				Clips(manager, "SEResources", typeof(SoundID), "se_");
				Clips(manager, "SystemVoiceResources", typeof(SystemVoiceID), "sysvoice_");
				go.SetActive(true);
			};
			Engine.Contents["WebViewScene.window"] = go =>
			{
				var caption = NGUITools.AddChild(go);
				caption.name = "GameObject";
				Part<UILabel>(caption, "Caption");
				Part<UIWidget>(go, "View");
				Part<UIWidget>(go, "ViewFull");
			};
			// The battle scene and its prefabs and animation clips.
			BattleScene.Register();
		}

		// The manager's list field: a blank clip named by each id of ids that starts with prefix.
		static void Clips(SoundManager manager, string field, Type ids, string prefix)
		{
			var clips = new List<AudioClip>();
			foreach (var id in ids.GetFields(BindingFlags.Public | BindingFlags.Static))
				if (((string)id.GetValue(null)).StartsWith(prefix))
					clips.Add(new AudioClip { name = (string)id.GetValue(null) });
			typeof(SoundManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, clips.ToArray());
		}

		// An inactive part named name under parent, found by name and shown by the scene's code.
		static void Part<T>(GameObject parent, string name) where T : Component
		{
			var part = NGUITools.AddChild<T>(parent).gameObject;
			part.name = name;
			part.SetActive(false);
		}

		// The first scene of the build: the boot object with the AppInfo asset pointed at the server stand-in.
		public void Boot()
		{
			var info = ScriptableObject.CreateInstance<AppInfo>();
			info.APIServer = Server.Url;
			info.S3Server = Server.Url;
			var boot = new GameObject("BootScene");
			boot.SetActive(false);
			boot.AddComponent<BootScene>().appInfo = info;
			boot.SetActive(true);
		}

		// Runs frames until the screen and the loads stay still, or the frame limit; in a battle on the move, which never
		// stays still, until it takes the next tap or drag on the object next.
		public bool Settle(int maxFrames = 3000, string next = null)
		{
			var last = Screen();
			int quiet = 0;
			return Engine.RunFrames(maxFrames, () =>
			{
				var now = Screen();
				bool moving = Moving();
				quiet = (now == last && Engine.PendingRequests == 0 && !moving) ? quiet + 1 : 0;
				last = now;
				return quiet >= QuietFrames || (moving && next != null && Takes(next));
			});
		}

		// A battle is on and its time runs.
		static bool Moving()
		{
			var main = BattleMainScene.Instance;
			return main != null && main.GameStatus == BattleMainScene.GameState.ON_GAME && Time.timeScale > 0f;
		}

		// The battle takes the player's moves now, a second after the last one, and the object is there with its collider on.
		bool Takes(string name)
		{
			var main = BattleMainScene.Instance;
			if (Engine.FrameCount - mInputFrame < 60)
				return false;
			var target = Find(name);
			var collider = target == null ? null : target.GetComponent<Collider>();
			return !main.IsBlockUI && !main.IsJumpingEnemy && target != null && (collider == null || collider.enabled);
		}

		// A tap as UICamera gives it, on the active object NAME, or a prefab's EventDelegate call Type.Method.
		public void Tap(string target)
		{
			mInputFrame = Engine.FrameCount;
			var target_ = Find(target);
			if (target_ != null)
			{
				// A disabled button has no collider in NGUI: the tap does not reach it.
				var button = target_.GetComponent<UIButton>();
				if (button != null && !button.isEnabled)
					return;
				target_.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				target_.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				target_.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				return;
			}
			int dot = target.LastIndexOf('.');
			if (dot > 0)
			{
				foreach (var component in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
				{
					var method = component.GetType().GetMethod(target.Substring(dot + 1), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
					if (component.GetType().Name == target.Substring(0, dot) && method != null)
					{
						method.Invoke(component, null);
						return;
					}
				}
			}
			throw new ArgumentException("nothing active to tap: " + target);
		}

		// A drag as UICamera gives it: the pointer moves from the active object NAME's place to ONTO's, which is under the
		// pointer at the release. "Parent/Child" names ONTO under the active object Parent.
		public void Drag(string name, string onto)
		{
			mInputFrame = Engine.FrameCount;
			var from = Find(name);
			var to = Find(onto);
			if (from == null || to == null)
				throw new ArgumentException("nothing active to drag: " + name + " onto " + onto);
			// A disabled collider is not hit: the press does not reach it.
			var collider = from.GetComponent<Collider>();
			if (collider != null && !collider.enabled)
				return;
			Point(from.transform.position);
			from.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			from.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
			Point(to.transform.position);
			from.SendMessage("OnDrag", (Vector2)(to.transform.position - from.transform.position), SendMessageOptions.DontRequireReceiver);
			UICamera.hoveredObject = to;
			from.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
			from.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			to.SendMessage("OnDrop", from, SendMessageOptions.DontRequireReceiver);
		}

		static void Point(Vector3 position)
		{
			Input.mousePosition = position;
			UICamera.lastHit = new RaycastHit { point = position };
		}

		// Typing TEXT into the active UIInput NAME and submitting it, or choosing the item TEXT of the UIPopupList NAME.
		public void Type(string name, string text)
		{
			var target = Find(name);
			var input = target == null ? null : target.GetComponent<UIInput>();
			var popup = target == null ? null : target.GetComponent<UIPopupList>();
			if (input != null)
				input.value = text;
			else if (popup != null && popup.items.Contains(text))
				popup.value = text;
			else
				throw new ArgumentException("nothing active to type " + text + " into: " + name);
		}

		static GameObject Find(string name)
		{
			foreach (var root in Engine.RootObjects)
			{
				var found = Find(root.transform, name);
				if (found != null)
					return found;
			}
			int slash = name.IndexOf('/');
			var parent = slash > 0 ? Find(name.Substring(0, slash)) : null;
			return parent == null ? null : Find(parent.transform, name.Substring(slash + 1));
		}

		static GameObject Find(Transform t, string name)
		{
			if (!t.gameObject.activeInHierarchy)
				return null;
			if (t.gameObject.name == name)
				return t.gameObject;
			foreach (Transform child in t)
			{
				var found = Find(child, name);
				if (found != null)
					return found;
			}
			return null;
		}

		// The loaded scenes and other root objects, in load order.
		public string Scenes()
		{
			var names = new List<string>();
			foreach (var root in Engine.RootObjects)
				if (root.hideFlags != HideFlags.HideInHierarchy)
					names.Add(root.name);
			return string.Join(", ", names);
		}

		// The screen as text: every active label's text and each active button, in hierarchy order.
		public string Screen()
		{
			var text = new StringBuilder();
			foreach (var root in Engine.RootObjects)
				Print(root.transform, text);
			return text.ToString();
		}

		static void Print(Transform t, StringBuilder text)
		{
			if (!t.gameObject.activeInHierarchy)
				return;
			var label = t.GetComponent<UILabel>();
			if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
				text.AppendLine(label.text);
			if (t.GetComponent<UIButton>() != null)
				text.AppendLine("[" + t.gameObject.name + "]");
			foreach (Transform child in t)
				Print(child, text);
		}

		public void Dispose()
		{
			Engine.Reset();
			Server.Stop();
			if (!mKeepData)
				Directory.Delete(DataPath, true);
		}
	}
}
