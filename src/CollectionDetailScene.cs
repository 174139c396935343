/*
 * Shows a card's detail dialog: artwork, frame, labels, three tabbed info panels, a voice button
 * and a small animated character. Open runs OpenRoutine, which loads the scene once as a template,
 * preloads the card's textures and voice clips, opens a dialog copy and hands both to SetCard.
 * SetCard fills every widget from the card's master data. From then on, Update swaps the level and
 * stat labels between initial and maximum values every three seconds with a short fade. The tap
 * handlers switch panels, load the character model on demand and cycle voices. All of them rely on
 * mCard and mAssets, which SetCard stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Data.Gen;
using UniRx;
using UnityEngine;
using Unit = UniRx.Unit;

public class CollectionDetailScene : MonoBehaviour
{
	private const float CHANGE_SPAN = 3f;

	private const float FADE_SPAN = 0.5f;

	[SerializeField] public UITexture Image;

	[SerializeField] public UITexture Background;

	[SerializeField] public UISprite FrameL;

	[SerializeField] public UISprite FrameR;

	[SerializeField] public UISprite Rarity;

	[SerializeField] public UILabel AliasLabel;

	[SerializeField] public UILabel NameLabel;

	[SerializeField] public UILabel TribeLabel;

	[SerializeField] public UILabel CostLabel;

	[SerializeField] public UILabel InitLevelLabel;

	[SerializeField] public UILabel MaxLevelLabel;

	[SerializeField] public Transform CardTypeBg;

	[SerializeField] public Transform CardTypeSkill;

	[SerializeField] public Transform CardTypeLimitBreak;

	[SerializeField] public Transform CardTypeSell;

	[SerializeField] public UISprite Attribute;

	[SerializeField] public UISprite TypeFront1;

	[SerializeField] public UISprite TypeFront2;

	[SerializeField] public UISprite TypeSide1;

	[SerializeField] public UISprite TypeSide2;

	[SerializeField] public UISprite TypeBehind1;

	[SerializeField] public UISprite TypeBehind2;

	[SerializeField] public UISprite Voice;

	[SerializeField] public UISprite Loupe;

	[SerializeField] public UIButton SpecButton;

	[SerializeField] public UIButton SkillButton;

	[SerializeField] public UIButton DescriptionButton;

	[SerializeField] public Transform DetailPanel;

	[SerializeField] public Transform SpecPanel;

	[SerializeField] public Transform SkillPanel;

	[SerializeField] public Transform DescriptionPanel;

	[SerializeField] public SpecUI Spec;

	[SerializeField] public SkillUI Skill;

	[SerializeField] public DescriptionUI Description;

	[SerializeField] public UILabel MaxHPLabel;

	[SerializeField] public UILabel MaxAttackLabel;

	[SerializeField] public UILabel MaxDefenseLabel;

	[SerializeField] public UILabel MaxRecoverLabel;

	[SerializeField] public UILabel MaxUnisonLabel;

	[SerializeField] public UILabel MaxSpeedLabel;

	[SerializeField] public List<Transform> ImageViewHidings;

	[SerializeField] public UIButton CardViewCloseButton;

	[SerializeField] public Transform SDCharStand;

	/// <summary>
	/// Template instance from the additively loaded scene; set by the first Awake and cleared in
	/// OnDestroy, so the next Open reloads the scene.
	/// </summary>
	private static CollectionDetailScene prefab;

	/// <summary>
	/// Card being shown; set once in SetCard and read by the tap handlers and the value-cycling
	/// code.
	/// </summary>
	private CollectionListCard mCard;

	/// <summary>
	/// Loader owned by OpenRoutine; it stays alive until this dialog is destroyed or disabled, so
	/// OnTapVoice can still fetch preloaded clips from it.
	/// </summary>
	private AssetLoader mAssets;

	/// <summary>
	/// One-based position in voiceSkillLevels of the clip the next voice tap plays.
	/// </summary>
	private int currentVoice = 1;

	/// <summary>
	/// Character model instance; stays null until the description tab first loads it in PutSDChar.
	/// </summary>
	private GameObject SDChar;

	/// <summary>
	/// True while the initial values (level 1 and initial stats) are showing; false while the
	/// maxima are.
	/// </summary>
	private bool isInitValue = true;

	private Animator mDetailPanelAnimator;

	/// <summary>
	/// True while the sliding detail panel is open; ChangePanel uses it to choose between opening
	/// the panel, closing it and only switching tabs.
	/// </summary>
	private bool detailOpened;

	private SoundManager.SoundHandle currentVoiceHandle;

	/// <summary>
	/// Skill levels, in ascending order, that are unlocked and have a voice key; built by
	/// SetSkillVoice.
	/// </summary>
	private List<int> voiceSkillLevels;

	/// <summary>
	/// Real time of the last swap between initial and maximum values.
	/// </summary>
	private float openTime;

	/// <summary>
	/// Real time a fade started; zero means no fade is running.
	/// </summary>
	private float fadeTime;

	[Serializable]
	public class SpecUI
	{
		/// <summary>
		/// Labels on the spec tab; Cost0Label to Cost5Label show the sortie costs for levels 0 to
		/// 5.
		/// </summary>
		public UILabel HPLabel;

		public UILabel AttackLabel;

		public UILabel DefenseLabel;

		public UILabel RecoverLabel;

		public UILabel UnisonLabel;

		public UILabel SpeedLabel;

		public UILabel Cost0Label;

		public UILabel Cost1Label;

		public UILabel Cost2Label;

		public UILabel Cost3Label;

		public UILabel Cost4Label;

		public UILabel Cost5Label;

		public UILabel LSNameLabel;

		public UILabel LSDescriptionLabel;
	}

	[Serializable]
	public class SkillUI
	{
		/// <summary>
		/// SelectBg is moved onto the SelectTransforms entry for the card's current skill level;
		/// the four numbered slot groups hold skill levels 1 to 4.
		/// </summary>
		public UISprite SelectBg;

		public List<Transform> SelectTransforms;

		public UILabel SkillName;

		public UILabel Skill0Text;

		public UILabel Skill0Voice;

		public UILabel Skill1Text;

		public UILabel Skill1Voice;

		public UILabel Skill2Text;

		public UILabel Skill2Voice;

		public UILabel Skill3Text;

		public UILabel Skill3Voice;

		public List<GameObject> Skill0ViewObjects;

		public List<GameObject> Skill1ViewObjects;

		public List<GameObject> Skill2ViewObjects;

		public List<GameObject> Skill3ViewObjects;
	}

	[Serializable]
	public class DescriptionUI
	{
		public UILabel Belong;

		public UILabel Profile;

		public UILabel Description;
	}

	/// <summary>
	/// Starts the open coroutine without waiting for it; any exception it throws goes to the scene
	/// error handler.
	/// </summary>
	public static void Open(CollectionListCard card)
	{
		Debug.Log("CollectionDetailScene.Open");
		OpenRoutine(card).ToObservable().Subscribe(delegate { },
			delegate(Exception ex)
			{
				SceneManager.ErrorHandler(ex);
			});
	}

	/// <summary>
	/// The using blocks matter: the loading indicator covers only the loading, while the asset
	/// loader lives until the dialog closes. This keeps the voice clips available to OnTapVoice.
	/// </summary>
	private static IEnumerator OpenRoutine(CollectionListCard card)
	{
		using (AssetLoader assets = new AssetLoader())
		{
			using (CommonUI.ShowLoadingIndicator(false))
			{
				// The first load of the scene runs Awake, which stores the template; the loop
				// waits for that because the async load may finish before the assignment is
				// visible.
				if (prefab == null)
				{
					yield return Application.LoadLevelAdditiveAsync("CollectionDetailScene");
					while (prefab == null)
					{
						yield return null;
					}
				}
				MstCardInfo cardInfo = card.GetInfo();
				assets.Add(cardInfo.GetImagePath());
				assets.Add(cardInfo.GetBgPath());
				// Queues one voice clip per skill level that has a voice key, counting down from
				// the limit level to 1. For example, a limit of 3 checks levels 3, 2 and 1.
				int i = cardInfo.GetLimitSkillLevel();
				while (i >= 1)
				{
					MstSpecialSkill skillInfo = card.GetSkillInfo(i);
					if (!string.IsNullOrEmpty(skillInfo.mss_voice_key))
					{
						assets.Add(skillInfo.GetVoicePath());
					}
					i--;
				}
				assets.Load();
				while (!assets.isDone)
				{
					yield return null;
				}
				if (assets.error != null)
				{
					throw assets.error;
				}
			}
			// Opens a dialog from the template and keeps yielding until the copy is destroyed or
			// disabled; only then is the asset loader disposed.
			CollectionDetailScene scene = CommonUI.OpenDialog(prefab.gameObject, null, true).GetComponent<CollectionDetailScene>();
			scene.SetCard(card, assets);
			while (scene != null && scene.enabled)
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Runs its setup only for the first instance. That instance has its own UI root, panel,
	/// rigidbody and camera removed so it can live under a dialog, then is deactivated and kept as
	/// the template. Later instances find prefab already set and skip all of this.
	/// </summary>
	private void Awake()
	{
		if (prefab == null)
		{
			prefab = this;
			GameObject rootObject = GetComponentInChildren<UIRoot>().gameObject;
			rootObject.transform.localScale = Vector3.one;
			Destroy(rootObject.GetComponent<UIRoot>());
			Destroy(rootObject.GetComponent<UIPanel>());
			Destroy(rootObject.rigidbody);
			Destroy(rootObject.GetComponentInChildren<UICamera>().gameObject);
			base.gameObject.SetActive(false);
			EventDelegate.Add(SpecButton.onClick, OnTapSpec);
			EventDelegate.Add(SkillButton.onClick, OnTapSkill);
			EventDelegate.Add(DescriptionButton.onClick, OnTapDescription);
			EventDelegate.Add(CardViewCloseButton.onClick, OnTapCardViewClose);
			// The loupe and voice sprites get a collider and an event trigger so they can receive
			// clicks.
			NGUITools.AddWidgetCollider(Loupe.gameObject);
			UIEventTrigger loupeTrigger = Loupe.gameObject.AddComponent<UIEventTrigger>();
			EventDelegate.Add(loupeTrigger.onClick, OnTapLoupe);
			NGUITools.AddWidgetCollider(Voice.gameObject);
			UIEventTrigger voiceTrigger = Voice.gameObject.AddComponent<UIEventTrigger>();
			EventDelegate.Add(voiceTrigger.onClick, OnTapVoice);
		}
	}

	private void OnDestroy()
	{
		if (prefab == this)
		{
			prefab = null;
		}
	}

	/// <summary>
	/// Fills the dialog from master data and keeps the card and loader for later taps. It must run
	/// before the first Update, because UpdateValues reads openTime, which SetSpec sets here.
	/// </summary>
	private void SetCard(CollectionListCard card, AssetLoader assets)
	{
		mCard = card;
		mAssets = assets;
		mDetailPanelAnimator = DetailPanel.GetComponent<Animator>();
		MstCardInfo info = card.GetInfo();
		// Rarity ids 1 to 4 map to sprite name parts; any other id gives an empty part. Card type
		// 2 uses its own rarity and frame sprite names instead.
		string rarityName = (info.mci_rarity == 1) ? "n" : ((info.mci_rarity == 2) ? "r" : ((info.mci_rarity == 3) ? "sr" : ((info.mci_rarity != 4) ? string.Empty : "ssr")));
		string attributeName = (info.mci_attribute_id == 1) ? "hi" : ((info.mci_attribute_id == 2) ? "mizu" : ((info.mci_attribute_id == 3) ? "ki" : ((info.mci_attribute_id == 4) ? "hikari" : ((info.mci_attribute_id != 5) ? string.Empty : "yami"))));
		Image.mainTexture = (assets.Get(info.GetImagePath()) as Texture);
		Background.mainTexture = (assets.Get(info.GetBgPath()) as Texture);
		Rarity.spriteName = string.Format((info.mci_card_type_id != 2) ? "rarity_{0}" : "rarity_boueikouken_{0}", rarityName);
		string frameName = string.Empty;
		if (info.mci_card_type_id != 2)
		{
			frameName = string.Format("card_{0}_frame", rarityName);
		}
		else
		{
			frameName = "card_boueikouken_frame";
		}
		FrameL.spriteName = frameName + "_L";
		FrameR.spriteName = frameName + "_R";
		AliasLabel.text = info.mci_alias;
		NameLabel.text = info.mci_name;
		TribeLabel.text = ((info.mci_race == 1) ? "吸血鬼" : ((info.mci_race == 2) ? "ヨハネ" : ((info.mci_race == 3) ? "人間" : ((info.mci_race != 4) ? string.Empty : "鬼"))));
		CostLabel.text = info.mci_teamcost.ToString();
		// Card types 3, 4 and 5 each turn on their own marker. Any other type hides the marker
		// background.
		if (info.mci_card_type_id == 3)
		{
			CardTypeLimitBreak.gameObject.SetActive(true);
		}
		else if (info.mci_card_type_id == 4)
		{
			CardTypeSkill.gameObject.SetActive(true);
		}
		else if (info.mci_card_type_id == 5)
		{
			CardTypeSell.gameObject.SetActive(true);
		}
		else
		{
			CardTypeBg.gameObject.SetActive(false);
		}
		Attribute.spriteName = $"card_zokusei_{attributeName}_icon";
		// Each position icon shows only when its flag is exactly 1.
		TypeFront1.gameObject.SetActive(info.mci_best_place_flont1 == 1);
		TypeFront2.gameObject.SetActive(info.mci_best_place_flont2 == 1);
		TypeSide1.gameObject.SetActive(info.mci_best_place_side1 == 1);
		TypeSide2.gameObject.SetActive(info.mci_best_place_side2 == 1);
		TypeBehind1.gameObject.SetActive(info.mci_best_place_behind1 == 1);
		TypeBehind2.gameObject.SetActive(info.mci_best_place_behind2 == 1);
		// SetSkillVoice must run before any voice tap, because OnTapVoice reads voiceSkillLevels
		// without a null check.
		SetSkillVoice();
		SetLevel();
		SetSpec();
		SetCardSpec(card);
		SetCardSkill(card);
		SetCardDescription(card);
	}

	/// <summary>
	/// Speed has no maximum, so MaxSpeedLabel is blanked and excluded from the swapping. Without a
	/// leader skill, both leader skill labels are cleared.
	/// </summary>
	private void SetCardSpec(CollectionListCard card)
	{
		MstCardInfo info = card.GetInfo();
		Spec.SpeedLabel.text = card.GetSpeed().ToString();
		MaxSpeedLabel.text = string.Empty;
		Spec.Cost0Label.text = info.mci_sortiecost_lv0.ToString();
		Spec.Cost1Label.text = info.mci_sortiecost_lv1.ToString();
		Spec.Cost2Label.text = info.mci_sortiecost_lv2.ToString();
		Spec.Cost3Label.text = info.mci_sortiecost_lv3.ToString();
		Spec.Cost4Label.text = info.mci_sortiecost_lv4.ToString();
		Spec.Cost5Label.text = info.mci_sortiecost_lv5.ToString();
		MstLeaderSkill leaderSkill = info.GetLeaderSkill();
		if (leaderSkill == null)
		{
			UILabel nameLabel = Spec.LSNameLabel;
			string empty = Spec.LSDescriptionLabel.text = string.Empty;
			nameLabel.text = empty;
		}
		else
		{
			Spec.LSNameLabel.text = leaderSkill.mls_name;
			Spec.LSDescriptionLabel.text = leaderSkill.mls_text;
		}
	}

	/// <summary>
	/// Fills four skill slots, one per level from 1 to 4. Slots above the card's limit level are
	/// hidden. Slots above the current SkillLevel show placeholders. The rest show that level's
	/// text and voice line.
	/// </summary>
	private void SetCardSkill(CollectionListCard card)
	{
		MstSpecialSkill skillInfo = card.GetSkillInfo();
		if (skillInfo == null)
		{
			Skill.SelectBg.gameObject.SetActive(false);
		}
		else
		{
			Skill.SkillName.text = skillInfo.mss_name;
			// SelectTransforms is indexed by SkillLevel minus 1, so a card with a skill needs a
			// level of at least 1 that is within the list.
			Skill.SelectBg.transform.localPosition = Skill.SelectTransforms[card.SkillLevel - 1].localPosition;
		}
		int limitSkillLevel = card.GetInfo().GetLimitSkillLevel();
		foreach (int index in Enumerable.Range(0, 4))
		{
			UILabel skillText = null;
			UILabel skillVoice = null;
			List<GameObject> skillObject = null;
			if (index == 0)
			{
				skillText = Skill.Skill0Text;
				skillVoice = Skill.Skill0Voice;
				skillObject = Skill.Skill0ViewObjects;
			}
			else if (index == 1)
			{
				skillText = Skill.Skill1Text;
				skillVoice = Skill.Skill1Voice;
				skillObject = Skill.Skill1ViewObjects;
			}
			else if (index == 2)
			{
				skillText = Skill.Skill2Text;
				skillVoice = Skill.Skill2Voice;
				skillObject = Skill.Skill2ViewObjects;
			}
			else if (index == 3)
			{
				skillText = Skill.Skill3Text;
				skillVoice = Skill.Skill3Voice;
				skillObject = Skill.Skill3ViewObjects;
			}
			if (index + 1 > limitSkillLevel)
			{
				foreach (GameObject viewObject in skillObject)
				{
					viewObject.SetActive(false);
				}
				continue;
			}
			foreach (GameObject viewObject in skillObject)
			{
				viewObject.SetActive(true);
			}
			// For example, with limit 4 and SkillLevel 2, slots 1 and 2 show text while slots 3
			// and 4 are visible but masked.
			if (card.SkillLevel < index + 1)
			{
				UILabel textLabel = skillText;
				string unknown = skillVoice.text = "？？？";
				textLabel.text = unknown;
				continue;
			}
			MstSpecialSkill levelSkillInfo = card.GetSkillInfo(index + 1);
			skillText.text = levelSkillInfo.mss_text;
			skillVoice.text = levelSkillInfo.mss_voice_text;
		}
	}

	private void SetCardDescription(CollectionListCard card)
	{
		MstCardInfo info = card.GetInfo();
		Description.Belong.text = info.mci_community;
		// Each numeric field uses 0 to mean unknown (placeholder), a positive value as is, and a
		// negative value as its absolute value with a prefix. Height and weight are stored in
		// tenths: 1625 becomes "162.5cm" and -480 becomes the prefix plus "48.0kg". A birthday of
		// the string "0" and blood types outside 1 to 4 show the placeholder.
		Description.Profile.text = $"年齢　　{((info.mci_age == 0) ? "？？？" : ((info.mci_age > 0) ? $"{info.mci_age}歳" : $"推定{-info.mci_age}歳"))}\n誕生日　{((!(info.mci_birthday == "0")) ? $"{info.mci_birthday}" : "？？？")}\n身長　　{((info.mci_height == 0) ? "？？？" : ((info.mci_height > 0) ? $"{(float)info.mci_height / 10:0.0}cm" : $"推定{(float)(-info.mci_height) / 10:0.0}cm"))}\n体重　　{((info.mci_weight == 0) ? "？？？" : ((info.mci_weight > 0) ? $"{(float)info.mci_weight / 10:0.0}kg" : $"推定{(float)(-info.mci_weight) / 10:0.0}kg"))}\n血液型　{((info.mci_blood_type == 1) ? "Ａ型" : ((info.mci_blood_type == 2) ? "Ｂ型" : ((info.mci_blood_type == 3) ? "Ｏ型" : ((info.mci_blood_type != 4) ? "？？？" : "ＡＢ型"))))}";
		Description.Description.text = info.mci_text;
	}

	public void OnTapSpec()
	{
		ChangePanel(SpecPanel, SpecButton);
	}

	public void OnTapSkill()
	{
		ChangePanel(SkillPanel, SkillButton);
	}

	/// <summary>
	/// When this tap leaves the description tab visible, the character model is loaded on first
	/// use. Otherwise the code waits until the model is active in the hierarchy and then replays
	/// its wait motion. The wait is needed because ChangePanel hides the model's stand while the
	/// open animation plays.
	/// </summary>
	public void OnTapDescription()
	{
		ChangePanel(DescriptionPanel, DescriptionButton);
		if (DescriptionPanel.gameObject.activeSelf)
		{
			if (SDChar == null)
			{
				PutSDChar().ToObservable().Subscribe(delegate { },
					delegate(Exception ex) { SceneManager.ErrorHandler(ex); });
			}
			else
			{
				(from _ in Observable.EveryUpdate()
				 where SDChar != null && DescriptionPanel.gameObject.activeSelf
				 select _).SkipWhile((long _) => !SDChar.activeInHierarchy).Take(1).Subscribe(delegate
				 {
					 Animator animator = SDChar.GetComponent<Animator>();
					 MstCardMotion motion = MasterData.Get<MstCardMotion>(mCard.GetInfo().mci_motion_id.ToString());
					 animator.SetTrigger(string.Format(motion.mcm_wait_motion_key, 1));
				 });
			}
		}
	}

	/// <summary>
	/// Three outcomes: tapping the active tab while open closes the whole panel; tapping while
	/// closed opens it with an animation; tapping another tab while open just switches. In both the
	/// opening and switching cases, every other tab is then deactivated and reset to the off sprite
	/// before the target is shown.
	/// </summary>
	private void ChangePanel(Transform targetPanel, UIButton targetButton)
	{
		SoundManager.Play(SoundID.SE_0015, false, 2);
		if (detailOpened)
		{
			if (targetPanel.gameObject.activeSelf)
			{
				detailOpened = false;
				targetButton.normalSprite = "button_tab";
				targetPanel.gameObject.SetActive(false);
				mDetailPanelAnimator.Play("CharacterDetailPanelClose");
				return;
			}
		}
		else
		{
			detailOpened = true;
			DetailPanel.gameObject.SetActive(true);
			mDetailPanelAnimator.Play("CharacterDetailPanelOpen");
			// The character stand stays hidden until the animator is no longer in the open state
			// or has reached normalizedTime 1. The one-frame delay lets Play take effect before
			// the state is sampled.
			SDCharStand.gameObject.SetActive(false);
			(from x in Observable.EveryUpdate()
			 where mDetailPanelAnimator != null
			 select x).DelayFrame(1).Select((long x) => mDetailPanelAnimator.GetCurrentAnimatorStateInfo(0)).SkipWhile((AnimatorStateInfo x) => x.IsName("CharacterDetailPanelOpen") && x.normalizedTime < 1f).Take(1)
				.Subscribe(delegate
				{
					SDCharStand.gameObject.SetActive(true);
				});
		}
		if (targetPanel != SpecPanel && SpecPanel.gameObject.activeSelf)
		{
			SpecPanel.gameObject.SetActive(false);
			SpecButton.normalSprite = "button_tab";
		}
		if (targetPanel != SkillPanel && SkillPanel.gameObject.activeSelf)
		{
			SkillPanel.gameObject.SetActive(false);
			SkillButton.normalSprite = "button_tab";
		}
		if (targetPanel != DescriptionPanel && DescriptionPanel.gameObject.activeSelf)
		{
			DescriptionPanel.gameObject.SetActive(false);
			DescriptionButton.normalSprite = "button_tab";
		}
		if (!targetPanel.gameObject.activeSelf)
		{
			targetPanel.gameObject.SetActive(true);
			targetButton.normalSprite = "button_tab_on";
		}
	}

	/// <summary>
	/// Loads the character prefab, adds it under the stand on the stand's layer, triggers its wait
	/// motion once it is active, and then raises its widget depths.
	/// </summary>
	private IEnumerator PutSDChar()
	{
		using (CommonUI.ShowLoadingIndicator(false))
		{
			using (AssetLoader assets = new AssetLoader())
			{
				string SDCharPath = mCard.GetInfo().GetSDCharPath();
				assets.Add(SDCharPath);
				assets.Load();
				while (!assets.isDone)
				{
					yield return null;
				}
				if (assets.error != null)
				{
					throw assets.error;
				}
				SDChar = NGUITools.AddChild(SDCharStand.gameObject, assets.Get(SDCharPath) as GameObject);
				NGUITools.SetLayer(SDChar, SDCharStand.gameObject.layer);
				yield return null;
				Animator animator = SDChar.GetComponent<Animator>();
				if (animator == null)
				{
					Debug.LogWarning("Animator is null");
				}
				else
				{
					while (!SDChar.activeInHierarchy)
					{
						yield return null;
					}
					MstCardMotion motion = MasterData.Get<MstCardMotion>(mCard.GetInfo().mci_motion_id.ToString());
					animator.SetTrigger(string.Format(motion.mcm_wait_motion_key, 1));
				}
				yield return null;
				// Adds the next free depth under this dialog to every widget of the model. This
				// makes the model draw above the dialog's own widgets.
				int addDepth = NGUITools.CalculateNextDepth(base.gameObject);
				UIWidget[] widgets = SDChar.GetComponentsInChildren<UIWidget>();
				foreach (UIWidget widget in widgets)
				{
					widget.depth += addDepth;
				}
			}
		}
	}

	/// <summary>
	/// Switches to full-image view: the detail panel and every ImageViewHidings object are hidden
	/// and the close button is shown. Tab state is reset, so the next tab tap takes the opening
	/// path in ChangePanel.
	/// </summary>
	public void OnTapLoupe()
	{
		SoundManager.Play(SoundID.SE_0015, false, 2);
		DetailPanel.gameObject.SetActive(false);
		detailOpened = false;
		SpecButton.normalSprite = "button_tab";
		SkillButton.normalSprite = "button_tab";
		DescriptionButton.normalSprite = "button_tab";
		CardViewCloseButton.gameObject.SetActive(true);
		foreach (Transform imageViewHiding in ImageViewHidings)
		{
			imageViewHiding.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Restores only the hidden objects; the detail panel stays closed until a tab is tapped.
	/// </summary>
	public void OnTapCardViewClose()
	{
		CardViewCloseButton.gameObject.SetActive(false);
		foreach (Transform imageViewHiding in ImageViewHidings)
		{
			imageViewHiding.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Each tap stops the playing clip and plays the next unlocked voice in turn, wrapping around.
	/// With levels [1, 3], the first tap plays level 1 and sets currentVoice to 2; the second plays
	/// level 3 and wraps back to 1. With no voices, it plays a different sound effect instead.
	/// </summary>
	public void OnTapVoice()
	{
		if (voiceSkillLevels.Count == 0)
		{
			SoundManager.Play(SoundID.SE_0003, false, 2);
			return;
		}
		if (currentVoiceHandle != null)
		{
			currentVoiceHandle.Stop();
			currentVoiceHandle = null;
		}
		MstSpecialSkill skillInfo = mCard.GetSkillInfo(voiceSkillLevels[currentVoice - 1]);
		AudioClip audioClip = mAssets.Get(skillInfo.GetVoicePath()) as AudioClip;
		if (audioClip != null)
		{
			currentVoiceHandle = SoundManager.Play(audioClip, true, 1);
		}
		currentVoice++;
		if (currentVoice > voiceSkillLevels.Count)
		{
			currentVoice = 1;
		}
	}

	private void SetSkillVoice()
	{
		voiceSkillLevels = new List<int>();
		// Only levels both within the limit and already reached are included. For example, limit 4
		// and SkillLevel 2 checks levels 1 and 2.
		int maxLevel = Math.Min(mCard.GetInfo().GetLimitSkillLevel(), mCard.SkillLevel);
		for (int i = 1; i <= maxLevel; i++)
		{
			string mss_voice_key = mCard.GetSkillInfo(i).mss_voice_key;
			if (!string.IsNullOrEmpty(mss_voice_key))
			{
				voiceSkillLevels.Add(i);
			}
		}
		if (voiceSkillLevels.Count == 0)
		{
			UIButton voiceButton = Voice.GetComponent<UIButton>();
			voiceButton.normalSprite = "voice_icon_off";
			voiceButton.pressedSprite = "voice_icon_off";
		}
	}

	private void Update()
	{
		UpdateValues();
	}

	/// <summary>
	/// Sets both the initial and the maximum stat texts and gives only the current set full alpha.
	/// It also starts the three-second swap timer.
	/// </summary>
	private void SetSpec()
	{
		Spec.HPLabel.text = mCard.CardStatus.mcs_init_hitpoint.ToString();
		Spec.AttackLabel.text = mCard.CardStatus.mcs_init_attack.ToString();
		Spec.DefenseLabel.text = mCard.CardStatus.mcs_init_defense.ToString();
		Spec.RecoverLabel.text = mCard.CardStatus.mcs_init_recover.ToString();
		Spec.UnisonLabel.text = mCard.CardStatus.mcs_init_unison.ToString();
		SetAlphaInitSpec((!isInitValue) ? 0f : 1f);
		MaxHPLabel.text = GetMaxString(mCard.CardStatus.mcs_limit_hitpoint);
		MaxAttackLabel.text = GetMaxString(mCard.CardStatus.mcs_limit_attack);
		MaxDefenseLabel.text = GetMaxString(mCard.CardStatus.mcs_limit_defense);
		MaxRecoverLabel.text = GetMaxString(mCard.CardStatus.mcs_limit_recover);
		MaxUnisonLabel.text = GetMaxString(mCard.CardStatus.mcs_limit_unison);
		SetAlphaMaxSpec(isInitValue ? 0f : 1f);
		openTime = RealTime.time;
	}

	private void SetAlphaInitSpec(float a)
	{
		SetAlpha(Spec.HPLabel, a);
		SetAlpha(Spec.AttackLabel, a);
		SetAlpha(Spec.DefenseLabel, a);
		SetAlpha(Spec.RecoverLabel, a);
		SetAlpha(Spec.UnisonLabel, a);
	}

	private void SetAlphaMaxSpec(float a)
	{
		SetAlpha(MaxHPLabel, a);
		SetAlpha(MaxAttackLabel, a);
		SetAlpha(MaxDefenseLabel, a);
		SetAlpha(MaxRecoverLabel, a);
		SetAlpha(MaxUnisonLabel, a);
	}

	private void SetLevel()
	{
		InitLevelLabel.text = "1";
		MaxLevelLabel.text = GetMaxString(mCard.CardStatus.mcs_limitlevel);
		SetAlpha(InitLevelLabel, (!isInitValue) ? 0f : 1f);
		SetAlpha(MaxLevelLabel, isInitValue ? 0f : 1f);
	}

	/// <summary>
	/// Prefixes the NGUI colour tag for red, so 80 becomes "[FF0000]80".
	/// </summary>
	private static string GetMaxString(uint max)
	{
		return "[FF0000]" + max;
	}

	/// <summary>
	/// After three seconds it flips which set is current and restarts the timer. fadeTime is set
	/// only after UpdateFade has run, so the fade begins on the next frame.
	/// </summary>
	private void UpdateValues()
	{
		bool wasInitValue = isInitValue;
		float elapsed = RealTime.time - openTime;
		if (elapsed >= 3f)
		{
			isInitValue = !isInitValue;
			openTime = RealTime.time;
		}
		UpdateFade();
		if (isInitValue != wasInitValue)
		{
			fadeTime = RealTime.time;
		}
	}

	/// <summary>
	/// For the first 0.5 s, easeLinear is given start 1, change -1 and duration 0.5 to fade out the
	/// set just left. For the next 0.5 s, it is given start 0 and change 1 to fade in the current
	/// set. After 1 s, fadeTime returns to 0, which stops the fade.
	/// </summary>
	private void UpdateFade()
	{
		if (fadeTime != 0f)
		{
			float elapsed = RealTime.time - fadeTime;
			float a = 0f;
			if (elapsed < 0.5f)
			{
				a = CharacterGrowMeterButton.easeLinear(elapsed, 1f, -1f, 0.5f);
				if (isInitValue)
				{
					SetAlphaMax(a);
				}
				else
				{
					SetAlphaInit(a);
				}
			}
			else if (elapsed < 1f)
			{
				a = CharacterGrowMeterButton.easeLinear(elapsed - 0.5f, 0f, 1f, 0.5f);
				if (isInitValue)
				{
					SetAlphaInit(a);
				}
				else
				{
					SetAlphaMax(a);
				}
			}
			else
			{
				fadeTime = 0f;
			}
		}
	}

	private void SetAlphaMax(float a)
	{
		SetAlpha(MaxLevelLabel, a);
		SetAlphaMaxSpec(a);
	}

	private void SetAlphaInit(float a)
	{
		SetAlpha(InitLevelLabel, a);
		SetAlphaInitSpec(a);
	}

	/// <summary>
	/// Color is a struct, so it is copied, changed and assigned back for the new alpha to apply.
	/// </summary>
	private static void SetAlpha(UIWidget label, float a)
	{
		Color color = label.color;
		color.a = a;
		label.color = color;
	}
}
