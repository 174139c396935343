/*
 * Extends PlayerStatus with profile data for a supporting player, such as id, grade, friend flag
 * and card level, and adds its own LeaderSkill field.
 */
namespace Battle.Main
{
    public class SupporterStatus : PlayerStatus
    {
        /// <summary>プレイヤーの外部ＩＤ</summary>
        public int PlayerId { get; set; }

        /// <summary>プレイヤーのグレード</summary>
        public int Grade { get; set; }

        /// <summary>カードレベル</summary>
        public int CardLevel { get; set; }

        /// <summary>カード経験値</summary>
        public int CardExp { get; set; }

        /// <summary>カード特性レベル</summary>
        public int CardSpecialSkillLevel { get; set; }

        /// <summary>リーダースキル情報</summary>
        public LeaderSkill LeaderSkill;

        /// <summary>サポータースキル情報</summary>
        public int SkillCost;

        /// <summary>フレンドかどうか</summary>
        public bool IsFriend { get; set; }

        /// <summary>最終ログイン日</summary>
        public string LastLoginDate { get; set; }

        /// <summary>獲得ポイント</summary>
        public int Point { get; set; }

        
        /// <summary>コンストラクタ</summary>
        public SupporterStatus(
			int  playerId,
			string name,
			int  level,
			int  grade,
			int  cardId,
			int  cardLevel,
			int  cardSpecialSkillLevel,
			bool isFriend = false)
        {
            // The base PlayerStatus constructor has already run here, so the shared strengthening
            // table exists and rates are at level 0; Name and Level are inherited.
            PlayerId               = playerId;
            Name                   = name;
            Level                  = level;
            Grade                  = grade;
            // The card id is stored as a string because the inherited CardId field is a string.
            CardId                 = cardId.ToString();
            CardLevel              = cardLevel;
            CardSpecialSkillLevel  = cardSpecialSkillLevel;
            IsFriend               = isFriend;
        }

        /// <summary>
        /// Leaves every property at its default.
        /// </summary>
        public SupporterStatus()
        {}
    }
}
