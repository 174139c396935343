/*
 * Shows one party slot's icon and stats, and while a buff is active alternates the attack, defense
 * and recover labels between base and buffed values with a fade. SetCard must run first, because
 * it caches the card, the confirm screen and the base stats that later steps read. SetAttack
 * starts or stops the alternation. While it runs, Update calls UpdateValues, which flips the shown
 * set every CHANGE_SPAN seconds and starts a fade that UpdateFade plays over two FADE_SPAN halves.
 * OnClick opens the card's detail screen.
 */
using UnityEngine;
using Data;
using Data.Player;
using Data.Gen;

/// <summary>
/// ボタン内に隊員のアイコンと各種ステータスを表示するコントローラー
/// </summary>
public class QuestTroopsMember : MonoBehaviour
{
	private const float FADE_SPAN = 0.5f;
	/// <summary>
	/// Seconds between swaps of base and buffed values; a fade lasts twice FADE_SPAN, which is 1
	/// second.
	/// </summary>
	private const float CHANGE_SPAN = 3.0f;

	#region Serialize Fields

	/// <summary>
	/// HPを表示するラベル
	/// </summary>
	[SerializeField]
	UILabel HPValue;

	/// <summary>
	/// 攻撃力を表示するラベル
	/// </summary>
	[SerializeField]
	UILabel AttackValue;

	/// <summary>
	/// 防御力を表示するラベル
	/// </summary>
	[SerializeField]
	UILabel DefenseValue;

	/// <summary>
	/// 回復力を表示するラベル
	/// </summary>
	[SerializeField]
	UILabel RecoverValue;

	/// <summary>
	/// レベルラベル格納ローカライズ用
	/// </summary>
	[SerializeField]
	string LevelName;

	/// <summary>
	/// レベルを表示するラベル
	/// </summary>
	[SerializeField]
	UILabel Level;

	/// <summary>
	/// コストを表示するラベル
	/// </summary>
	[SerializeField]
	UILabel Cost;

	/// <summary>
	/// キャプテンを表示するオブジェクト
	/// </summary>
	[SerializeField]
	GameObject Captain;

	/// <summary>
	/// 極小の時の増分
	/// </summary>
	[SerializeField]
	int	AttackUpSmall;

	/// <summary>
	/// 小の時の増分
	/// </summary>
	[SerializeField]
	int	AttackUpLarge;

	/// <summary>
	/// 最大の時の増分
	/// </summary>
	[SerializeField]
	int	AttackUpMaximum;

	/// <summary>
	/// 増分が発生した時の色（デフォルトは青）
	/// </summary>
	[SerializeField]
	Color UpColor;

	/// <summary>
	/// 隊員アイコンこプレファブ
	/// </summary>
	[SerializeField]
	GameObject CardIconPrefab;

	/// <summary>
	/// 隊員不在の時の背景
	/// </summary>
	[SerializeField]
	GameObject Background;

	#endregion	// SerializeFields

	#region Private Fields

	/// <summary>
	/// HP初期値
	/// </summary>
	uint mBaseHitpoint;

	/// <summary>
	/// 攻撃初期値
	/// </summary>
	uint mBaseAttack;

	/// <summary>
	/// 防御初期値
	/// </summary>
	uint mBaseDefense;

	/// <summary>
	/// 回復初期値
	/// </summary>
	uint mBaseRecover;

	/// <summary>
	/// 通常カラー
	/// </summary>
	Color mDefalutColor;

	/// <summary>
	/// 表示対象カードデータ
	/// </summary>
	private Card mMember;

	/// <summary>
	/// カメラ
	/// </summary>
	private UICamera mCamera;

	private QuestConfirm mConfirm;

	/// <summary>
	/// 点滅フラグ
	/// </summary>
	private bool mIsFlash;

	/// <summary>
	/// fadeTime is when the current fade began, with 0 meaning no fade is running; openTime is the
	/// last swap time; isInitValue is true while base values are the target.
	/// </summary>
	float fadeTime;
	float openTime;
	bool isInitValue=true;

	#endregion // Private Fields

	#region Public Method

