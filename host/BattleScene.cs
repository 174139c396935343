// Stand-in for the BattleMainScene scene asset and the battle's prefabs and animation clips (Unity's part): the objects the scene holds, what the prefabs carry besides their main component, and the events the clips send.
using System;
using System.Reflection;
using Battle.Main;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Awake builds the battle screen's object tree under one inactive UIRoot and activates it
	/// last. Register stores this type under the BattleMainScene name in Engine.Scenes.
	/// </summary>
	public class BattleScene : MonoBehaviour
	{
		// The places around the circle, by their position's number.
		public static readonly string[] Places = { "0_Behind", "1_Side", "2_Front", "3_Front", "4_Side", "5_Behind" };

		// The scene, the SD character and cut-in prefabs, and the clips of the motion keys that the server stand-in's data names.
		public static void Register()
		{
			Engine.Scenes["BattleMainScene"] = typeof(BattleScene);
			// One array instance is stored under both prefixes, so the SD prefabs of characters
			// and enemies get the same component types: an Animator and an
			// AnimationEventDispather.
			Engine.Prefabs["chara_sd_"] = Engine.Prefabs["enemy_sd_"] = new[] { typeof(Animator), typeof(AnimationEventDispather) };
			Engine.Prefabs["chara_skill_"] = new[] { typeof(Animator) };
			// Each call maps a motion state to the events its clip sends. "MoveStart" is both the
			// event of "MoveAttack" and a state of its own with two events.
			Clip("attack", "AttackHit");
			Clip("unison", "AttackHit");
			Clip("special", "SpecialAttackHit");
			Clip("enemy_sortie", "SortieEnd");
			Clip("enemy_attack", "AttackHit");
			Clip("MoveAttack", "MoveStart");
			Clip("MoveStart", "MoveEnd", "Landing");
			Clip("enemy_death", "Dead", "EndSlow");
		}

		static void Clip(string state, params string[] events)
		{
			// Each name becomes an AnimationEvent that calls OnAnimationEvent with the name as its
			// string parameter, in the given order. For example, "enemy_death" gets "Dead" and
			// then "EndSlow". A second call for the same state replaces the first.
			Engine.AnimationEvents[state] = Array.ConvertAll(events, e => new AnimationEvent { functionName = "OnAnimationEvent", stringParameter = e });
		}

		// The scene's objects are made inactive and woken together, as a loaded scene is.
		void Awake()
		{
			var root = new GameObject("UIRoot");
			// The root is inactive before anything is added, so no component below it runs Awake
			// until the root is activated at the end. By then every field and link set here is in
			// place.
			root.SetActive(false);
			root.transform.SetParent(transform, false);
			root.AddComponent<UIRoot>();
			root.AddComponent<UIPanel>();

			Child(root, "StartPosition");
			// StartPosition stays at the root's origin, and EndPosition is one unit to its right.
			Child(root, "EndPosition").transform.localPosition = new Vector3(1f, 0f, 0f);
			// The colliders that MaskUI's bits switch: the menu button, the places, the panels (the scene sets those), the summon rank, skill chain and support buttons.
			var colliders = new Collider[16];
			// The layout in screen units (the camera maps them as they are): the circle, its flick area, with the places
			// around it, the members' panels in a row below.
			var circle = Child(root, "Circle", typeof(UITexture), typeof(Circle), typeof(BoxCollider), typeof(RotateCharacter));
			// The colliders array is filled by fixed slots: 0 menu button, 1–6 places, 12 summon
			// rank, 13 skill chain, 14 support, 15 this circle. Slots 7–11 stay null here.
			circle.transform.localPosition = new Vector3(0f, 100f, 0f);
			colliders[15] = circle.GetComponent<Collider>();
			for (int i = 0; i < Places.Length; i++)
			{
				var place = Child(circle, Places[i], typeof(UISprite), typeof(BoxCollider), typeof(StandingPosition));
				// The places step 60° clockwise from 150° on a radius of 160. Place 0 lands at
				// about (-138.6, 80), place 1 at (0, 160), place 2 at (138.6, 80), place 3 at
				// (138.6, -80) and place 5 at (-138.6, -80).
				double angle = (150 - 60 * i) * Math.PI / 180;
				place.transform.localPosition = new Vector3((float)(160 * Math.Cos(angle)), (float)(160 * Math.Sin(angle)), 0f);
				place.tag = "StandingPosition";
				// The slot is the place index plus one, so place 0 fills slot 1 and place 5 fills
				// slot 6.
				colliders[i + 1] = place.GetComponent<Collider>();
				var position = place.GetComponent<StandingPosition>();
				// The origin's name carries the place index, for example "3_StandingPosition".
				position.OriginObject.name = i + "_StandingPosition";
				position.MatchEffect.AddComponent<UISprite>();
			}
			Child(root, "EnemyStandingPosition", typeof(EnemyStandingPositionObject));
			Child(root, "Ground", typeof(Animator), typeof(AnimationEventDispather), typeof(Ground));

			Child(root, "MenuScreen", typeof(MenuScreen));
			Child(root, "ContinueScreen", typeof(ContinueScreen));
			var exp = Child(root, "ExpResultScreen", typeof(ExpResultScreen)).GetComponent<ExpResultScreen>();
			exp.PartyListContainer.AddComponent<UIGrid>();
			CardIcon(exp.MemberPrefab.AddComponent<PartyMemberPanel>().CharIcon.gameObject);
			var reward = Child(root, "RewardResultScreen", typeof(RewardResultScreen)).GetComponent<RewardResultScreen>();
			reward.RewardCardListContainer.AddComponent<UIGrid>();
			// CardIcon returns the object it was given, so the long press is added to the reward's
			// card icon prefab itself.
			CardIcon(reward.CardIconPrefab).AddComponent<UILongPress>();
			Child(reward.CardIconPrefab, "NewIcon").SetActive(false);
			reward.ItemIconPrefab.AddComponent<UITexture>();
			reward.SpriteIconPrefab.AddComponent<UISprite>();
			Child(reward.SpriteIconPrefab, "NumLabel", typeof(UILabel));
			Child(root, "BattleRewardScreen", typeof(BattleRewardScreen));

			Child(root, "UnisonCutin", typeof(UnisonCutin)).GetComponent<UnisonCutin>().Amimator.gameObject.AddComponent<AnimationEventDispather>();
			Child(root, "SummonPoints", typeof(SummonPoints));
			colliders[13] = Child(root, "SkillChainButton", typeof(UIButton), typeof(BoxCollider), typeof(SkillChainButton)).GetComponent<Collider>();
			Child(root, "EnemyInfoPanel", typeof(UITexture), typeof(EnemyInfoPanel));
			Child(root, "WayInfoPanel", typeof(WayInfoPanel)).GetComponent<WayInfoPanel>().RestGauge.gameObject.AddComponent<UISprite>();
			Child(root, "ChargeGauge", typeof(Gauge), typeof(ChargeGauge));
			var summonRank = Child(root, "SummonRankButton", typeof(UIButton), typeof(UISprite), typeof(BoxCollider), typeof(SummonRankButton));
			colliders[12] = summonRank.GetComponent<Collider>();
			var support = Child(root, "SupportButton", typeof(UIButton), typeof(BoxCollider), typeof(SupportButton));
			colliders[14] = support.GetComponent<Collider>();
			for (int i = 0; i < 5; i++)
			{
				var panel = Child(root, i + "_CharacterInfoPanel", typeof(BoxCollider), typeof(CharacterInfoPanel));
				// The five panels sit 128 units apart along y = -400: panel 0 at x = -256, panel 2
				// at 0 and panel 4 at 256.
				panel.transform.localPosition = new Vector3(-256f + 128f * i, -400f, 0f);
				Child(panel, CharacterInfoPanel.INFO_PANEL_NAME, typeof(UITexture));
				Child(panel, CharacterInfoDragDropItem.CHARACTER_PANEL_NAME, typeof(UITexture));
				panel.AddComponent<CharacterInfoDragDropItem>();
				var info = panel.GetComponent<CharacterInfoPanel>();
				// The panel's edges and cost label are offset from its centre: the top edge 80 up,
				// the side edges 60 to each side, the cost label 60 down.
				info.PanelBaseTopEdge.transform.localPosition = new Vector3(0f, 80f, 0f);
				info.PanelBaseLeftEdge.transform.localPosition = new Vector3(-60f, 0f, 0f);
				info.PanelBaseRightEdge.transform.localPosition = new Vector3(60f, 0f, 0f);
				info.CostLabel.transform.localPosition = new Vector3(0f, -60f, 0f);
				info.SortieLabel.gameObject.AddComponent<TweenAlpha>();
				// There are six icon pairs per panel, as many as Places has entries.
				for (int j = 0; j < 6; j++)
				{
					info.BestPlaceIcons[j] = Child(panel, "BestPlace" + j, typeof(UISprite)).GetComponent<UISprite>();
					info.NowPlaceIcons[j] = Child(panel, "NowPlace" + j, typeof(UISprite), typeof(TweenAlpha)).GetComponent<TweenAlpha>();
				}
			}

			var tutorial = Child(root, "TutorialPlayer", typeof(TutorialPlayer)).GetComponent<TutorialPlayer>();
			Get<UISprite>(tutorial, "RedFrame1").gameObject.AddComponent<TweenAlpha>();
			Get<UISprite>(tutorial, "RedFrame2").gameObject.AddComponent<TweenAlpha>();

			var scene = Child(root, "BattleMain", typeof(BattleMainScene)).GetComponent<BattleMainScene>();
			// The buttons' clicks as the scene wires them.
			var menu = Get<UIButton>(scene, "MenuButton");
			menu.onClick.Add(new EventDelegate(scene.OnClickMenuButton));
			summonRank.GetComponent<UIButton>().onClick.Add(new EventDelegate(scene.OnClickSummonPowerButton));
			support.GetComponent<UIButton>().onClick.Add(new EventDelegate(scene.OnClickSupporterButton));
			Get<UIButton>(tutorial, "SkipButton").onClick.Add(new EventDelegate(tutorial.OnClickSkipArea));
			// The menu button comes from the scene's field. Its collider is made here and fills
			// slot 0 before the array is stored.
			colliders[0] = menu.gameObject.AddComponent<BoxCollider>();
			Set(scene, "Colliders", colliders);
			// The six damage pop roots, DamagePop0 to DamagePop5, are children of the scene's
			// object. There are as many as there are places.
			scene.DamagePopRoot = new GameObject[6];
			for (int i = 0; i < 6; i++)
			{
				scene.DamagePopRoot[i] = Child(scene.gameObject, "DamagePop" + i);
			}
			scene.BodyObject.AddComponent<BoxCollider>();
			scene.FxEnemyAttributeSmall.AddComponent<Animator>();
			scene.FxEnemyAttributeLarge.AddComponent<Animator>();
			Get<GameObject>(scene, "DamageEffectPrefab").AddComponent<ParamFluctuateEffect>();
			Get<GameObject>(scene, "EnemyPositionIconPrefab").AddComponent<UISprite>();
			Get<GameObject>(scene, "PlayerPositionIconPrefab").AddComponent<UISprite>();
			Get<Animator>(scene, "ItemDropEffectAnimator").gameObject.AddComponent<AnimationEventDispather>();
			var invite = Get<GameObject>(scene, "InviteFriendDialogPrefab").GetComponent<InviteFriendDialog>();
			invite.ModalCover.gameObject.AddComponent<UIWidget>();
			Set(invite, "YesButtonName", "OK");
			CardIcon(Get<GameObject>(invite, "CardIconPrefab"));

			// All components added under the root wake together here.
			root.SetActive(true);
		}

		// A card icon: CharacterCardIcon with its TypeFrame sprite.
		static GameObject CardIcon(GameObject icon)
		{
			// The check keeps a prefab that already carries CharacterCardIcon from getting a
			// second one. TypeFrame is added on every call, so calling this twice on one icon
			// gives two TypeFrame children.
			if (icon.GetComponent<CharacterCardIcon>() == null) icon.AddComponent<CharacterCardIcon>();
			Child(icon, "TypeFrame", typeof(UISprite));
			return icon;
		}

		static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			var go = new GameObject(name);
			// With worldPositionStays false the new object keeps a zero local position under its
			// parent. Components are added in the order given.
			go.transform.SetParent(parent.transform, false);
			foreach (var type in components) go.AddComponent(type);
			return go;
		}

		// The editor sets the scene's protected fields too.
		static T Get<T>(object target, string field)
		{
			// GetField returns null when no field of that name is found on the type, so a wrong
			// name throws NullReferenceException here and in Set.
			return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
		}

		static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
		}
	}
}
