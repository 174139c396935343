namespace Battle
{
	/// <summary>
	/// Every const here is copied into calling code when it is compiled, so changing one needs
	/// those callers rebuilt. The plain static fields further down have no initializer and stay
	/// writable, so they read as 0 or 0f until some code assigns them. ATTR_BUFF_TBL is readonly
	/// only as a reference: its cells can still be overwritten. It has one row per attribute index
	/// 0 to 4, and -1 in column 1 means that attribute has no favourable target. The MASK_UI_* and
	/// MASK_FUNCTION_* values are each a single bit, so they combine with | and are tested with
	/// &amp;. The two families reuse the same bit values, so a UI mask and a function mask must
	/// never be mixed in one variable.
	/// </summary>
	public static class Const
	{
		///
		///定数 
		///

		///
		///バトルエラー
		///

		///
		///暫定セーブデータが存在しない。
		///

		public const int BATTLE_NO_TMPDATA_ERROR = 90428;

		///
		///鬼呪石が足りない
		///

		public const int STONE_SHORTAGE_ERROR = 90303;

		///
        ///既にイベント終了しててもイベント経由してバトル入ったとき
		///

		public const int BATTLE_END_OF_EVENT_ERROR = 90433;

		/// <summary>
		/// 再生速度を保存するキー
		/// </summary>
		public const string KEY_CONFIG_PLAY_SPEED = "battle_config_play_speed";

		/// <summary>
		/// バトル中断時に保存するデータのキー名
		/// </summary>
		public const string KEY_SAVE_DATA = "battle_main_tmp_data";

		/// <summary>
		/// 出撃できる人数
		/// </summary>
		public const int MAX_DECK_MEMBER = 5;

		/// <summary>
		/// 配列数
		/// </summary>
		public const int MAX_PLACE = 6;

		/// <summary>
		/// 最大強化回数
		/// </summary>
		public const int MAX_STRENGTH_LEVEL = 5;
		
		/// <summary>
		/// ダメージポップ数
		/// </summary>
		public const int MAX_DAMAGE_POPUP = 30;

		/// <summary>
		/// 最大ヒットエフェクト数
		/// </summary>
		public const int MAX_DAMAGE_EFFECT = 10;

		/// <summary>
		/// 大ダメージ時表示上昇値（％）
		/// </summary>
		public const float LARGE_DAMAGE_POP_SIZE = 1.3f;

		/// <summary>
		/// ステータス変動エフェクトの最大表示数
		/// </summary>
		public const int MAX_PARAM_FLUCTUATE_EFFECT = 20;

		/// <summary>
		/// リーダースキル効果の発現人数(5人同属性の場合）
		/// </summary>
		public const int LEADER_SKILL_ATTRIBUTE_MANY = 5;

		/// <summary>
		/// リーダースキル効果の発現人数(3人同属性の場合）
		/// </summary>
		public const int LEADER_SKILL_ATTRIBUTE_FEW = 3;

		/// <summary>
		/// チュートリアル：キャラ移動ゲージ減算速度倍率
		/// </summary>
		public const int TUTORIAL_MOVE_GAUGE_FAST_RATE = 5;

		/// <summary>
		/// チュートリアル：チェイン攻撃ゲージ減算速度倍率
		/// </summary>
		public const int TUTORIAL_CHAIN_GAUGE_FAST_RATE = 10;

		/// <summary>
		/// チュートリアル：出撃ランク回復速度倍率
		/// </summary>
		public const int TUTORIAL_SUMMON_POINT_FAST_RATE = 3;

		/// <summary>
		/// チュートリアル：出撃キャラドラッグ時表示位置偏差
		/// </summary>
		public const int TUTORIAL_SORTIE_FINGER_LENGTH = 180;

		/// <summary>
		/// プレイヤー攻撃ランダム値上限
		/// </summary>
		public const int PLAYER_ATTACK_RAND_RANGE = 2;

		/// <summary>
		/// エネミー攻撃ランダム値上限
		/// </summary>
		public const int ENEMY_ATTACK_RAND_RANGE = 19;

		/// <summary>
		/// This is a mutable static with no initializer, so it is 0 until assigned. A reader that
		/// runs before assignment sees a zero stun time.
		/// </summary>
		public static int STUN_TIME;

		/// <summary>
		/// UIフェードインアウト速度
		/// </summary>
		public const float UI_FADE_SPEED_BASE = 12.0f;

		/// <summary>
		/// サポーターキャラのUIアイコン表示DEPTH
		/// </summary>
		public const int CURRENT_ICON_DEPTH = 150;

		/// <summary>
		/// キャラ画像α値
		/// </summary>
		public const float CHARACTER_IMAGE_ALPHA_VALUE = 0.33f;

		/// <summary>
		/// 走り状態の背景スクロール値
		/// </summary>
		public const float BACKGROUND_SCROLL_WALK = 1.0f;

		/// <summary>
		/// 停止状態の背景スクロール値
		/// </summary>
		public const float BACKGROUND_SCROLL_STOP = 0.0f;

		/// <summary>
		/// ジャンプ状態の背景スクロール値
		/// </summary>
		public const float BACKGROUND_SCROLL_JUMP = 40.0f;

		/// <summary>
		/// エネミーが移動終了までにかかる時間
		/// </summary>
		public const float ENEMY_MOVE_TIME = 1.75f;

		/// <summary>
		/// プレイヤー最初の移動予約時間
		/// </summary>
		public const float PLAYER_MOVE_START_TIME = 0.75f;

		/// <summary>
		/// 必殺技のコスト軽減倍率
		/// </summary>
		public const float SPECIAL_SKILL_HARF_COST_RATE = 0.5f;

		/// <summary>
		/// プレイヤーサークル移動時の初期位置
		/// </summary>
		public const float PLAYER_SHUFFLE_HEIGHT = 0.3f;

		/// <summary>
		/// サークル移動アニメ時間
		/// </summary>
		public const float PLAYER_SHUFFLE_TIME = 0.3f;

		/// <summary>
		/// サークルマッチングの点滅表示にかける時間
		/// </summary>
		public const float CIRCLE_MATCH_FLASH_TIME = 0.4f;

		/// <summary>
		/// サークルマッチングの背景変化時間
		/// </summary>
		public const float CIRCLE_MATCH_CHANGE_TIME = 0.2f;

		/// <summary>
		/// 後方からの攻撃時の背景スクロール値
		/// </summary>
		public const float BACKGROUND_SCROLL_REVERSE = 1.0f;

		/// <summary>
		/// 後方からの攻撃時の歩行速度
		/// </summary>
		public const float ENEMY_WALK_SPEED = 1f;

		/// <summary>
		/// メンバーパネルの背景等UIの最低深度。
		/// </summary>
		public const int MEMBER_PANEL_BASE_DEPTH = 207;

		/// <summary>
		/// 出撃時1点ずれる値
		/// </summary>
		public const float SOTRIE_DRAG_ADJUST_VALUE = 45.0f;

		/// <summary>
		/// バックHPゲージの減算速度
		/// </summary>
		public const float HP_BACK_GAUGE_SPEED = 0.25f;

		/// <summary>
		/// 攻撃回数で出るダメージポップの時間毎間隔
		/// </summary>
		public const int ATTACK_COUNT_DAMAGEPOP_DELAY = 700;

		/// <summary>
		/// 報酬ウィンドウのアイコン移動に要する時間
		/// </summary>
		public const float ICON_MOVE_TIME = 6f;

		/// <summary>
		/// 報酬ウィンドウのアイコン拡大時間
		/// </summary>
		public const float ICON_EXPANSION_TIME = 1.5f;

		/// <summary>
		/// 報酬ウィンドウのアイコン拡大率
		/// </summary>
		public const float ICON_EXPANSION_SCALE = 2;

		/// <summary>
		/// 属性有利
		/// </summary>
		public const int ATTR_STRONG_NUM = 2;

		/// <summary>
		/// 属性相性なし
		/// </summary>
		public const int ATTR_NORMAL_NUM = 1;

		/// <summary>
		/// 属性不利
		/// </summary>
		public const int ATTR_WEAK_NUM = 0;

		/// <summary>
		/// 属性相性テーブル
		/// [][0] 不利な属性
		/// [][1] 有利な属性
		/// </summary>
		public static readonly int[,] ATTR_BUFF_TBL = new int[,] { { 1, 2 }, { 2, 0 }, { 0, 1 }, { 4, -1 }, { 3, -1 } };


		/// <summary>
		/// 属性有利時のダメージ倍率
		/// </summary>
		public static float ATTR_BONUS_STRONG;

		/// <summary>
		/// 属性不利時のダメージ倍率
		/// </summary>
		public static float ATTR_BONUS_WEAK;

		/// <summary>
		/// 守護石のボーナス倍率
		/// </summary>
		public static float TABLET_ITEM_BONUS;

		/// <summary>
		/// This field and the ones below it down to HEAL_POINT have no initializer and are not
		/// const. Each starts at 0 or 0f, and every reader sees the latest value written by any
		/// code.
		/// </summary>
		public static int MOVE_POINT_MAX;

		public static float CHAIN_ATTACK_RATE;

		public static float CHAIN_ATTACK_BREAK_RATE;

		public static float SORTIE_REMAIN_TIME_SHORT;

		public static float SORTIE_REMAIN_TIME_LONG;

		public static int WARNING_LENGTH;

		public static int MAX_UNISON_POINT;

		public static int SPECIAL_ATTACK_MOVEPOINT_DECREASE_TIME;

		public static float SPECIAL_ATTACK_RATE;

		public static float HEAL_POINT;

		/// <summary>
		/// This is the only non-const tuning field here with a default, 1.5f. Because it is a
		/// writable static and not a const, a runtime change affects every later reader.
		/// </summary>
		public static float BEHIND_ENEMY_MOVE_SPEED = 1.5f;

		/// <summary>
		/// エネミーリストのアイコンのID
		/// </summary>
		public const string ENEMY_ICON_ON = "battle_header_enemyposition";

		/// <summary>
		/// エネミーリストのオフ状態のアイコンのID
		/// </summary>
		public const string ENEMY_ICON_OFF = "battle_header_enemyposition_off";

		/// <summary>
		/// エネミーリストのボスアイコンのID
		/// </summary>
		public const string BOSS_ICON_ON = "battle_header_enemyposition_boss";

		/// <summary>
		/// エネミーリストのオフ状態のボスアイコンのID
		/// </summary>
		public const string BOSS_ICON_OFF = "battle_header_enemyposition_boss_off";

		/// <summary>
		/// 行動宣言で上昇するコインの画像名
		/// </summary>
		public const string COIN_UP_NUMBER_NAME = "coin_up_number_";

		/// <summary>
		/// ドロップアイテム鬼呪石画像名
		/// </summary>
		public const string DROP_ITEM_STONE_NAME = "item_icon_501000";

		/// <summary>
		/// ドロップアイテム武器カード経験値画像名
		/// </summary>
		public const string DROP_ITEM_MEDAL_NAME = "item_icon_501005";

		/// <summary>
		/// ドロップアイテムコイン画像名
		/// </summary>
		public const string DROP_ITEM_COIN_NAME = "item_icon_501004";

		/// <summary>
		/// ドロップアイテム経験値画像名
		/// </summary>
		public const string DROP_ITEM_EXP_NAME = "item_icon_501003";

		/// <summary>
		/// ワーニングトリガー待機
		/// </summary>
		public const string WARNING_TRIGGER_IDLE = "Idle";

		/// <summary>
		/// ワーニングトリガー黄色
		/// </summary>
		public const string WARNING_TRIGGER_YELLOW = "WarningYellow";

		/// <summary>
		/// ワーニングトリガー赤
		/// </summary>
		public const string WARNING_TRIGGER_RED = "Warning";

		/// <summary>
		/// パネルのグレー画像ID
		/// </summary>
		public const int PANEL_GRAY_ID = 5;

		/// <summary>
		/// バトル報酬の種類：鬼呪石
		/// </summary>
		public const int REWARD_CATEGORY_STONE = 1;

		/// <summary>
		/// バトル報酬の種類：武器カード経験値
		/// </summary>
		public const int REWARD_CATEGORY_MEDAL = 2;

		/// <summary>
		/// バトル報酬の種類：カード
		/// </summary>
		public const int REWARD_CATEGORY_CARD = 3;

		/// <summary>
		/// バトル報酬の種類：アイテム
		/// </summary>
		public const int REWARD_CATEGORY_ITEM = 4;

		/// <summary>
		/// バトル報酬の種類：コイン
		/// </summary>
		public const int REWARD_CATEGORY_GOLD = 5;

		/// <summary>
		/// バトル報酬の種類：経験値
		/// </summary>
		public const int REWARD_CATEGORY_CARD_EXP = 6;

		/// <summary>
		/// 階級ID（二等兵のクラスのID）
		/// </summary>
		public const int GRADE_ID_PRIVATE = 401001;

		/// <summary>
		/// 自動空中強化のアイテムID
		/// </summary>
		public const string ITEM_ID_POWERUP = "501001";

		/// <summary>
		/// 失敗回避のアイテムID
		/// </summary>
		public const string ITEM_ID_PROTECTION = "501002";

		/// <summary>
		/// 壁アイテムのアイテムID
		/// </summary>
		public const string ITEM_ID_WALL = "";

		/// <summary>
		/// 報酬フラグ　未取得
		/// </summary>
		public const int REWARD_NOT_GET_FLAG = 0;

		/// <summary>
		/// 報酬フラグ　報酬ゲットした
		/// </summary>
		public const int REWARD_GET_FLAG = 1;

		/// <summary>
		/// 報酬フラグ　報酬を取得済
		/// </summary>
		public const int REWARD_ACQUIRED_FLAG = 2;

		/// <summary>
		/// コンティニュー時に鬼呪石を消費する値
		/// </summary>
		public const int CONTINUE_CONSUM_STONE_NUM = 1;

		/// <summary>
		/// アイテムランク数（報酬出すとき用）
		/// </summary>
		public const int ITEM_RARYTY_COUNT = 4;

		/// <summary>
		/// HPゲージ色が緑になるHPの下限値
		/// </summary>
		public const float HP_GAUGE_BORDER_GREEN = 0.5f;

		/// <summary>
		/// HPゲージが黄になるHPの下限値
		/// </summary>
		public const float HP_GAUGE_BORDER_YELLOW = 0.2f;

		/// <summary>
		/// HPワーニング表示に切り替わる画面サイズ比率(黄)
		/// </summary>
		public const float WARNING_LENGTH_YELLOW = 0.4f;

		/// <summary>
		/// HPワーニング表示に切り替わる画面サイズ比率(赤)
		/// </summary>
		public const float WARNING_LENGTH_RED = 0.2f;

		/// <summary>
		/// キャラクターの足元に目印　デフォのタグ名
		/// </summary>
		public const string STANDING_POSITION_TAG_NAME = "StandingPosition";

		/// <summary>
		/// プレイヤー選択時の待機モーション
		/// </summary>
		public const string PLAYER_DRAGGING_MOTION = "Wait0";

		/// <summary>
		/// ゲーム速度：超低速
		/// </summary>
		public const float SLOW_TIMESCALE = 0.1f;

		/// <summary>
		/// ゲーム速度：標準
		/// </summary>
		public const float DEFAULT_TIMESCALE = 1f;

		/// <summary>
		/// ゲーム速度：高速
		/// </summary>
		public const float FAST_TIMESCALE = 1.5f;

		/// <summary>
		/// ゲーム速度：超高速
		/// </summary>
		public const float HIGH_TIMESCALE = 2f;

		/// <summary>
		/// ゲーム速度：激高速
		/// </summary>
		public const float ULTRA_HIGH_TIMESCALE = 5f;

		/// <summary>
		/// 討伐時のタイムスケール
		/// </summary>
		public const float LAST_ENEMY_WIN_TIMESCALE = 0.2f;

		/// <summary>
		/// ボス戦時のアイコン間隔
		/// </summary>
		public const float ICON_BETWEEN_LENGTH = 0.035f;

		/// <summary>
		/// ダメージエフェクト：火文字
		/// </summary>
		public const string DAMAGE_EFFECT_FIRE = "DamageFire";

		/// <summary>
		/// ダメージエフェクト：水文字
		/// </summary>
		public const string DAMAGE_EFFECT_WATER = "DamageWater";

		/// <summary>
		/// ダメージエフェクト：木文字
		/// </summary>
		public const string DAMAGE_EFFECT_TREE = "DamageTree";

		/// <summary>
		/// ダメージエフェクト：光文字
		/// </summary>
		public const string DAMAGE_EFFECT_LITE = "DamageLite";

		/// <summary>
		/// ダメージエフェクト：闇文字
		/// </summary>
		public const string DAMAGE_EFFECT_DARKNESS = "DamageDarkness";

		/// <summary>
		/// 攻撃力上昇効果
		/// </summary>
		public const string STATE_EFFECT_ATTACK_UP = "AttackUp";

		/// <summary>
		/// 攻撃力低下効果
		/// </summary>
		public const string STATE_EFFECT_ATTACK_DOWN = "AttackDown";

		/// <summary>
		/// 防御力上昇効果
		/// </summary>
		public const string STATE_EFFECT_DEFENSE_UP = "DefenseUp";

		/// <summary>
		/// 防御力低下効果
		/// </summary>
		public const string STATE_EFFECT_DEFENSE_DOWN = "DefenseDown";

		/// <summary>
		/// 攻撃速度上昇効果
		/// </summary>
		public const string STATE_EFFECT_ATTACK_SPEED_UP = "AttackSpeedUp";

		/// <summary>
		/// 攻撃速度低下効果
		/// </summary>
		public const string STATE_EFFECT_ATTACK_SPEED_DOWN = "AttackSpeedDown";

		/// <summary>
		/// キャラクター昇格効果
		/// </summary>
		public const string STATE_EFFECT_RANK_UP = "CharacterRankUp";

		/// <summary>
		/// コスト軽減効果
		/// </summary>
		public const string STATE_EFFECT_COST_HALF = "CostHalf";

		/// <summary>
		/// 連携移動速度上昇効果
		/// </summary>
		public const string STATE_EFFECT_COOPERATION_UP = "CooperationUp";

		/// <summary>
		/// 移動速度低下効果
		/// </summary>
		public const string STATE_EFFECT_SPEED_DOWN = "SpeedDown";
		
		/// <summary>
		/// 回復
		/// </summary>
		public const string STATE_EFFECT_HP_UP = "HpUp";

		/// <summary>
		/// 緑色HPバー
		/// </summary>
		public const string HP_GAUGE_GREEN = "battle_gauge_hp_bar";

		/// <summary>
		/// 黄色HPバー
		/// </summary>
		public const string HP_GAUGE_YELLOW = "battle_gauge_hp_bar_yellow";

		/// <summary>
		/// 赤HPバー
		/// </summary>
		public const string HP_GAUGE_RED = "battle_gauge_hp_bar_red";

		/// <summary>
		/// ダメージ記号
		/// </summary>
		public const string DAMAGE_EFFECT_LARGE_DAMAGE = "L";
		/// <summary>
		/// The medium and small damage codes follow the single-letter pattern of
		/// DAMAGE_EFFECT_LARGE_DAMAGE, so the three stay distinct by their letter alone.
		/// </summary>
		public const string DAMAGE_EFFECT_MIDDLE_DAMAGE = "M";
		public const string DAMAGE_EFFECT_SMALL_DAMAGE = "S";

		/// <summary>
		/// UIタッチ処理用レイヤー名
		/// </summary>
		public const string LAYER_NAME_UI = "BattlePopup";

		/// <summary>
		/// 点滅エフェクト用レイヤー名
		/// </summary>
		public const string LAYER_NAME_FRONT_EFFECT = "BattleFront";

		/// <summary>
		/// バトルレイヤー
		/// </summary>
		public const string LAYER_NAME_FIELD = "BattleMiddle";

		/// <summary>
		/// エネミーHiddenバック画像用レイヤー名
		/// </summary>
		public const string LAYER_NAME_BACK_EFFECT = "BattleBehind";

		/// <summary>
		/// エフェクト生成先の親オブジェクト名
		/// </summary>
		public const string EFFECT_INSTANCE_PARENT_NAME = "Body";

		/// トロフィーシーン
		public const float SUB_SCREEN_CARD_EXP_ADD_TIME = 3f;
		/// <summary>
		/// This pairs with SUB_SCREEN_CARD_EXP_ADD_TIME above as a timing for the same trophy sub
		/// screen.
		/// </summary>
		public const float SUB_SCREEN_WAIT_EFFECT_TIME = 1f;

		/// <summary>
		/// ありとあらゆるUIのユーザーからのタッチを受け付ける。
		/// </summary>
		public const uint MASK_UI_OFF = 0x00000000;

		/// <summary>
		/// ポーズボタン
		/// </summary>
		public const uint MASK_UI_PAUSE_BUTTON = 0x00000001;

		/// <summary>
		/// 出撃キャラ　詳細
		/// </summary>
		public const uint MASK_UI_STAND_PISITON_0 = 0x00000002;

		/// <summary>
		/// 出撃キャラ　スペシャルスキル
		/// </summary>
		public const uint MASK_UI_STAND_PISITON_1 = 0x00000004;

		/// <summary>
		/// 出撃キャラ　融合
		/// </summary>
		public const uint MASK_UI_STAND_PISITON_2 = 0x00000008;

		/// <summary>
		/// 出撃キャラ　リリース
		/// </summary>
		public const uint MASK_UI_STAND_PISITON_3 = 0x00000010;

		/// <summary>
		/// 出撃キャラ　フィールドのみ操作可
		/// </summary>
		public const uint MASK_UI_STAND_PISITON_4 = 0x00000020;

		/// <summary>
		///  出撃キャラ　全UI操作不能
		/// </summary>
		public const uint MASK_UI_STAND_PISITON_5 = 0x00000040;

		/// <summary>
		/// キャラクターパネル　可
		/// </summary>
		public const uint MASK_UI_CHARACTER_PANEL_0 = 0x00000080;

		/// <summary>
		/// キャラクターパネル　詳細のみ操作可
		/// </summary>
		public const uint MASK_UI_CHARACTER_PANEL_1 = 0x00000100;

		/// <summary>
		/// キャラクターパネル　スペシャルスキルのみ操作可
		/// </summary>
		public const uint MASK_UI_CHARACTER_PANEL_2 = 0x00000200;

		/// <summary>
		/// キャラクターパネル　操作不能
		/// </summary>
		public const uint MASK_UI_CHARACTER_PANEL_3 = 0x00000400;

		/// <summary>
		/// キャラクターパネル　　リリースボタン可
		/// </summary>
		public const uint MASK_UI_CHARACTER_PANEL_4 = 0x00000800;

		/// <summary>
		/// 出撃ランクボタン
		/// </summary>
		public const uint MASK_UI_SUMMON_RANK_BUTTON = 0x00001000;

		/// <summary>
		/// スキルチェインボタン
		/// </summary>
		public const uint MASK_UI_SKILL_CHAIN_BUTTON = 0x00002000;

		/// <summary>
		/// 援護攻撃ボタン
		/// </summary>
		public const uint MASK_UI_SUPPOTER_ATTACK_BUTTON = 0x00004000;

		/// <summary>
		/// 画面縦横自動回転ボタン
		/// </summary>
		public const uint MASK_UI_ROTATE = 0x00008000;

		/// <summary>
		/// 何もしない。
		/// </summary>
		public const uint MASK_FUNCTION_OFF = 0x00000000;

		/// <summary>
		/// キャラクター倒れてます演出再生中
		/// </summary>
		public const uint MASK_FUNCTION_CHARACTER_DIE = 0x00000001;

		/// <summary>
		/// パネル撤退中
		/// </summary>
		public const uint MASK_FUNCTION_PANEL_WITHDRAWAL = 0x00000002;

		/// <summary>
		/// エネミーがゴールにたどり着いたとき。
		/// </summary>
		public const uint MASK_FUNCTION_ENEMY_GOAL = 0x00000004;

		/// <summary>
		/// エネミージャンプ後
		/// </summary>
		public const uint MASK_FUNCTION_ENEMY_JUMP = 0x00000008;

		/// <summary>
		/// エネミー攻撃中
		/// </summary>
		public const uint MASK_FUNCTION_ENEMY_SHUFFLE_ATTACK = 0x00000010;

		/// <summary>
		/// キャラクターのスキル発動を待ってるとき
		/// </summary>
		public const uint MASK_FUNCTION_SPECIAL_ATTACK = 0x00000020;

		/// <summary>
		/// サポーターキャラの援護攻撃を行っている間
		/// </summary>
		public const uint MASK_FUNCTION_FRIEND_INVITE = 0x00000040;

		/// <summary>
		/// 戦闘終了演出
		/// </summary>
		public const uint MASK_FUNCTION_ENEMY_DIE = 0x00000080;

		/// <summary>
		/// バトル速度切替中
		/// </summary>
		public const uint MASK_FUNCTION_SPEED_CHANGE = 0x00000100;

		/// <summary>
		/// セーブ中（切断防止）
		/// </summary>
		public const uint MASK_FUNCTION_SAVE_DATA = 0x00000200;

		/// <summary>
		/// イベント終了済み
		/// </summary>
		public const int ERROR_END_OF_EVENT = 1;

		/// <summary>
		/// セーブデータが見つからない
		/// </summary>
		public const int ERROR_SAVE_DATA_NOT_FOUND = 2;

		/// <summary>
		/// チュートリアル：プロローグが空
		/// </summary>
		public const int ERROR_TUTORIAL_PROLOGUE_IS_EMPTY = 3;

		/// <summary>
		/// チュートリアル：エピローグが空
		/// </summary>
		public const int ERROR_TUTORIAL_EPILOGUE_IS_EMPTY = 4;

		/// <summary>
		/// バトルメッセージ
		/// </summary>
		public const string MSG_GET_DIFFENS_POINT = "バトルに勝利したため下記ポイントを獲得しました。\r\n\r\n防衛ポイント　[FFFF00]{0}pt[-]";

		/// <summary>
		/// バトルメッセージ
		/// </summary>
		public const string MSG_LOST_GRADE_POINT = "バトルに敗北したため下記ポイントを失いました。\r\n\r\n階級ポイント　[FF0000]{0}pt[-]";

		/// <summary>
		/// バトルメッセージ
		/// </summary>
		public const string MSG_LOST_DIFFENS_AND_GRADE_POINT = "バトルに敗北したため下記ポイントを失いました。\r\n\r\n防衛ポイント　[FF0000]{0}pt[-]\r\n階級ポイント　[FF0000]{1}pt[-]";

		/// <summary>
		/// 鬼呪石が不足しています。購入画面を表示しますか？
		/// </summary>
		public const string MSG_DO_YOU_BUY_STONE = "鬼呪石が不足しています。\r\n購入しますか？\r\n\r\n所持鬼呪石　[ff0000]{0}[-]個";

		/// <summary>
		/// イベントポイント結果
		/// </summary>
		public const string TITLE_GET_EVENT_POINT = "イベントポイント結果";

		/// <summary>
		/// エネミー討伐数結果
		/// </summary>
		public const string TITLE_GET_EVENT_ENEMY = "エネミー討伐数結果";

		/// <summary>
		/// クリア距離結果
		/// </summary>
		public const string TITLE_GET_EVENT_DISTANCE = "クリア距離結果";

		/// <summary>
		/// イベントポイント獲得報酬用メッセージ
		/// </summary>
		public const string MSG_GET_EVENT_POINT = "イベントポイントを獲得しました。\r\n\r\n獲得ポイント\r\n[FFFF00]{0}pt[-]\r\n\r\n総合ポイント\r\n[FFFF00]{1}pt[-]";

		/// <summary>
		/// エネミー討伐数結果用メッセージ
		/// </summary>
		public const string MSG_GET_EVENT_ENEMY = "エネミーを討伐しました。\r\n\r\n討伐数\r\n[FFFF00]{0}体[-]\r\n\r\n総合討伐数\r\n[FFFF00]{1}体[-]";

		/// <summary>
		/// 走行距離結果用メッセージ
		/// </summary>
		public const string MSG_GET_EVENT_DISTANCE = "クエストをクリアしました。\r\n\r\nクリア距離\r\n[FFFF00]{0}m[-]\r\n\r\n自己ベストクリア距離\r\n[FFFF00]{1}m[-]";

		/// <summary>
		/// キャラクターがまだ動ける最低距離
		/// </summary>
		public const float CHARACTER_LOWEST_DISTANCE = 0.02f;

		/// <summary>
		/// ブレイクゲージの状態
		/// </summary>
		public enum VITALITY_FLAG
		{
			OFF = 0,
		}

		/// <summary>
		/// イベント報酬の種別、REWARD_CATEGORY_* と同じ並び
		/// </summary>
		public enum RewardCategory
		{
			Coin = REWARD_CATEGORY_STONE,
			Gold = REWARD_CATEGORY_MEDAL,
			Card = REWARD_CATEGORY_CARD,
			Item = REWARD_CATEGORY_ITEM,
			ItemStone = REWARD_CATEGORY_GOLD,
			ItemTablet = REWARD_CATEGORY_CARD_EXP,
		}

		/// <summary>
		/// イベント報酬の獲得状態：今回獲得、獲得済み
		/// </summary>
		public enum GameEventRewardState
		{
			Achivement = REWARD_GET_FLAG,
			Unachieved = REWARD_ACQUIRED_FLAG,
		}

		/// <summary>
		/// リーダースキルの効果（BattleMainScene.LeaderSkillEffect と同じ値）
		/// </summary>
		public enum LeaderSkillType
		{
			Defense = 2,
			Unity = 4,
			Cost = 10,
		}

		/// <summary>
		/// ATTR_BUFF_TBL の列
		/// </summary>
		public enum AttrCapability
		{
			Strong = 0,
			Weak = 1,
		}
	}
}
