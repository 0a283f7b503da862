/*
 * Records one player's statistics for a battle: per-card damage, timing and placement, flips per
 * turn, owned corners, stamp uses and per-turn special damage. A KPI built from a deck holds one
 * CharaStats per card, keyed by unique id. The Add and Set methods are then called as play goes
 * on, and the per-card ones skip any uqid that ValidateRegister rejects. A finished KPI can be
 * stored in the static AllBattleKPIs registry by integer id. The JSON attributes and constructors
 * let a KPI and its CharaStats be serialized and rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;

namespace BraleZo.ReversiD.Battles.Models
{
    using Newtonsoft.Json;

    public class BattleKPI
    {
        /// <summary>
        /// Process-wide registry shared by every instance; it is filled only through AddBattleKPI
        /// and emptied by ClearBattleKPIs.
        /// </summary>
        [JsonProperty]
        public static Dictionary<int, BattleKPI> AllBattleKPIs { get; private set; }

        static BattleKPI()
        {
            AllBattleKPIs = new Dictionary<int, BattleKPI>();
        }

        public BattleKPI(IDeck deck = null)
        {
            FlipCount = new List<FlipCountVO>();
            AllCharaStats = new Dictionary<string, CharaStats>();
            SpecialDamages = new Dictionary<int, int>();

            // With no deck, both placeholders have a null Chara and PlayersRegion keeps its
            // default, so the per-card Add methods find no real uqid to update.
            if (deck == null)
            {
                // Serverがデッキを渡し忘れた時の保険
                AllCharaStats.Add("avoid null ref1", new CharaStats(null));
                AllCharaStats.Add("avoid null ref2", new CharaStats(null));
                LeaderCardId = string.Empty;
                return;
            }

            // ToDictionary throws if two cards in Cards share a UqId.
            AllCharaStats = deck.Cards.ToDictionary(card => card.UqId, card => new CharaStats(card));

            // The helper is looked up in AllCards rather than Cards; Add throws if its UqId is
            // already a key from Cards.
            var helper = deck.AllCards.FirstOrDefault(card => card.IsHelper);
            if (helper != null)
            {
                AllCharaStats.Add(helper.UqId, new CharaStats(helper));
            }

            // The leader's Id is stored, not its UqId; if no card is the leader, LeaderCardId
            // stays null.
            var leader = deck.Cards.FirstOrDefault(card => card.IsLeader);
            if (leader != null)
            {
                LeaderCardId = leader.Id;
            }
        }

        /// <summary>
        /// Json.NET matches these parameter names to the serialized property names when it rebuilds
        /// a KPI.
        /// </summary>
        [JsonConstructor]
        public BattleKPI(
            string leaderCardId,
            Region playersRegion,
            int playerTurnCount,
            List<FlipCountVO> flipCount,
            int aquiredCornerCount,
            int stampCount,
            Dictionary<string, CharaStats> allCharaStats,
            Dictionary<int, int> specialDamages
        )
        {
            LeaderCardId = leaderCardId;
            PlayersRegion = playersRegion;
            PlayerTurnCount = playerTurnCount;
            FlipCount = flipCount;
            AquiredCornerCount = aquiredCornerCount;
            StampCount = stampCount;
            AllCharaStats = allCharaStats;
            SpecialDamages = specialDamages;
        }

        public string LeaderCardId { get; private set; }
        public Region PlayersRegion { get; private set; }
        public int PlayerTurnCount { get; private set; }
        public List<FlipCountVO> FlipCount { get; private set; }
        public int AquiredCornerCount { get; private set; }
        public int StampCount { get; private set; }
        [JsonProperty]
        public Dictionary<string, CharaStats> AllCharaStats { get; private set; }
        public Dictionary<int, int> SpecialDamages { get; private set; }

        /// <summary>
        /// The first KPI stored under an id wins, and later calls with that id are ignored. A clone
        /// is stored, so later changes to the caller's counters and dictionaries do not show in the
        /// registry entry.
        /// </summary>
        public static void AddBattleKPI(int id, BattleKPI kpi)
        {
            if (!AllBattleKPIs.ContainsKey(id))
            {
                AllBattleKPIs.Add(id, kpi.Clone());
            }
        }

        public static void ClearBattleKPIs()
        {
            AllBattleKPIs.Clear();
        }

        public BattleKPI Clone()
        {
            // The parameterless constructor fills AllCharaStats with two placeholder entries,
            // which the assignment below replaces. LeaderCardId is copied from the source.
            var clone = new BattleKPI();
            clone.LeaderCardId = LeaderCardId;
            // Only the dictionary is new: the CharaStats objects inside it are the same instances,
            // so damage added through the source still shows in the clone.
            clone.AllCharaStats = AllCharaStats.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            clone.SpecialDamages = SpecialDamages.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            // The FlipCount list is assigned by reference, so both KPIs append to one list.
            clone.FlipCount = FlipCount;
            clone.PlayerTurnCount = PlayerTurnCount;
            clone.AquiredCornerCount = AquiredCornerCount;
            clone.StampCount = StampCount;
            clone.PlayersRegion = PlayersRegion;
            return clone;
        }

        public override string ToString()
        {
            var s = "[KPI]\n" +
                    "    LeaderCardId:       {0}\n" +
                    "    FlipCount:          {1}\n" +
                    "    AquiredCornerCount: {2}\n" +
                    "    StampCount:         {3}\n" +
                    "    ----------------------------\n" +
                    "    {4}";
            // Aggregate has no seed and throws on an empty sequence. Stats "a" and "b" become "a\n
            // b", and a placeholder with a null Chara adds an empty segment.
            var charaStats = AllCharaStats.Values.Select(stats => stats.ToString()).Aggregate((a, b) => string.Format("{0}\n    {1}", a, b));
            return string.Format(s, LeaderCardId, FlipCount, AquiredCornerCount, StampCount, charaStats);
        }

        /// <summary>
        /// Keeps only cards whose TurnCount SetElapsedTime set to a non-zero value. The result is
        /// lazy, so it reflects the dictionary at the time it is enumerated.
        /// </summary>
        public IEnumerable<CharaStats> Trim()
        {
            return AllCharaStats.Values.Where(s => s.TurnCount != 0);
        }

        /// <summary>
        /// Gate used by every per-card update, so an unknown, null or empty uqid makes those
        /// methods do nothing.
        /// </summary>
        public bool ValidateRegister(string uqid)
        {
            return AllCharaStats != null && !string.IsNullOrEmpty(uqid) && AllCharaStats.ContainsKey(uqid);
        }

        public void SetRegion(Region region)
        {
            this.PlayersRegion = region;
        }

        public void SetElapsedTime(string uqid, float elapsedTime, int turnCount)
        {
            if (!ValidateRegister(uqid)) return;

            var card = AllCharaStats[uqid];
            // The time is scaled by 1000 and truncated, so 1.2345 becomes 1234. Both values
            // replace earlier ones rather than adding to them.
            card.SetElapsedTime((int)(elapsedTime * 1000), turnCount); // 1ターン1枚ペースなので上書き保存する

        }

        public void AddPhysicsDamage(string uqid, float damage)
        {
            if (!ValidateRegister(uqid)) return;

            if (AllCharaStats.ContainsKey(uqid))
            {
                AllCharaStats[uqid].AddPhysicsDamage(damage);
            }
        }

        /// <summary>
        /// Damage always goes to the skill's owner. For a non-primary skill, the same amount also
        /// counts as combo-trigger damage for the placed card. Example: placing A fires B's
        /// secondary skill for 50, so B's ComboDamage rises by 50 and A's ComboTriggerDamage by 50.
        /// </summary>
        public void AddSkillDamage(string placedCharaUqid, ISkill skill, float damage)
        {
            if (skill == null) return;

            var charaUqid = skill.UqId;
            if (!ValidateRegister(charaUqid)) return;
            AllCharaStats[skill.UqId].AddSkillDamage(skill, damage);

            // Primary skill damage stops here, so placing a card that uses its own primary skill
            // adds no trigger credit.
            if (skill.IsPrimary) return;

            if (!ValidateRegister(placedCharaUqid)) return;
            AllCharaStats[placedCharaUqid].AddComboTriggerDamage(damage);
        }

        public void AddFlipCount(ModelVisitor mVisitor)
        {
            if (mVisitor == null) return;

            // A visitor with no flip lines or no flips records 0, not a skipped entry; each call
            // appends one entry.
            var flipcount = mVisitor.FLines == null || mVisitor.FLines.Flips == null ? 0 : mVisitor.FLines.Flips.Count;
            FlipCountVO flip = new FlipCountVO(mVisitor.TurnCount, flipcount, mVisitor.IsPlayersTurn ? PlayerType.PLAYER : PlayerType.OPPONENT);
            FlipCount.Add(flip);
        }

        public void CountAquiredCorners(IBoard board, Region playerRegion)
        {
            if (board == null) return;
            // The count is recomputed from the board each time and overwrites the last value, so
            // calling it twice does not double it.
            AquiredCornerCount = board.FilledCells.Count(cell => cell.IsCorner && cell.Region == playerRegion);
        }

        public void AddStampCount()
        {
            StampCount += 1;
        }

        /// <summary>
        /// Looks at the other side: on the player's turn this returns the latest OPPONENT entry's
        /// flips, and 0 if none has been recorded.
        /// </summary>
        public int ExFlipCount(bool isPlayerTurn)
        {
            var targetType = isPlayerTurn ? PlayerType.OPPONENT : PlayerType.PLAYER;
            var vo = FlipCount.LastOrDefault(x => x.PlayerType == targetType);
            return vo == null ? 0 : vo.FlipCount;
        }

        public void AddCellTypePiecePlaced(string uqid, ICell cell)
        {
            if (!ValidateRegister(uqid)) return;

            if (AllCharaStats.ContainsKey(uqid))
            {
                AllCharaStats[uqid].AddCellTypePiecePlaced(cell);
            }
        }

        public void AddTurnCount()
        {
            PlayerTurnCount += 1;
        }

        public void AddSpecialDamage(int turn, ModelVisitor mVisitor)
        {
            // Only damage on turns whose region is PlayersRegion is kept, so SetRegion must be
            // called first for the right turns to count.
            if (mVisitor.TurnRegion != PlayersRegion) return;

            var damage = mVisitor.SkillDMG_WithProtection;
            // Damage for the same turn is summed: calls for turn 3 with 20 and then 30 leave
            // SpecialDamages[3] at 50.
            if (SpecialDamages.ContainsKey(turn))
            {
                SpecialDamages[turn] += damage;
            }
            else
            {
                SpecialDamages.Add(turn, damage);
            }

        }

        /// <summary>
        /// Overwrites the three counters directly and bypasses the Add methods.
        /// </summary>
        public void SetterForTest(List<FlipCountVO> flipCount, int aquiredCornerCount, int stampCount)
        {
            FlipCount = flipCount;
            AquiredCornerCount = aquiredCornerCount;
            StampCount = stampCount;
        }
    }

    /// <summary>
    /// One flip tally for a single turn and side; FlipCount is the only member with a public
    /// setter.
    /// </summary>
    public class FlipCountVO
    {
        public FlipCountVO(int turnCount, int flipCount, PlayerType playerType)
        {
			TurnCount = turnCount;
            FlipCount = flipCount;
            PlayerType = playerType;
        }

        public int TurnCount { get; private set; }
        public int FlipCount
        {
            get;
            set;
        }

        public PlayerType PlayerType { get; private set; }

        public override string ToString()
        {
            return string.Format("[FlipCountVO: TurnCount={0}, FlipCount={1}, PlayerType={2}]", TurnCount, FlipCount, PlayerType);
        }
    }

    /// <summary>
    /// Per-card accumulators, changed only through BattleKPI's internal calls.
    /// </summary>
    public class CharaStats
    {
        /// <summary>
        /// Private, but marked for serialization so TotalDamage survives a JSON round trip.
        /// </summary>
        [JsonProperty]
        private float ComboTriggerDamage;
        public CharaStats(ICard card)
        {
            Chara = card;
        }

        [JsonConstructor]
        internal CharaStats(ICard chara, int turnCount, int comboTriggerCount, int elapsedTime, float physicDamage, float skillDamage, int skillTimes, float comboDamage, int comboTimes, float comboTriggerDamage, ICell placedCell)
        {
            Chara = chara;
            TurnCount = turnCount;
            ComboTriggerCount = comboTriggerCount;
            ElapsedTime = elapsedTime;
            PhysicDamage = physicDamage;
            SkillDamage = skillDamage;
            SkillTimes = skillTimes;
            ComboDamage = comboDamage;
            ComboTimes = comboTimes;
            ComboTriggerDamage = comboTriggerDamage;
            PlacedCell = placedCell;
        }

        public ICard Chara { get; private set; }
        public int TurnCount { get; private set; }
        public int ComboTriggerCount { get; private set; }
        public int ElapsedTime { get; private set; }
        public float PhysicDamage { get; private set; }
        public float SkillDamage { get; private set; }
        public float ComboDamage { get; private set; }
        public int SkillTimes { get; private set; }
        public int ComboTimes { get; private set; }
        public ICell PlacedCell { get; private set; }

        [JsonIgnore]
        public float TotalDamage { get { return PhysicDamage + SkillDamage + ComboTriggerDamage; } }

        public override string ToString()
        {
            return Chara != null ? string.Format("{0} ({1}) p:{2} s:{3} c:{4}", Chara.Id, Chara.UqId, PhysicDamage, SkillDamage, ComboDamage) : string.Empty;
        }

        internal string DebugDump()
        {
            // Reads Skill_Primary and Skill_Secondary directly, so it needs both to be set on the
            // card.
            return Chara != null ? string.Format("{0} [{1}] {2}" +
                                                 "\n    {3} [{4}] skill {5} [{6}]" +
                                                 "\n    {7} [{8}] combo {9} [{10}]",
                                   Chara.Id, Chara.UqId, Chara.Name_JP,
                                   SkillTimes, SkillDamage, Chara.Skill_Primary.Id, Chara.Skill_Primary.Name,
                                   ComboTimes, ComboDamage, Chara.Skill_Secondary.Id, Chara.Skill_Secondary.Name) : string.Empty;
        }

        internal void SetElapsedTime(int time, int turn)
        {
            ElapsedTime = time;
            TurnCount = turn;
        }

        internal void AddPhysicsDamage(float damage)
        {
            PhysicDamage += damage;
        }

        internal void AddSkillDamage(ISkill skill, float damage)
        {
            // Primary skills go to SkillDamage and every other skill to ComboDamage, each with its
            // own use counter.
            if (skill.IsPrimary)
            {
                SkillDamage += damage;
                SkillTimes += 1;
            }
            else
            {
                ComboDamage += damage;
                ComboTimes += 1;
            }
        }

        internal void AddComboTriggerDamage(float comboTriggerDamage)
        {
            // This accumulates, so ComboTriggerDamage holds the sum of every trigger's damage
            // while ComboTriggerCount keeps counting, and TotalDamage includes that sum.
            ComboTriggerDamage += comboTriggerDamage;
            ComboTriggerCount += 1;
        }

        internal void AddCellTypePiecePlaced(ICell cell)
        {
            // Only the latest placed cell is kept.
            PlacedCell = cell;
        }

    }

}