	/// <summary>
	/// 引数に指定した内容で、ボタン内のアイコンと各種ステータスを更新する
	/// </summary>
	/// <param name="isCaptain">キャプテンかどうか</param>
	/// <param name="member">指定した隊員情報</param>
	/// <param name="scene">クエストシーン</param>
	public void SetCard(bool isCaptain, Card member, QuestFlashing flashing, QuestScene scene, QuestConfirm confirm)
	{
		mMember = member;
		mConfirm = confirm;

		// An empty slot hides every label and shows the placeholder; mMember stays null, so
		// OnClick and SetAttack ignore this slot.
		if (mMember == null)
		{
			// NOTE:空きの時はビリティーの影響は受けない
			this.HPValue.gameObject.SetActive(false);
			this.AttackValue.gameObject.SetActive(false);
			this.DefenseValue.gameObject.SetActive(false);
			this.RecoverValue.gameObject.SetActive(false);
			this.Level.gameObject.SetActive(false);
			this.Cost.gameObject.SetActive(false);
			this.Captain.gameObject.SetActive(false);
			Background.gameObject.SetActive(true);
		}
		else
		{
			Background.gameObject.SetActive(false);
			// HP、攻撃、防御、回復を設定
			mBaseHitpoint = member.GetHitpoint();
			mBaseAttack = member.GetAttack();
			mBaseDefense = member.GetDefense();
			mBaseRecover = member.GetRecover();

			this.HPValue.text = mBaseHitpoint.ToString();
			this.AttackValue.text = mBaseAttack.ToString();
			this.DefenseValue.text = mBaseDefense.ToString();
			this.RecoverValue.text = mBaseRecover.ToString();

			// レベルを設定
			this.Level.text = RankingScene.GetCardLevelLabel(member.Level,member.MaxLevel,member.GetMaster().mcs_limitlevel);

			// コストを設定
			MstCardInfo info = member.GetInfo();

			Texture cardTexture  = scene.context.assets.Get(info.GetIconPath()) as Texture;

			this.Cost.text = info.mci_teamcost.ToString();

			// キャプテンかどうか
			this.Captain.SetActive(isCaptain);

			// カードアイコンを表示
			CardIconPrefab.SetActive(true);
			// The icon template is active only during cloning, so the copy is active and the
			// template stays hidden; the copy takes the template's local position.
			GameObject cardIcon = NGUITools.AddChild(this.gameObject, CardIconPrefab);

			cardIcon.transform.localPosition = CardIconPrefab.transform.localPosition;

			CardIconPrefab.SetActive(false);

			cardIcon.GetComponent<CharacterCardIcon>().SetCard(info, cardTexture);

		}
	}

	/// <summary>
	/// ユーザによってクリックされた時に呼ばれる
	/// </summary>
	public void OnClick()
	{
		if (mMember == null)
		{
			return;
		}

		SoundManager.Play(SoundID.SE_0006);

		// キャラクター詳細画面を開く
		CharacterDetailScene.Open(mMember, null);
	}

	#endregion // Public Method

	#region Private Method

	/// <summary>
	/// 増分が発生した時の、各ステータスのラベルを更新する
	/// </summary>
	/// <param name="attackUp"> 増分のenum</param>
	public void	SetAttack(AttackUp attackUp)
	{
		if (mMember == null)
		{
			return;
		}

		switch (attackUp)
		{
			// None restores the base values at full opacity in the default color and stops the
			// alternation.
			case AttackUp.None:
				SetAlphaInit (1.0f);
				mIsFlash = false;
				break;

			case AttackUp.Small:
				// Each buff level starts the same alternation, showing the base values first.
				SetAttackUp(AttackUpSmall);
				break;

			case AttackUp.Large:
				SetAttackUp(AttackUpLarge);
				break;

			case AttackUp.Maximum:
				SetAttackUp(AttackUpMaximum);
				break;
		}
	}

	void Awake ()
	{
		// Captured before any recoloring so that SetAlphaInit can restore the label's original
		// color.
		mDefalutColor = AttackValue.color;
	}

	void Update ()
	{
		if (mIsFlash == false) {
			return;
		}

		UpdateValues ();
	}

	void UpdateValues(){

		bool lastInitValue = isInitValue;

		// 指定時間を超えた場合は、入れ替えを行う
		float elapsed = RealTime.time - openTime;

		// E.g. with openTime at 10.0, the first frame at or after 13.0 flips the target and resets
		// openTime, so swaps come about every 3 seconds.
		if (elapsed >= CHANGE_SPAN) {
			isInitValue = !isInitValue;
			openTime = RealTime.time;
		}

		// This runs before fadeTime is set, so a fade begun by this call first animates on the
		// next frame.
		UpdateFade ();

		// 入れ替えが無い場合は、フェイドを開始しない
		if (isInitValue == lastInitValue) {
			return;
		}

		fadeTime = RealTime.time;
	}

