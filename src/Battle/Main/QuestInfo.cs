/*
 * Holds a quest's identifiers and display data; ChapterName formats ChapterNo and AreaName as
 * 第{n}章 followed by the area name.
 */
namespace Battle.Main
{
	/// クエスト情報クラス
	public class QuestInfo
	{
		///コンストラクタ
		public QuestInfo()
		{}
		
		///コンストラクタ
		public QuestInfo(
			int    questId,
			int    areaManagedId,
			int    areaType,
			int    defenseStatus,
			int    difficulty,
			int    consumAp,
			int    chapterNo,
			string areaName,
			string questName)
		{
			// Copies each argument to its property. The parameterless constructor leaves ints at 0
			// and strings null, so ChapterName would then show chapter 0 with an empty area name.
			QuestId         = questId;
			AreaManagedId = areaManagedId;
			AreaType      = areaType;
			DefenseStatus = defenseStatus;
			Difficulty    = difficulty;
			ConsumAp      = consumAp;
			ChapterNo     = chapterNo;
			AreaName      = areaName;
			QuestName     = questName;
		}
		
		/// クエストID
		public int QuestId { get; set; }
		
		///エリアID
		public int AreaManagedId { get; set; }
		
		///エリアタイプ
		public int AreaType { get; set; }
		
		///守るゲームフラグ
		public int DefenseStatus { get; set; }
		
		///難易度
		public int Difficulty { get; set; }
		
		///消費AP
		public int ConsumAp { get; set; }
		
		///章番号
		public int ChapterNo { get; set; }
		
		///エリア名
		public string AreaName { get; set; }
		
		///章名
		public string ChapterName { get { return string.Format("第{0}章 {1}", 
		                                                       ChapterNo,
		                                                       AreaName);
			}}
		
		///クエスト名
		public string QuestName { get; set; }
	
	};

}
