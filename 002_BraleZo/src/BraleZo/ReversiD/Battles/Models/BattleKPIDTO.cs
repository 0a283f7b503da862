/*
 * Builds a flat set of battle statistics from a BattleKPI and writes them into SimpleJSON objects.
 * The constructor computes every value once, from three sources: the given KPI's trimmed
 * per-character stats, its full AllCharaStats collection, and, for placed-cell counts and player
 * turns, every wave in the static BattleKPI.AllBattleKPIs. The computed values are kept in
 * read-only properties. InjectDataAsJson and InjectSpecialCellPlacedCount then copy those
 * properties into a JSONClass under fixed keys, while ToString and DebugDump format them for
 * logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    public class BattleKPIDTO
    {
        /// <summary>
        /// Source KPI, kept for ToString, DebugDump, CalcUniqueIDs, CalcMaxSkillDamage and the
        /// region check in ToPiecePlacedCellType.
        /// </summary>
        private BattleKPI _kpi;

        public BattleKPIDTO(BattleKPI kpi)
        {
            // String results start as empty strings, so a skipped or failed calculation is written
            // to JSON as "" rather than null.
            UniqueIDs = string.Empty;
            PhysicsDamage = string.Empty;
            SkillDamage = string.Empty;
            ComboDamage = string.Empty;
            LeaderCardID = string.Empty;
            FinisherID = string.Empty;
            SkillTimes = string.Empty;
            ComboTimes = string.Empty;
            PiecePlacedCellCounts = new Dictionary<PiecePlacedCellType, int>();

            // A null or empty KPI returns early, leaving _kpi null. ToString and DebugDump then
            // throw, and PiecePlacedCellCounts stays empty.
            if (kpi == null)
            {
                return;
            }

            if (kpi.AllCharaStats.Count == 0)
            {
                return;
            }

            _kpi = kpi;

            // Any exception aborts the remaining steps. Properties assigned before the failing
            // step keep their values, and the rest stay at their defaults (empty strings, zero,
            // empty dictionary).
            try
            {
                // These two totals span every wave in AllBattleKPIs, not just the KPI passed in.
                PiecePlacedCellCounts = CalcPlacedCount(BattleKPI.AllBattleKPIs.Values);
                PlayerTurnCount = CalcPlayerTurnCount(BattleKPI.AllBattleKPIs.Values);

                var trimmed = _kpi.Trim();
                // Every Max and Average call below throws on an empty sequence, so this guard is
                // required.
                if (trimmed.Any())
                {
                    UniqueIDs = CalcUniqueIDs(trimmed);
                    FinisherID = CalcFinisherID(trimmed);
                    LastTurnCount = CalcLastTurnCount(trimmed);
                    MaxComboCount = CalcMaxComboCount(trimmed);
                    MaxDamage = CalcMaxDamage(trimmed);
                    MaxPhysicalDamage = CalcMaxPysicalDamage(trimmed);
                    AverageDamage = CalcAverageDamage(trimmed);
                    ComboTriggerCount = CalcCombosCount(trimmed);
                    AverageThinkTime = CalcAverageThinkTime(trimmed);
                }
                // Max over SpecialDamages throws when it is empty, so MaxSpecialDamage stays 0 in
                // that case.
                if (_kpi.SpecialDamages.Count > 0)
                {
                    MaxSpecialDamage = CalcMaxSkillDamage();
                }
                var allCharaStats = _kpi.AllCharaStats.Values;
                // The Aggregate calls in the comma-joined string builders throw on an empty
                // sequence.
                if (allCharaStats.Any())
                {
                    PhysicsDamage = CalcBaseDamage(allCharaStats);
                    SkillDamage = CalcSkillDamage(allCharaStats);
                    ComboDamage = CalcComboDamage(allCharaStats);
                    SkillTimes = CalcSkillTimes(allCharaStats);
                    ComboTimes = CalcComboTimes(allCharaStats);
                }
                LeaderCardID = _kpi.LeaderCardId;
                TurnOverCount = this.CalcFlipCount(_kpi.FlipCount);
                GotCornerCount = this._kpi.AquiredCornerCount;
                StampCount = this._kpi.StampCount;
            }
            catch (Exception e)
            {
                Debug.LogError("fail to create BattleKPIDTO instance: " + e);
            }
        }

        public string UniqueIDs { get; private set; }

        public string PhysicsDamage { get; private set; }

        public string SkillDamage { get; private set; }

        public string ComboDamage { get; private set; }

        public string LeaderCardID { get; private set; }

        public string FinisherID { get; private set; }

        public string SkillTimes { get; private set; }

        public string ComboTimes { get; private set; }

        public int MaxDamage { get; private set; }

        public int MaxPhysicalDamage { get; private set; }

        public int MaxSpecialDamage { get; private set; }

        public float AverageDamage { get; private set; }

        public int AverageThinkTime { get; private set; }

        public int MaxComboCount { get; private set; }

        public int LastTurnCount { get; private set; }

        public int TurnOverCount { get; private set; }

        public int GotCornerCount { get; private set; }

        public int StampCount { get; private set; }

        public int ComboTriggerCount { get; private set; }

        public int PlayerTurnCount { get; private set; }

        public Dictionary<PiecePlacedCellType, int> PiecePlacedCellCounts { get; private set; }

        public override string ToString()
        {
            // _kpi's own dump comes first, followed by the DTO's computed fields.
            var kpiStr = _kpi.ToString();
            var self = string.Format(@"{0}
---------------------
[DTO]
    UniqueIDs:     {1}
    PhysicsDamage: {2}
    SkillDamage:   {3}
    SkillTimes:    {4}
    ComboDamage:   {5}
    ComboTimes:    {6}
    FinisherID:    {7}
    LastTurnCount: {8}
    MaxComboCount: {9}
    MaxDamage:     {10}
    AverageDamage: {11}
    ComboTriggerCount: {12}
    AverageThinkTime: {13}
    MaxPhysicalDamage: {14}
    MaxSpecialDamage: {15}
    PlayerTurnCount; {16}

  ・特殊マスを踏んだ回数:
 {17}
",
                kpiStr,
                UniqueIDs,
                PhysicsDamage,
                SkillDamage,
                SkillTimes,
                ComboDamage,
                ComboTimes,
                FinisherID,
                LastTurnCount,
                MaxComboCount,
                MaxDamage,
                AverageDamage,
                ComboTriggerCount,
                AverageThinkTime,
                MaxPhysicalDamage,
                MaxSpecialDamage,
                PlayerTurnCount,
                PiecePlacedCellCountsToString());

            return self;
        }

        #region DEBUG

        /// <summary>
        /// Emits one "type: count" line per entry, so cell types never reached produce no line
        /// rather than a zero.
        /// </summary>
        private string PiecePlacedCellCountsToString()
        {
            var ret = string.Empty;

            foreach (var kvp in PiecePlacedCellCounts)
            {
                ret += kvp.Key + ": " + kvp.Value + Environment.NewLine;
            }

            return ret;
        }

        public string DebugDump()
        {
            // Joins each character's dump with a dashed separator line.
            var debugLog = _kpi.AllCharaStats.Values.Select(stats => stats.DebugDump()).Aggregate((a, b) => string.Format("{0}\n-----------\n{1}", a, b));
            return string.Format("[KPI]\n{0}", debugLog);
        }

        #endregion


        /// <summary>
        /// Builds the list of hand-card IDs from the first N keys of AllCharaStats, in the order it
        /// enumerates them. N is 4 plus half the turns after the first, rounded down: last turn 5
        /// gives lastIndex 4 and N = 6, while last turn 1 or 2 keeps N = 4.
        /// </summary>
        public string CalcUniqueIDs(IEnumerable<CharaStats> trimmed)
        {
            var lastIndex = CalcLastTurnCount(trimmed) - 1;
            int numberOfChars = 4;
            if (0 < lastIndex) numberOfChars += (int)Math.Floor(lastIndex / 2f);

            return string.Join(",", _kpi.AllCharaStats.Take(numberOfChars).Select(c => c.Key).ToArray());
        }

        /// <summary>
        /// Rounds each character's physical damage up and joins the results with commas, in
        /// AllCharaStats.Values order. For example, 10, 20.5 and 0 give "10,21,0". The skill and
        /// combo strings below use the same order, so each position refers to the same character in
        /// all of them.
        /// </summary>
        public static string CalcBaseDamage(IEnumerable<CharaStats> all)
        {
            return all.Select(stats => Mathf.CeilToInt(stats.PhysicDamage).ToString()).Aggregate((a, b) => string.Format("{0},{1}", a, b));
        }

        public static string CalcSkillDamage(IEnumerable<CharaStats> all)
        {
            return all.Select(stats => Mathf.CeilToInt(stats.SkillDamage).ToString()).Aggregate((a, b) => string.Format("{0},{1}", a, b));
        }

        public static string CalcComboDamage(IEnumerable<CharaStats> all)
        {
            return all.Select(stats => Mathf.CeilToInt(stats.ComboDamage).ToString()).Aggregate((a, b) => string.Format("{0},{1}", a, b));
        }

        /// <summary>
        /// Same comma-joined layout as the damage strings, but with raw counts and no rounding.
        /// </summary>
        public static string CalcSkillTimes(IEnumerable<CharaStats> all)
        {
            return all.Select(stats => stats.SkillTimes.ToString()).Aggregate((a, b) => string.Format("{0},{1}", a, b));
        }

        public static string CalcComboTimes(IEnumerable<CharaStats> all)
        {
            return all.Select(stats => stats.ComboTimes.ToString()).Aggregate((a, b) => string.Format("{0},{1}", a, b));
        }

        /// <summary>
        /// Adds up flip counts only from PLAYER entries; entries for any other player type
        /// contribute 0. For example, PLAYER 3, other 5 and PLAYER 2 give 5.
        /// </summary>
        public int CalcFlipCount(List<FlipCountVO> list)
        {
            return list.Sum(x => x.PlayerType == PlayerType.PLAYER ? x.FlipCount : 0);
        }

        /// <summary>
        /// The finisher is the last entry of the trimmed sequence. The empty-string fallback only
        /// applies when that sequence is empty.
        /// </summary>
        public static string CalcFinisherID(IEnumerable<CharaStats> trimmed)
        {
            var lastChara = trimmed.LastOrDefault();
            return lastChara != null ? lastChara.Chara.Id : string.Empty;
        }

        public static int CalcLastTurnCount(IEnumerable<CharaStats> trimmed)
        {
            return trimmed.Max(s => s.TurnCount);
        }

        public static int CalcMaxComboCount(IEnumerable<CharaStats> trimmed)
        {
            return trimmed.Max(s => s.ComboTriggerCount);
        }

        public static int CalcMaxDamage(IEnumerable<CharaStats> trimmed)
        {
            // The cast drops any fractional part of the largest TotalDamage.
            return (int)trimmed.Max(s => s.TotalDamage);
        }

        public static int CalcMaxPysicalDamage(IEnumerable<CharaStats> trimmed)
        {
            return (int)trimmed.Max(s => s.PhysicDamage);
        }

        /// <summary>
        /// Mean of TotalDamage across the trimmed entries, kept as a float.
        /// </summary>
        public static float CalcAverageDamage(IEnumerable<CharaStats> trimmed)
        {
            return trimmed.Average(s => s.TotalDamage);
        }

        /// <summary>
        /// Unlike MaxComboCount, this is the total of ComboTriggerCount over all trimmed entries.
        /// </summary>
        public static int CalcCombosCount(IEnumerable<CharaStats> trimmed)
        {
            return trimmed.Sum(x => x.ComboTriggerCount);
        }

        public static int CalcAverageThinkTime(IEnumerable<CharaStats> trimmed)
        {
            // The average is truncated to an int, so 1234.8 becomes 1234.
            return (int)trimmed.Average(s => s.ElapsedTime);
        }

        private int CalcMaxSkillDamage()
        {
            return _kpi.SpecialDamages.Max(kvp => kvp.Value);
        }

        /// <summary>
        /// Counts special-cell placements across all waves. Each wave is trimmed, only stats with a
        /// PlacedCell are kept, each cell is classified, unknown results are dropped, and the rest
        /// are grouped into counts. Cell types never reached are absent from the dictionary, not
        /// present with 0.
        /// </summary>
        private Dictionary<PiecePlacedCellType, int> CalcPlacedCount(Dictionary<int, BattleKPI>.ValueCollection kpiAllWave)
        {
            return kpiAllWave
                .SelectMany(kpi => kpi.Trim())
                .Where(stats => stats.PlacedCell != null)
                .Select(stats => ToPiecePlacedCellType(stats.PlacedCell, stats.Chara.Tribe))
                .Where(cellType => cellType != PiecePlacedCellType.unknown)
                .GroupBy(celltype => celltype)
                .ToDictionary(group => group.Key, group => group.Count());
        }

        /// <summary>
        /// Classifies a placed cell using its owner region and, for tribe cells, the card's tribe.
        /// A cell owned by BOTH maps to a _public type, one owned by the current KPI's
        /// PlayersRegion maps to a _self type, and any other owner maps to unknown. That same
        /// region is applied to stats from every wave.
        /// </summary>
        private PiecePlacedCellType ToPiecePlacedCellType(ICell cell, Tribe cardTribe)
        {
            var isBoth = cell.SpecialCellOwner == Region.BOTH;
            var isMine = cell.SpecialCellOwner == _kpi.PlayersRegion && !isBoth;

            switch (cell.SpecialCellType)
            {
                // QUESTION cells are counted whatever their owner.
                case SpecialCellType.QUESTION:
                    return PiecePlacedCellType.question;
                case SpecialCellType.HEAL:
                    return isBoth ? PiecePlacedCellType.heal_public : (isMine ? PiecePlacedCellType.heal_self : PiecePlacedCellType.unknown);
                case SpecialCellType.DMG_A:
                    return isBoth ? PiecePlacedCellType.dmga_public : (isMine ? PiecePlacedCellType.dmga_self : PiecePlacedCellType.unknown);
                case SpecialCellType.DMG_B:
                    return isBoth ? PiecePlacedCellType.dmgb_public : (isMine ? PiecePlacedCellType.dmgb_self : PiecePlacedCellType.unknown);
                case SpecialCellType.SAVOID:
                    return isBoth ? PiecePlacedCellType.savoid_public : (isMine ? PiecePlacedCellType.savoid_self : PiecePlacedCellType.unknown);
                default:
                    // Cells with none of the listed special types are classified by TribeBonus. An
                    // ALL bonus counts for any card, while GOD, DEMON and DRAGON count only when
                    // the card's tribe matches the bonus. A DEMON card on a GOD cell, for example,
                    // yields unknown and is dropped.
                    var cellTribe = cell.TribeBonus;
                    var isTribe = cardTribe == cellTribe;
                    switch (cellTribe)
                    {
                        case Tribe.ALL:
                            return isBoth ? PiecePlacedCellType.charabuff_public : (isMine ? PiecePlacedCellType.charabuff_self : PiecePlacedCellType.unknown);
                        case Tribe.GOD:
                            return isTribe ? (isBoth ? PiecePlacedCellType.god_public : (isMine ? PiecePlacedCellType.god_self : PiecePlacedCellType.unknown)) : PiecePlacedCellType.unknown;
                        case Tribe.DEMON:
                            return isTribe ? (isBoth ? PiecePlacedCellType.demon_public : (isMine ? PiecePlacedCellType.demon_self : PiecePlacedCellType.unknown)) : PiecePlacedCellType.unknown;
                        case Tribe.DRAGON:
                            return isTribe ? (isBoth ? PiecePlacedCellType.dragon_public : (isMine ? PiecePlacedCellType.dragon_self : PiecePlacedCellType.unknown)) : PiecePlacedCellType.unknown;
                        default:
                            return PiecePlacedCellType.unknown;
                    }
            }
        }

        /// <summary>
        /// Sums PlayerTurnCount over every wave in the given collection.
        /// </summary>
        public int CalcPlayerTurnCount(Dictionary<int, BattleKPI>.ValueCollection kpiAllWave)
        {
            return kpiAllWave.Sum(kpi => kpi.PlayerTurnCount);
        }

        public void InjectDataAsJson(JSONClass json)
        {
            // The hand-card, damage and invocation-count values are written as comma-separated
            // strings.
            json["hand_card_uqids"] = this.UniqueIDs;
            json["base_damages"] = this.PhysicsDamage;
            // skill1 keys take the Skill values and skill2 keys take the Combo values.
            json["skill1_invoke_times"] = this.SkillTimes;
            json["skill2_invoke_times"] = this.ComboTimes;
            json["skill1_damages"] = this.SkillDamage;
            json["skill2_damages"] = this.ComboDamage;
            json["leader_card_id"] = this.LeaderCardID;
            json["finisher_card_id"] = this.FinisherID;
            json["max_damage"].AsInt = this.MaxDamage;
            // regular_damage and special_damage receive the per-battle maxima, not totals.
            json["regular_damage"].AsInt = this.MaxPhysicalDamage;
            json["special_damage"].AsInt = this.MaxSpecialDamage;
            json["avg_damage"].AsFloat = this.AverageDamage;
            // The int-truncated average think time is written as a float, so it never has a
            // fractional part.
            json["avg_think_time_millsec"].AsFloat = this.AverageThinkTime;
            json["max_combo"].AsInt = this.MaxComboCount;
            json["turn"].AsInt = this.LastTurnCount;
            json["turnover_cnt"].AsInt = this.TurnOverCount;
            json["got_corner_cnt"].AsInt = this.GotCornerCount;
            json["stamp_cnt"].AsInt = this.StampCount;
            json["combo_cnt"].AsInt = this.ComboTriggerCount;
        }

        /// <summary>
        /// Writes one integer field per cell type that has a count, using the enum member name as
        /// the key (for example heal_self). Types absent from the dictionary are omitted rather
        /// than written as 0. Counts are read from the battleKPIDTO argument, not from this
        /// instance.
        /// </summary>
        public void InjectSpecialCellPlacedCount(JSONClass json, BattleKPIDTO battleKPIDTO)
        {
            foreach (PiecePlacedCellType placedCellType in Enum.GetValues(typeof(PiecePlacedCellType)))
            {
                if (battleKPIDTO.PiecePlacedCellCounts.ContainsKey(placedCellType))
                {
                    json[placedCellType.ToString()].AsInt = battleKPIDTO.PiecePlacedCellCounts[placedCellType];
                }
            }
        }
    }
}
