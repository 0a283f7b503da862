/*
 * Builds a cup event area. On top of the event fields, it reads the cup id and name, rewards,
 * schedule list, win streak, ranking record, current ranking and points. It also reads a
 * ranking-threshold table whose ranges are chained from rank 1. The constructor parses once more
 * after the base constructors, then picks the current schedule window.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// 大会のエリア情報
    /// </summary>
    public class CupAreaModel : EventAreaModel
    {
        /// <summary>
        /// コンストラクタ（匿名ユーザを含むサーバーで管理してるユーザ）
        /// </summary>
        /// <param name="node"></param>
        public CupAreaModel(SimpleJSON.JSONNode node) : base(node)
        {
            EventAreaType = BattleEventAreaType.CUP;
            Parse(node);
            // This must follow Parse, because it needs the ScheduleList that Parse builds.
            UpdateSchedule();
        }

        protected override void Parse(JSONNode node)
        {
            base.Parse(node);

            Id = ParseJSONValue(node, "cup_id", string.Empty);
            Name = ParseJSONValue(node, "cup_name", string.Empty );

            ParseRewards( node, "reward" );

            ScheduleList = new ImmutableBattleScheduleListModel(node[ "schedule" ] );

            ContinuousWinCount = ParseJSONValue(node, "continuous_win_cnt", 0L);
            RankingRecord = ParseJSONValue(node, "ranking_record", 0);

            Ranking = ParseJSONValue(node, "ranking", 0L);
            Point = ParseJSONValue(node, "point", 0L);

            ParseRankingThreshold(node);
        }

        #region ランキング閾値の処理

        void ParseRankingThreshold(JSONNode node)
        {
            RankingThresholds = new List<ImmutableRankingThresholdModel>();
            if (node == null)
            {
                return;
            }
            // Each threshold starts one past the previous threshold's To. For example, To values
            // 10 and 50 give ranges 1-10 and 11-50. The lambda changes from as it runs, which
            // works because AddRange enumerates the sequence once, in order.
            long from = 1;
            RankingThresholds.AddRange(node[ "ranking_threshold" ].AsArray.Childs.Select(item => {
                var threshold = new ImmutableRankingThresholdModel(from, item);
                from = threshold.To + 1;
                return threshold;
            }));
        }
        #endregion
    }
}