	//毎フレームごとに呼び出されるフェイド更新メソッド
	void UpdateFade(){
		//Closeは何もしない
		if ( fadeTime == 0.0f ){
			return;
		}
		//経過時間がオープンする時間を超えた場合、フェイドを終了する
		float elapsed = RealTime.time - fadeTime;
		// In the first half the outgoing set is drawn with easeLinear starting at 1 and changing
		// by -1; if the target just became base, the buffed values are the outgoing set. In the
		// second half the incoming set uses start 0 and change 1, offset by FADE_SPAN, e.g.
		// elapsed 0.75 passes 0.25.
		float a = 0.0f;
		//オープン処理の最中の場合(最初から最大数値までの場合)
		if ( elapsed < FADE_SPAN ){
			//フェイド開始前と比べてどの程度数値が動いているか
			a = CharacterGrowMeterButton.easeLinear( elapsed, 1.0f, -1.0f, FADE_SPAN );
			//最初の数値から表示する
			if ( isInitValue == true ){
				SetAlphaMax (a);
			} else { //増幅された数値から表示する
				SetAlphaInit(a);
			}
		}
		//オープンから最大数値までいった場合のアニメーション
		else if( elapsed < (FADE_SPAN*2.0f) ){
			//フェイドの経過時間が最初の地点からどの程度数値が動いているか
			a = CharacterGrowMeterButton.easeLinear( elapsed - FADE_SPAN, 0.0f, 1.0f, FADE_SPAN );
			//最初の数値から表示する
			if ( isInitValue == true ){
				SetAlphaInit( a );
			} else { //増幅された数値から表示する
				SetAlphaMax (a);
			}
		}
		//それ以外でフェイドを終了する
		else{
			// After 1 second the fade ends and fadeTime goes back to the idle value 0.
			fadeTime = 0.0f;
			return;
		}
	}

	//フェイド初期の場合のアルファ設定
	private void SetAlphaInit( float a ){

		AttackValue.text = mBaseAttack.ToString ();
		DefenseValue.text = mBaseDefense.ToString ();
		RecoverValue.text = mBaseRecover.ToString ();

		SetColor (AttackValue, mDefalutColor, a);
		SetColor (DefenseValue, mDefalutColor, a);
		SetColor(RecoverValue, mDefalutColor, a);

		SetAlpha(AttackValue, a);
		SetAlpha (DefenseValue, a);
		SetAlpha (RecoverValue, a);
	}

	//フェイド増幅後の設定
	private void SetAlphaMax( float a ){

		// Buff strength comes from the item master row for the confirm screen's doping id, and
		// mi_param acts as a percentage, e.g. attack 250 with 120 shows 300.
		MstItem item = MasterData.Get<MstItem> (mConfirm.dopingId.ToString ());

		AttackValue.text = ((int)((float)(mBaseAttack * item.mi_param)/100.0f)).ToString ();
		DefenseValue.text =  ((int)((float)(mBaseDefense * item.mi_param)/100.0f)).ToString ();
		RecoverValue.text = ((int)((float)(mBaseRecover * item.mi_param)/100.0f)).ToString ();

		SetColor (AttackValue, Color.red, a);
		SetColor (DefenseValue, Color.red, a);
		SetColor(RecoverValue, Color.red, a);

		SetAlpha(AttackValue, a);
		SetAlpha (DefenseValue, a);
		SetAlpha (RecoverValue, a);
	}

	/// <summary>
	/// Changes only the alpha and keeps the label's current color.
	/// </summary>
	static private void SetAlpha(UIWidget label, float a)
	{
		Color color = label.color;
		color.a = a;
		label.color = color;
	}

	/// <summary>
	/// Replaces the whole color, with its alpha set to a.
	/// </summary>
	static private void SetColor(UIWidget label, Color color, float a)
	{
		Color c = color;
		c.a = a;
		label.color = c;
	}

	/// <summary>
	/// どのぶんぞうか
	/// </summary>
	public enum AttackUp
	{
		None = 0,
		Small = 1,
		Large = 2,
		Maximum = 3
	}

	/// <summary>
	/// バフ効果が表示された時の値
	/// </summary>
	private void SetAttackUp(int value)
	{
		// Makes base values the target with no fade running and starts the swap timer from now.
		fadeTime = 0.0f;
		isInitValue = true;

		openTime = RealTime.time;
		mIsFlash = true;

	}

	#endregion // Private Method
}
