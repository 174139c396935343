using System;

namespace Battle.Main
{
	
	/// セーブ情報クラス
	public class SaveInfos
	{
		///バージョン
		public string Version;

		///継続情報で読み出されているかどうか
		public bool IsContinue;

		///守るゲームフラグ
		public int DefenseStatus;

		///難易度
		public int Difficulty;

		///消費AP
		public int ConsumAp;

		///章番号
		public int ChapterNo;

		///エリア名
		public string AreaName;

		///クエスト名
		public string QuestName;

		///パーティID
		public int PartyId;

		///応援ID
		public int SupporterId;

		///エピローグ表示url
		public string EpilogueUrl;

		///開始時刻
		public float StartTime;

		///最大ダメージ
		public int MaxDamage;

		///使用召喚Pt
		public int UseSummonPoints;

		///スキルチエイン数
		public int SkillChainCount;

		///撃破敵数
		public int SortieEnemyCount;

		///ステージ移動前の位置情報
		public float StageCurrentPostion;

		///ステージ移動前の位置情報
		public float StageSavedPosition;

		/// <summary>次に敵が出現するまでの残り時間</summary>
		public float NextEnemyAppearTimer;

		///サポートスキルを使ったかどうか
		public bool IsUsedSupportSkill;

		///リザルトスクリーン表示
		public bool IsLoseScreen;

		///プロローグをスキップ
		public bool IsSkipPrologue;

		//
		// テンポラリではない情報
		//
		
		///生成されている編成ID
		public int[] MemberId = new int[5];

		///召喚レベル
		public int SummonLevel;

		///召喚ポイント
		public float SummonPoints;

		///ユニゾンポイント
		public float UnisonPoints;

		///置かれているプレイヤーキャラの数
		public int PlayerCount;

		///プレイヤーキャラが出撃可能となるまでのカウント数
		public float[] PlayerReturnCount;

		///プレイヤーキャラが出撃可能となるまでのインターバル
		public float[] PlayerCanSortieInterval;

		//プレイヤーキャラのユニゾンアップの残りカウント
		public float[] PlayerUnisonUpCount;

		//プレイヤーキャラのユニゾンアップのレート
		public float[] PlayerUnisonUpRate;

		///プレイヤーキャラ
		public int[] PlayerListId;

		///手前のキャラ
		public int[] FieldPlayerIndexes = new int[6];

		///ハーフコスト
		public float SkillHarfCostCount;
		/// <summary>
		/// Rate applied while SkillHarfCostCount is still running.
		/// </summary>
		public float SkillHarfCostRate;

		///前進停止
		public float MovePointDecreaseCount;
		/// <summary>
		/// Rate applied while MovePointDecreaseCount is still running.
		/// </summary>
		public float MovePointDecreaseRate;

		//
		// 敵も含めたステータス情報（チャックポイント用）
		//

		///プレイヤーHP
		public float[] PlayerHp;
		/// <summary>
		/// Parallel to PlayerHp and indexed the same way, per player character.
		/// </summary>
		public int[] PlayerStrengthLevel;

		/// <summary>プレイヤー武将の攻撃力強化値</summary>
		public float[] PlayerAttack;

		/// <summary>プレイヤー武将の防御力強化値（ここでキャラクター性能倍率を反映した値）</summary>
		public float[] PlayerDefence;

		/// <summary>プレイヤー武将の速さ強化値（ここでキャラクター性能倍率を反映した値）</summary>
		public float[] PlayerAgility;

		///敵HP
		public float EnemyHp;

		///現在のエネミーのインデックス（現在の画面内敵配列内での）
		public int CurrentEnemyIndex;

		///敵の位置情報
		public float[] EnemyPositon;

		//
		// リザルトクラスに渡すための戦闘中情報
		//

		///ドロップ
		public int DropGold;
		public int DropExp;
		/// <summary>
		/// Four drop item slots, indexed by slot.
		/// </summary>
		public int[] DropItem = new int[4];
		
		/// コンストラクタ
		public SaveInfos()
		{
			// -1 marks an empty field slot, so that index 0 still means a real character; six
			// slots are filled to match the array size.
			for (int i = 0; i < 6; ++i)
			{
				FieldPlayerIndexes[i] = -1;
			}
		}
	};
	
	
	
	
	
}
