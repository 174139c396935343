/*
 * Shows a card's detail dialog. The static Open loads the additive scene once and keeps its first
 * instance as a hidden template. It then loads the card image, background and skill voices, opens
 * a dialog copy, fills it through SetCard and waits for that copy to go away before calling
 * onClose. SetCard fans out to SetCardSpec, SetCardSkill and SetCardDescription, which turn
 * master-data codes into sprite names and label text. Tab taps go through ChangePanel, which
 * toggles a shared detail panel and one of three sub-panels; the description tab also spawns an SD
 * character on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using UniRx;

/// <summary>
/// キャラ確認
/// </summary>
public class CharacterDetailScene : MonoBehaviour {
  public UITexture Image;
  public UITexture Background;
  public UISprite FrameL;
  public UISprite FrameR;
  public UISprite Rarity;
  public UILabel AliasLabel;
  public UILabel NameLabel;
  public UILabel TribeLabel;
  public UILabel CostLabel;
  public UILabel LevelLabel;
  public Transform CardTypeBg;
  public Transform CardTypeSkill;
  public Transform CardTypeLimitBreak;
  public Transform CardTypeSell;
  public UISprite Attribute;
  public UISprite TypeFront1;
  public UISprite TypeFront2;
  public UISprite TypeSide1;
  public UISprite TypeSide2;
  public UISprite TypeBehind1;
  public UISprite TypeBehind2;
  public UISprite SpecialForce;
  public UISprite Voice;
  public UISprite Loupe;
  public UIButton LockButton;
  public UIButton UnlockButton;
  public UIButton SpecButton;
  public UIButton SkillButton;
  public UIButton DescriptionButton;
  public Transform DetailPanel;
  public Transform SpecPanel;
  public Transform SkillPanel;
  public Transform DescriptionPanel;
  public SpecUI Spec;
  public SkillUI Skill;
  public DescriptionUI Description;
  /// <summary>
  /// Objects hidden by OnTapLoupe for the full-image view and shown again by OnTapCardViewClose.
  /// </summary>
  public List<Transform> ImageViewHidings;
  public UIButton CardViewCloseButton;
  /// <summary>
  /// Parent for the SD character spawned by PutSDChar; ChangePanel hides it while the detail
  /// panel's open animation plays.
  /// </summary>
  public Transform SDCharStand;

  /// <summary>
  /// Labels filled by SetCardSpec; Cost0Label to Cost5Label show the master sortie costs lv0 to
  /// lv5.
  /// </summary>
  [Serializable]
  public class SpecUI {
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

  /// <summary>
  /// SelectTransforms is indexed by SkillLevel - 1 to place SelectBg; each SkillNViewObjects list
  /// is shown or hidden as one skill row.
  /// </summary>
  [Serializable]
  public class SkillUI {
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
  public class DescriptionUI {
    public UILabel Belong;
    public UILabel Profile;
    public UILabel Description;
  }

  /// <summary>
  /// First instance whose Awake runs; it serves as the template for dialogs and is cleared in
  /// OnDestroy, so the next Open loads the scene again.
  /// </summary>
  static CharacterDetailScene prefab;

  /// <summary>
  /// カードを表示
  /// </summary>
  /// <param name="card">カード</param>
  /// <param name="onClose">シーンが閉じられたときの処理</param>
  public static void Open(Data.Player.Card card, Action onClose = null)
  {
    Debug.Log("CharacterDetailScene.Open");
    // Fire-and-forget: errors go to SceneManager.ErrorHandler, and because the routine stops at
    // the throw, onClose is not called in that case.
    Observable.FromCoroutine(() => OpenRoutine(card, onClose))
      .Subscribe(
        _ => { },
        ex => SceneManager.ErrorHandler(ex));
  }

  static IEnumerator OpenRoutine(Data.Player.Card card, Action onClose)
  {
    // The loader stays undisposed until the dialog is gone, because SetCard stores it in mAssets
    // and OnTapVoice takes clips from it.
    using (var assets = new AssetLoader()) {
      // とりあえずローディングインディケータ出しとく
      using (CommonUI.ShowLoadingIndicator(hideNavigation: false)) {
        // シーンロード
        if (prefab == null) {
          // The template's Awake sets prefab, so the loop polls once per frame until the loaded
          // scene's object has woken.
          yield return Application.LoadLevelAdditiveAsync("CharacterDetailScene");
          while (prefab == null) {
            yield return null;
          }
        }

        // データロード
        var cardInfo = card.GetInfo();

        assets.Add(cardInfo.GetImagePath());
        assets.Add(cardInfo.GetBgPath());
        // Counts down from the limit skill level, e.g. a limit of 3 adds the voices for levels 3,
        // 2 and 1, so OnTapVoice can take any clip without waiting.
        for (int i = cardInfo.GetLimitSkillLevel(); i >= 1; i--) {
          assets.Add(card.GetSkillInfo(i).GetVoicePath());
        }

        assets.Load();

        while (!assets.isDone) {
          yield return null;
        }

        // Throwing inside the using blocks disposes the loading indicator and the loader before
        // the error reaches Open's handler.
        if (assets.error != null) {
          throw assets.error;
        }
      }

      // UI開いて閉じるまで待つ
      var scene = CommonUI.OpenDialog(
          prefab.gameObject)
        .GetComponent<CharacterDetailScene>();
      // Filling happens on the dialog copy, not on prefab, so the template keeps its untouched
      // state for the next Open.
      scene.SetCard(card, assets);

      // A destroyed copy compares equal to null under Unity's rules and a disabled one fails the
      // enabled check; either ends the wait.
      while (scene != null && scene.enabled) {
        yield return null;
      }
    }

    // Runs after the loader is disposed, so clips from it should not be used here.
    if (onClose != null) {
      onClose();
    }
  }

  void Awake()
  {
    // Only the first instance does this setup; later instances see prefab already set and skip it.
    if (prefab == null) {
      prefab = this;

      // CommonUIをいったん外してつける
      var commonUi = GetComponentInChildren<UIRoot>().gameObject;
      // Resets the scale a UIRoot may have applied, then strips the root, panel, rigidbody and
      // child camera so only plain widgets remain. Destroy takes effect at the end of the frame.
      commonUi.transform.localScale = Vector3.one;
      Destroy(commonUi.GetComponent<UIRoot>());
      Destroy(commonUi.GetComponent<UIPanel>());
      Destroy(commonUi.rigidbody);
      Destroy(commonUi.GetComponentInChildren<UICamera>().gameObject);

      // 各コンポーネントを非表示に
      gameObject.SetActive(false);

      // イベント登録
      EventDelegate.Add(this.LockButton.onClick, this.OnTapLock);
      // Lock and unlock share one handler, which flips whatever the current Protected flag is.
      EventDelegate.Add(this.UnlockButton.onClick, this.OnTapLock);
      NGUITools.AddWidgetCollider(this.LockButton.gameObject);
      NGUITools.AddWidgetCollider(this.UnlockButton.gameObject);

      EventDelegate.Add(this.SpecButton.onClick, this.OnTapSpec);
      EventDelegate.Add(this.SkillButton.onClick, this.OnTapSkill);
      EventDelegate.Add(this.DescriptionButton.onClick, this.OnTapDescription);

      EventDelegate.Add(this.CardViewCloseButton.onClick, this.OnTapCardViewClose);

      // Loupe and Voice are sprites rather than buttons, so each gets a collider plus a
      // UIEventTrigger to receive clicks.
      NGUITools.AddWidgetCollider(this.Loupe.gameObject);
      var loupeTrigger = this.Loupe.gameObject.AddComponent<UIEventTrigger>();
      EventDelegate.Add(loupeTrigger.onClick, this.OnTapLoupe);

      NGUITools.AddWidgetCollider(this.Voice.gameObject);
      var voiceTrigger = this.Voice.gameObject.AddComponent<UIEventTrigger>();
      EventDelegate.Add(voiceTrigger.onClick, this.OnTapVoice);
    }
  }

  void OnDestroy()
  {
    // Only the template clears the static, so destroying a dialog copy does not force a scene
    // reload.
    if (prefab == this) {
      prefab = null;
    }
  }

  void SetCard(Data.Player.Card card, AssetLoader assets)
  {
    // Kept for the later handlers: lock, voice playback and SD character loading all read these.
    mCard = card;
    mAssets = assets;

    mDetailPanelAnimator = DetailPanel.GetComponent<Animator>();

    var cardInfo = card.GetInfo();

    // Rarity codes 1 to 4 map to n, r, sr and ssr; any other code gives an empty string, and
    // sprite names are then built around it.
    var rarity = cardInfo.mci_rarity == 1 ? "n" :
      cardInfo.mci_rarity == 2 ? "r" : 
      cardInfo.mci_rarity == 3 ? "sr" :
      cardInfo.mci_rarity == 4 ? "ssr" : string.Empty;
    var attribute = cardInfo.mci_attribute_id == 1 ? "hi" :
      cardInfo.mci_attribute_id == 2 ? "mizu" :
      cardInfo.mci_attribute_id == 3 ? "ki" :
      cardInfo.mci_attribute_id == 4 ? "hikari" :
      cardInfo.mci_attribute_id == 5 ? "yami" : string.Empty;

    // カード情報
    Image.mainTexture = assets.Get(cardInfo.GetImagePath()) as Texture;
    Background.mainTexture = assets.Get(cardInfo.GetBgPath()) as Texture;

    // Card type 2 uses the boueikouken rarity sprite and a single frame that ignores rarity; e.g.
    // rarity 3 with type 1 gives "rarity_sr" and "card_sr_frame_L"/"_R".
    Rarity.spriteName = string.Format(cardInfo.mci_card_type_id == 2 ? 
                                      "rarity_boueikouken_{0}" : "rarity_{0}", 
                                      rarity);
    
    var frame = string.Empty;
    if (cardInfo.mci_card_type_id != 2) {
      frame = string.Format("card_{0}_frame", rarity);
    }
    else {
      frame = "card_boueikouken_frame";
    }

    FrameL.spriteName = frame + "_L";
    FrameR.spriteName = frame + "_R";

    AliasLabel.text = cardInfo.mci_alias;
    NameLabel.text = cardInfo.mci_name;

    // Race codes 1 to 4 map to display names; other codes leave the label empty.
    TribeLabel.text = cardInfo.mci_race == 1 ? "吸血鬼" :
      cardInfo.mci_race == 2 ? "ヨハネ" :
      cardInfo.mci_race == 3 ? "人間" :
      cardInfo.mci_race == 4 ? "鬼" : string.Empty;
    CostLabel.text = cardInfo.mci_teamcost.ToString();

    LevelLabel.text = string.Format("{0}/{1}", card.Level, card.MaxLevel);

    // カードタイプ
    if (cardInfo.mci_card_type_id == 3) {
      this.CardTypeLimitBreak.gameObject.SetActive(true);
    }
    else if (cardInfo.mci_card_type_id == 4) {
      this.CardTypeSkill.gameObject.SetActive(true);
    }
    else if (cardInfo.mci_card_type_id == 5) {
      this.CardTypeSell.gameObject.SetActive(true);
    }
    else {
      this.CardTypeBg.gameObject.SetActive(false);
    }

    Attribute.spriteName = string.Format("card_zokusei_{0}_icon", attribute);
    // A placement icon is shown only when its master flag equals 1.
    TypeFront1.gameObject.SetActive(cardInfo.mci_best_place_flont1 == 1);
    TypeFront2.gameObject.SetActive(cardInfo.mci_best_place_flont2 == 1);
    TypeSide1.gameObject.SetActive(cardInfo.mci_best_place_side1 == 1);
    TypeSide2.gameObject.SetActive(cardInfo.mci_best_place_side2 == 1);
    TypeBehind1.gameObject.SetActive(cardInfo.mci_best_place_behind1 == 1);
    TypeBehind2.gameObject.SetActive(cardInfo.mci_best_place_behind2 == 1);

    // Shown when any special-force period for this card id contains the current server time, with
    // both ends inclusive.
    this.SpecialForce.gameObject.SetActive(
        CardSpecialForce.Get(card.CardId).
        Any(x => x.startDate <= WebAPI.Time.Now && WebAPI.Time.Now <= x.endDate));

    // ロックボタン
    if (PlayerData.Card.ContainsKey(card.Id) == true) {
      this.LockButton.gameObject.SetActive(card.Protected);
      this.UnlockButton.gameObject.SetActive(!card.Protected);
    }
    else {
      this.LockButton.gameObject.SetActive(false);
      this.UnlockButton.gameObject.SetActive(false);
    }

    // スペック
    SetCardSpec(card);

    // スキル
    SetCardSkill(card);

    // 図鑑
    SetCardDescription(card);
  }

  void SetCardSpec(Data.Player.Card card)
  {
    var cardInfo = card.GetInfo();

    // ステータス
    Spec.HPLabel.text = card.GetHitpoint().ToString();
    Spec.AttackLabel.text = card.GetAttack().ToString();
    Spec.DefenseLabel.text = card.GetDefense().ToString();
    Spec.RecoverLabel.text = card.GetRecover().ToString();
    Spec.UnisonLabel.text = card.GetUnison().ToString();
    Spec.SpeedLabel.text = card.GetSpeed().ToString();

    // 配置コスト
    Spec.Cost0Label.text = cardInfo.mci_sortiecost_lv0.ToString();
    Spec.Cost1Label.text = cardInfo.mci_sortiecost_lv1.ToString();
    Spec.Cost2Label.text = cardInfo.mci_sortiecost_lv2.ToString();
    Spec.Cost3Label.text = cardInfo.mci_sortiecost_lv3.ToString();
    Spec.Cost4Label.text = cardInfo.mci_sortiecost_lv4.ToString();
    Spec.Cost5Label.text = cardInfo.mci_sortiecost_lv5.ToString();

    var leaderSkill = cardInfo.GetLeaderSkill();
    // A missing leader skill blanks both labels instead of leaving old text.
    if (leaderSkill == null) {
      Spec.LSNameLabel.text = Spec.LSDescriptionLabel.text = string.Empty;
    }
    else {
      Spec.LSNameLabel.text = leaderSkill.mls_name;
      Spec.LSDescriptionLabel.text = leaderSkill.mls_text;
    }
  }

  void SetCardSkill(Data.Player.Card card)
  {
    // Collects voice keys of unlocked skills; only the count is used, to pick the voice icon
    // sprites.
    var voices = new List<string>();

    var skillInfo = card.GetSkillInfo();
    // With no current skill the selection highlight is hidden and SkillName keeps its previous
    // text.
    if (skillInfo == null) {
      this.Skill.SelectBg.gameObject.SetActive(false);
    }
    else {
      this.Skill.SkillName.text = skillInfo.mss_name;
      // SkillLevel is 1-based, so level 1 uses SelectTransforms[0].
      this.Skill.SelectBg.transform.localPosition =
        this.Skill.SelectTransforms[card.SkillLevel - 1].localPosition;
    }

    var limitskill_level = card.GetInfo().GetLimitSkillLevel();

    // Row i shows skill level i + 1 and uses the matching Skill{i} labels and objects.
    foreach (var i in Enumerable.Range(0, 4)) {
      UILabel skillText = null;
      UILabel skillVoice = null;
      List<GameObject> targetObjects = null;
      if (i == 0) {
        skillText = this.Skill.Skill0Text;
        skillVoice = this.Skill.Skill0Voice;
        targetObjects = this.Skill.Skill0ViewObjects;
      }
      else if (i == 1) {
        skillText = this.Skill.Skill1Text;
        skillVoice = this.Skill.Skill1Voice;
        targetObjects = this.Skill.Skill1ViewObjects;
      }
      else if (i == 2) {
        skillText = this.Skill.Skill2Text;
        skillVoice = this.Skill.Skill2Voice;
        targetObjects = this.Skill.Skill2ViewObjects;
      }
      else if (i == 3) {
        skillText = this.Skill.Skill3Text;
        skillVoice = this.Skill.Skill3Voice;
        targetObjects = this.Skill.Skill3ViewObjects;
      }

      // Rows beyond the card's limit are hidden entirely, e.g. a limit of 2 shows rows 0 and 1 and
      // hides rows 2 and 3.
      if (i + 1 > limitskill_level) {
        foreach (var obj in targetObjects) {
          obj.SetActive(false);
        }
      }
      else {
        foreach (var obj in targetObjects) {
          obj.SetActive(true);
        }
        
        // Rows within the limit but above the current level show placeholders, e.g. SkillLevel 2
        // with limit 4 masks rows 2 and 3.
        if (card.SkillLevel < i + 1) {
          skillText.text = skillVoice.text = "？？？";
        }
        else { 
          var skill = card.GetSkillInfo(i + 1);
          
          skillText.text = skill.mss_text;
          skillVoice.text = skill.mss_voice_text;

          if (!string.IsNullOrEmpty(skill.mss_voice_key)) {
            voices.Add(skill.mss_voice_key);
          }
        }
      }
    }

    {
      var VoiceButton = this.Voice.GetComponent<UIButton>();
      // Only the icon changes here; OnTapVoice checks separately for voices and plays an error
      // sound when there are none.
      if (voices.Count == 0) {
        VoiceButton.normalSprite = "voice_icon_off";
        VoiceButton.pressedSprite = "voice_icon_off";
      }
      else {
        VoiceButton.normalSprite = "voice_icon";
        VoiceButton.pressedSprite = "voice_icon_on";
      }
    }
  }

  void SetCardDescription(Data.Player.Card card)
  {
    var cardInfo = card.GetInfo();

    Description.Belong.text = cardInfo.mci_community;

    // The sign of age, height and weight encodes certainty: 0 shows "？？？", a positive value is
    // exact and a negative value is shown as an estimate of its magnitude. Height and weight are
    // divided by ten before one-decimal formatting, so 1620 shows "162.0cm" and -1620 shows
    // "推定162.0cm". A birthday of "0" means unknown, and blood types 1 to 4 map to A, B, O and AB.
    Description.Profile.text = string.Format("年齢　　{0}\n誕生日　{1}\n身長　　{2}\n体重　　{3}\n血液型　{4}",
                                             cardInfo.mci_age == 0 ? "？？？" :
                                             cardInfo.mci_age > 0 ? string.Format("{0}歳", cardInfo.mci_age) : string.Format("推定{0}歳", -(cardInfo.mci_age)),  // たまにある推定x歳
                                             cardInfo.mci_birthday == "0" ? "？？？" :
                                             string.Format("{0}", cardInfo.mci_birthday),
                                             cardInfo.mci_height == 0 ? "？？？" :
                                             cardInfo.mci_height > 0 ? string.Format("{0:0.0}cm", cardInfo.mci_height / 10) : string.Format("推定{0:0.0}cm", -(cardInfo.mci_height / 10)),
                                             cardInfo.mci_weight == 0 ? "？？？" :
                                             cardInfo.mci_weight > 0 ? string.Format("{0:0.0}kg", cardInfo.mci_weight / 10) : string.Format("推定{0:0.0}kg", -(cardInfo.mci_weight / 10)),
                                             cardInfo.mci_blood_type == 4 ? "ＡＢ型" :
                                             cardInfo.mci_blood_type == 3 ? "Ｏ型" :
                                             cardInfo.mci_blood_type == 2 ? "Ｂ型" :
                                             cardInfo.mci_blood_type == 1 ? "Ａ型" : "？？？");

    Description.Description.text = cardInfo.mci_text;
  }

  public void OnTapLock()
  {
    SoundManager.Play(SoundID.SE_0002);
    // Errors from the request go to SceneManager.ErrorHandler.
    LockRoutine()
      .ToObservable()
      .Subscribe(
        _ => { },
        ex => SceneManager.ErrorHandler(ex));
  }

  IEnumerator LockRoutine()
  {
    using (CommonUI.ShowLoadingIndicator(hideNavigation: false)) {
      // Sends the opposite of the current flag: 0 when protected, 1 when not.
      var api = new WebAPI.Gen.SetCardProtectFlag(
        mCard.Id,
        mCard.Protected ? 0 : 1);

      api.Call();

      while (!api.isDone) {
        yield return null;
      }

      if (api.error != null) {
        throw api.error;
      }

      // The local flag and the buttons change only after the server call succeeds; on error the
      // throw leaves both as they were.
      mCard.Protected = !mCard.Protected;

      this.LockButton.gameObject.SetActive(mCard.Protected);
      this.UnlockButton.gameObject.SetActive(!mCard.Protected);
    }
  }

  public void OnTapSpec()
  {
    this.ChangePanel(this.SpecPanel, this.SpecButton);
  }

  public void OnTapSkill()
  {
    this.ChangePanel(this.SkillPanel, this.SkillButton);
  }

  public void OnTapDescription()
  {
    this.ChangePanel(this.DescriptionPanel, this.DescriptionButton);

    // ChangePanel may have just closed this panel if it was already open, so the SD character is
    // handled only when the panel is now active.
    if (DescriptionPanel.gameObject.activeSelf) {
      // The first visit spawns the character; later visits wait until it is active in the
      // hierarchy, because ChangePanel hides its stand during the open animation, and then fire
      // the wait motion once.
      if (SDChar == null) {
        Observable.FromCoroutine(this.PutSDChar)
          .Subscribe(
            _ => { },
            ex => SceneManager.ErrorHandler(ex));
      }
      else {
        Observable.EveryUpdate()
          .Where(_ => SDChar != null && DescriptionPanel.gameObject.activeSelf)
          .SkipWhile(_ => !SDChar.activeInHierarchy)
          .Take(1)
          .Subscribe(_ => {
              var animator = SDChar.GetComponent<Animator>();
              var motion = MasterData.Get<Data.Gen.MstCardMotion>(mCard.GetInfo().mci_motion_id.ToString());
              // The master motion key is a format string whose {0} is filled with 1.
              animator.SetTrigger(string.Format(motion.mcm_wait_motion_key, 1));
          });
      }
    }
  }

  void ChangePanel(Transform targetPanel, UIButton targetButton)
  {
    SoundManager.Play(SoundID.SE_0015);
    // Three cases: open with the tapped panel already showing closes everything; open with another
    // panel switches; closed opens the detail panel with its animation and then the target.
    if (detailOpened) {
      if (targetPanel.gameObject.activeSelf) {
        detailOpened = false;
        targetButton.normalSprite = "button_tab";
        targetPanel.gameObject.SetActive(false);
        // Returns early so the steps below do not reopen the panel just closed.
        mDetailPanelAnimator.Play("CharacterDetailPanelClose");
        return;
      }
    }
    else {
      detailOpened = true;
      DetailPanel.gameObject.SetActive(true);
      mDetailPanelAnimator.Play("CharacterDetailPanelOpen");
      // The stand stays hidden while the open animation runs. The stream skips one frame so the
      // animator state is current, skips frames while the open state is under normalizedTime 1,
      // then shows the stand once.
      SDCharStand.gameObject.SetActive(false);

      Observable.EveryUpdate()
        .Where(_ => mDetailPanelAnimator != null)
        .DelayFrame(1)
        .Select(_ => mDetailPanelAnimator.GetCurrentAnimatorStateInfo(0))
        .SkipWhile(x => (x.IsName("CharacterDetailPanelOpen") && x.normalizedTime < 1.0f))
        .Take(1)
        .Subscribe(_ => {
          SDCharStand.gameObject.SetActive(true);
        });
    }

    // Hides any other active sub-panel and resets its tab sprite, so at most one tab shows as
    // selected.
    if (targetPanel != this.SpecPanel && this.SpecPanel.gameObject.activeSelf) {
      this.SpecPanel.gameObject.SetActive(false);
      this.SpecButton.normalSprite = "button_tab";
    }
    if (targetPanel != this.SkillPanel && this.SkillPanel.gameObject.activeSelf) {
      this.SkillPanel.gameObject.SetActive(false);
      this.SkillButton.normalSprite = "button_tab";
    }
    if (targetPanel != this.DescriptionPanel && this.DescriptionPanel.gameObject.activeSelf) {
      this.DescriptionPanel.gameObject.SetActive(false);
      this.DescriptionButton.normalSprite = "button_tab";
    }

    // Skipped when the target is already active, which is the case when switching is not needed.
    if (!targetPanel.gameObject.activeSelf) {
      targetPanel.gameObject.SetActive(true);
      targetButton.normalSprite = "button_tab_on";
    }
  }

  IEnumerator PutSDChar()
  {
    using (CommonUI.ShowLoadingIndicator(hideNavigation: false)) {
      // This loader is separate from mAssets and is disposed at the end; the character used is the
      // copy made by AddChild.
      using (var assets = new AssetLoader()) {
        var SDCharPath = mCard.GetInfo().GetSDCharPath();
        assets.Add(SDCharPath);
        assets.Load();
        while (!assets.isDone) {
          yield return null;
        }

        if (assets.error != null) {
          throw assets.error;
        }

        SDChar =
          NGUITools.AddChild(SDCharStand.gameObject, assets.Get(SDCharPath) as GameObject);
        // Moves the copy onto the stand's layer so it renders with the rest of the stand.
        NGUITools.SetLayer(SDChar, SDCharStand.gameObject.layer);

        // Waits a frame after instantiation before using the Animator.
        yield return null;

        var animator = SDChar.GetComponent<Animator>();
        if (animator == null) {
          Debug.LogWarning("Animator is null");
        }
        else {
          // The stand may be hidden by ChangePanel's open animation, so the trigger is only set
          // once the character is active in the hierarchy.
          while (!SDChar.activeInHierarchy) {
            yield return null;
          }

          var motion = MasterData.Get<Data.Gen.MstCardMotion>(mCard.GetInfo().mci_motion_id.ToString());
          animator.SetTrigger(string.Format(motion.mcm_wait_motion_key, 1));
        }

        yield return null;

        // Offsets every widget of the character by the next free depth under this dialog, so it
        // draws above the widgets already there.
        var addDepth = NGUITools.CalculateNextDepth(gameObject);
        foreach (var widget in SDChar.GetComponentsInChildren<UIWidget>()) {
          widget.depth += addDepth;
        }
      }
    }
  }

  Data.Player.Card mCard;
  AssetLoader mAssets;
  /// <summary>
  /// Null until PutSDChar spawns the character; OnTapDescription uses this to choose between
  /// spawning and replaying the wait motion.
  /// </summary>
  GameObject SDChar;
  Animator mDetailPanelAnimator;

  /// <summary>
  /// True while the detail panel is shown; ChangePanel and OnTapLoupe keep it in step.
  /// </summary>
  bool detailOpened;

  public void OnTapLoupe()
  {
    SoundManager.Play(SoundID.SE_0015);
    // Hides the detail panel without its close animation and resets every tab sprite, but leaves
    // the sub-panels' own active state. Because detailOpened becomes false, the next tab tap goes
    // through ChangePanel's opening branch.
    this.DetailPanel.gameObject.SetActive(false);
    this.detailOpened = false;
    this.SpecButton.normalSprite = "button_tab";
    this.SkillButton.normalSprite = "button_tab";
    this.DescriptionButton.normalSprite = "button_tab";
    this.CardViewCloseButton.gameObject.SetActive(true);

    foreach (var t in this.ImageViewHidings) {
      t.gameObject.SetActive(false);
    }
  }

  public void OnTapCardViewClose()
  {
    this.CardViewCloseButton.gameObject.SetActive(false);

    foreach (var t in this.ImageViewHidings) {
      t.gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// Skill level of the next voice to play; it cycles from 1 up to the lower of the limit skill
  /// level and the current SkillLevel.
  /// </summary>
  int currentVoice = 1;
  SoundManager.SoundHandle currentVoiceHandle;

  public void OnTapVoice()
  {
    // Only checks whether any of levels 1 to 4 has a voice key; which voice plays is chosen by
    // currentVoice.
    var voices =
      Enumerable.Range(1, 4)
      .Select(x => mCard.GetSkillInfo(x))
      .Where(x => x != null)
      .Where(x => !string.IsNullOrEmpty(x.mss_voice_key));

    if (!voices.Any()) {
      SoundManager.Play(SoundID.SE_0003);
      return;
    }

    // Stops the previous voice so taps never overlap clips.
    if (currentVoiceHandle != null) {
      currentVoiceHandle.Stop();
      currentVoiceHandle = null;
    }

    var skill = mCard.GetSkillInfo(currentVoice);
    var voicePath = skill.GetVoicePath();
    if (!string.IsNullOrEmpty(voicePath)) {
      // Clips come from the loader kept open by OpenRoutine. A missing path or clip plays nothing,
      // but the index still advances.
      var clip = mAssets.Get(voicePath) as AudioClip;
      if (clip != null) {
        currentVoiceHandle = SoundManager.Play(clip, true, 1);
      }
    }

    // With limit 3 and SkillLevel 2, taps play levels 1, 2, 1, 2 and so on.
    currentVoice++;
    if (currentVoice > mCard.GetInfo().GetLimitSkillLevel() || 
        currentVoice > mCard.SkillLevel) {
      currentVoice = 1;
    }
  }

}
