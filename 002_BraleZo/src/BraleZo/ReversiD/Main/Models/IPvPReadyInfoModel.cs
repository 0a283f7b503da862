/*
 * Inputs gathered before a PvP battle: target area, bonus list, element correction, season, date,
 * board id, team, and the start of the diary battle term.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>User Input Data</summary>
    public interface IPvPReadyInfoModel
    {
        BattleAreaModel TargetBattleArea { get; }
        ImmutableBonusListModel BonusList { get; }
        IElementCorrection ElementCorrection { get; }
        string TargetSeason { get; }
        string TargetDate { get; }
        string BoardId { get; }
        BWMatchTeam BWMatchTeam { get; }

        /// <summary>　ダイアリーバトル(CD)戦の対戦期間開始日時</summary>
        double BattleTermFromTime { get; }
    }
}
