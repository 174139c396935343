/*
 * Per-stage settings read during battle, including the leader and supporter skills whose effects
 * PlayerStatus applies and a Type marking a normal or event quest.
 */
using System;
using UnityEngine;

namespace Battle.Main
{
    [Serializable]
    public class StageInfo
    {
        public string StageName;
        public int Way;
        public int StartPoint;
        public Texture2D BgImage;
        public bool IsBossStage;
        public float[] PlaceBonus;
        public LeaderSkill LeaderSkill;
        public LeaderSkill SupporterSkill;
        public int LoseGradePoint;
        public int LoseRankingPoint;
        public BattleType Type;

        /// <summary>
        /// 通常のクエストかイベントのクエストか
        /// </summary>
        public enum BattleType
        {
            NORMAL,
            EVENT,
        }
    }
}
