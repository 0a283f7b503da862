/*
 * Collects per-battle statistics: damage, turns and time for each character, flip counts per turn,
 * corners held and stamp uses. The deck constructor creates one CharaStats per card plus the
 * helper, keyed by the card's UqId. The Add and Set methods then route each event to the matching
 * entry and ignore ids that were never registered. Skill damage is split between the skill's owner
 * and, for non-primary skills, the character whose placement triggered it. The object round-trips
 * through Newtonsoft.Json via the private dictionary and the JsonConstructor. Clone gives a copy
 * whose stats change independently of the source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Newtonsoft.Json;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;

namespace BraleZo.ReversiD.Models
{
    /// <summary>戦闘KPI </summary>
    public class BattleKPI
    {
        /// <summary>全ての参戦キャラのステータス </summary>
        [JsonProperty]
        private Dictionary<string, CharaStats> _allCharaStats = new Dictionary<string, CharaStats>();
        
        /// <summary>コンストラクタ</summary>
        public BattleKPI(IDeck deck = null)
        {
            // FlipCount is created before the null-deck return, so AddFlipCount works on both
            // paths.
            this.FlipCount = new List<FlipCountVO>();

            // With no deck, two placeholder entries with no card keep the dictionary non-empty,
            // giving ToString's unseeded Aggregate values to join. Their ToString is empty and
            // their TurnCount is 0, so Trim drops them.
            if (deck == null)
            {
                _allCharaStats.Add("avoid null ref1", new CharaStats(null));
                _allCharaStats.Add("avoid null ref2", new CharaStats(null));
                return;
            }

            // ToDictionary throws ArgumentException if two cards share a UqId; the result replaces
            // the field's initial empty dictionary.
            _allCharaStats = deck.Cards.ToDictionary(card => card.UqId, card => new CharaStats(card));

            // The helper is looked up in AllCards, not Cards, and added separately; Add throws if
            // its UqId is already a key from Cards.
            var helper = deck.AllCards.FirstOrDefault(card => card.IsHelper);
            if(helper != null)
            {
                _allCharaStats.Add(helper.UqId, new CharaStats(helper));
            }

            // LeaderCardId stores the card's Id, not its UqId, and stays null when no card is a
            // leader.
            var leader = deck.Cards.FirstOrDefault(card => card.IsLeader);
            if (leader != null)
            {
                this.LeaderCardId = leader.Id;
            }
        }

        /// <summary>デシリアライズ用のコンストラクタ </summary>
        [JsonConstructor]
        public BattleKPI(string leaderCardId, List<FlipCountVO> flipCount, int aquiredCornerCount, int stampCount, Dictionary<string, CharaStats> allCharaStats)
        {
            LeaderCardId       = leaderCardId;
            FlipCount          = flipCount;
            AquiredCornerCount = aquiredCornerCount;
            StampCount         = stampCount;
            // The dictionary is taken as given; if it is null, ValidateRegister rejects every id.
            _allCharaStats     = allCharaStats;
        }

        /// <summary>リーダーキャラのId </summary>
        public string LeaderCardId { get; private set; }

        /// <summary>ひっくり返したカードの枚数 </summary>
        public List<FlipCountVO> FlipCount { get; private set; }
        
        /// <summary>獲得したコーナー </summary>
        public int AquiredCornerCount { get; private set; }

        /// <summary>スタンプを使った回数 </summary>
        public int StampCount { get; private set; }

        /// <summary>参戦キャラの戦闘情報 </summary>
        [JsonIgnore]
        public Dictionary<string, CharaStats> AllCharaStats
        {
            get
            {
                return _allCharaStats;
            }
        }

        /// <summary>
        /// Starts from the null-deck constructor and then overwrites every field, so the
        /// placeholder entries are replaced by copies of this instance's stats.
        /// </summary>
        public BattleKPI Clone()
        {
            // The source's leader id is carried over to the clone.
            var cloned = new BattleKPI(null);
            cloned.LeaderCardId = this.LeaderCardId;
            // Copies the dictionary and the CharaStats objects, so the two KPIs update separate
            // stats. FlipCount is copied as well.
            cloned._allCharaStats = this._allCharaStats.ToDictionary(kvp => kvp.Key, kvp => CopyStats(kvp.Value));
            cloned.FlipCount = this.FlipCount == null ? null : this.FlipCount.Select(vo => vo == null ? null : new FlipCountVO(vo.TurnCount, vo.FlipCount, vo.PlayerType)).ToList();
            cloned.AquiredCornerCount = this.AquiredCornerCount;
            cloned.StampCount = this.StampCount;
            return cloned;
        }

        /// <summary>
        /// Invokes object.MemberwiseClone through reflection because it is protected. The copy is
        /// shallow: counters are separate, but both CharaStats share the same ICard reference. A
        /// null entry stays null.
        /// </summary>
        private static CharaStats CopyStats(CharaStats stats)
        {
            if (stats == null) return null;
            var memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            return (CharaStats)memberwiseClone.Invoke(stats, null);
        }

        public override string ToString()
        {
            var formatStr = @"[KPI]
    LeaderCardId:       {0}
    FlipCount:          {1}
    AquiredCornerCount: {2}
    StampCount:         {3}
    ----------------------------
    {4}";
            // Joins each character's line with a newline and indent; Aggregate without a seed
            // throws on an empty dictionary.
            var details = _allCharaStats
                            .Values
                            .Select(stats => stats.ToString())
                            .Aggregate((a, b) => string.Format("{0}\n    {1}", a, b));
            return string.Format(formatStr, LeaderCardId, FlipCount, AquiredCornerCount, StampCount, details);
        }

        /// <summary>ターン数が0のキャラを除外 </summary>
        public IEnumerable<CharaStats> Trim()
        {
            // Keeps only characters that SetElapsedTime gave a non-zero turn count. The query is
            // lazy, so it reflects changes made before it is enumerated.
            return _allCharaStats.Values.Where(s => s.TurnCount != 0);
        }

        /// <summary>
        /// Returns true only for a non-empty id that is a key in the stats map; the recorders below
        /// call it and silently drop events for unknown ids.
        /// </summary>
        public bool ValidateRegister(string uqid)
        {
            if (_allCharaStats == null) return false;
            if (string.IsNullOrEmpty(uqid)) return false;
            return _allCharaStats.ContainsKey(uqid);
        }
        
        public void SetElapsedTime(string uqid, float elapsedTime, int turnCount)
        {
            if (!ValidateRegister(uqid)) return;

            var stats = this._allCharaStats[uqid];
            // Seconds become whole milliseconds by truncation: 2.5f gives 2500 and 0.0019f gives
            // 1. Both values replace the previous ones rather than adding to them.
            stats.SetElapsedTime((int)(elapsedTime * 1000f), turnCount);
        }

        public void AddPhysicsDamage(string uqid, float damage)
        {
            if (!ValidateRegister(uqid)) return;

            if (_allCharaStats.ContainsKey(uqid))
            {
                _allCharaStats[uqid].AddPhysicsDamage(damage);
            }
        }
        
        /// <summary>スキルによるダメージを記録する </summary>
        public void AddSkillDamage(string placedCharaUqid, ISkill skill, float damage)
        {
            if (skill == null) return;

            if (!ValidateRegister(skill.UqId)) return;
            _allCharaStats[skill.UqId].AddSkillDamage(skill, damage);

            // A non-primary skill's damage is counted twice: as combo damage on the skill's owner
            // and as combo-trigger damage on placedCharaUqid. For example, 100 damage from owner A
            // placed by B adds 100 to A's ComboDamage and 100 to B's ComboTriggerDamage. An
            // unregistered owner returns before the placed character is credited.
            if (!skill.IsPrimary)
            {
                if (!ValidateRegister(placedCharaUqid)) return;
                _allCharaStats[placedCharaUqid].AddComboTriggerDamage(damage);
            }
        }

        public void AddFlipCount(ModelVisitor mVisitor)
        {
            if (mVisitor == null) return;

            // A missing FLines or Flips list counts as zero flips, so every call still appends one
            // entry.
            var flipCount = mVisitor.FLines == null || mVisitor.FLines.Flips == null ? 0 : mVisitor.FLines.Flips.Count;
            // The entry is tagged PLAYER or COM from IsPlayersTurn at the time of the call.
            var vo = new FlipCountVO(mVisitor.TurnCount, flipCount, mVisitor.IsPlayersTurn ? PlayerType.PLAYER : PlayerType.COM);
            this.FlipCount.Add(vo);
        }

        public void CountAquiredCorners(IBoard board, Region playerRegion)
        {
            if (board == null) return;

            // Recounts the filled corner cells owned by playerRegion on every call and overwrites
            // the previous value.
            AquiredCornerCount = board.FilledCells.Count(cell => cell.IsCorner && cell.Region == playerRegion);
        }

        public void AddStampCount()
        {
            StampCount += 1;
        }

        public int ExFlipCount(bool isPlayerTurn)
        {
            // Looks at the opposite side: when isPlayerTurn is true it takes the latest COM entry.
            // With entries PLAYER 3, COM 2, PLAYER 5, the result is 2; with no entry for that
            // side, it is 0.
            PlayerType targetType = isPlayerTurn ? PlayerType.COM : PlayerType.PLAYER;
            var vo = FlipCount.LastOrDefault(x => x.PlayerType == targetType);
            if (vo == null) return 0;
            return vo.FlipCount;
        }

        public void SetterForTest(List<FlipCountVO> flipCount, int aquiredCornerCount, int stampCount)
        {
            // Replaces the three values directly, bypassing the recorders.
            this.FlipCount          = flipCount;
            this.AquiredCornerCount = aquiredCornerCount;
            this.StampCount         = stampCount;  
        }
    }

    /// <summary>ひっくり返した枚数 </summary>
    public class FlipCountVO
    {
        public FlipCountVO(int turnCount, int flipCount, PlayerType playerType)
        {
            TurnCount  = turnCount;
            FlipCount  = flipCount;
            PlayerType = playerType;
        }

        /// <summary>ターン </summary>
        public int TurnCount { get; private set; }

        /// <summary>ひっくり返した回数 </summary>
        public int FlipCount { get; set; }

        /// <summary>プレイヤーyタイプ </summary>
        public PlayerType PlayerType { get; private set; }

        public override string ToString()
        {
            return string.Format("[FlipCountVO: TurnCount={0}, FlipCount={1}, PlayerType={2}]", TurnCount, FlipCount, PlayerType);
        }
    }

    /// <summary>キャラ別のステータス </summary>
    public class CharaStats
    {
        /// <summary>
        /// The card may be null, as for the placeholders; ToString and DebugDump then return empty
        /// strings.
        /// </summary>
        public CharaStats (ICard card)
        {
            this.Chara = card;
        }

        /// <summary>JSON デシリアライズ用のコンストラクタ </summary>
        [JsonConstructor]
        internal CharaStats(ICard chara, int turnCount, int comboCount, int elapsedTime, float baseDamage, float skillDamage, int skillTimes, float comboDamage, int comboTimes, float comboTriggerDamage)
        {
            Chara               = chara;
            TurnCount           = turnCount;
            // ComboTriggerCount is also written from its own JSON key after construction.
            ComboTriggerCount   = comboCount;
            ElapsedTime         = elapsedTime;
            // baseDamage feeds PhysicDamage. Since PhysicDamage carries JsonProperty, its own key
            // can also set it after construction.
            PhysicDamage        = baseDamage;
            SkillDamage         = skillDamage;
            SkillTimes          = skillTimes;
            ComboDamage         = comboDamage;
            ComboTimes          = comboTimes;
            ComboTriggerDamage  = comboTriggerDamage;
        }

        /// <summary>キャラ </summary>
        public ICard Chara { get; private set; }

        /// <summary>出場したターン数 </summary>
        public int TurnCount { get; private set; }

        /// <summary>コンボを発生させた数 </summary>
        [JsonProperty]
        public int ComboTriggerCount { get; private set; }
        
        /// <summary>出場時間 </summary>
        public int ElapsedTime { get; private set; }

        /// <summary>物理攻撃によるダメージ </summary>
        [JsonProperty]
        public float PhysicDamage { get; private set; }
        
        /// <summary>必殺技によるダメージ </summary>
        public float SkillDamage  { get; private set; }

        /// <summary>コンボによるダメージ </summary>
        public float ComboDamage  { get; private set; }

        /// <summary>必殺技を発生させた回数 </summary>
        public int SkillTimes { get; private set; }

        /// <summary>コンボ攻撃した回数 </summary>
        public int ComboTimes { get; private set; }

        /// <summary>
        /// Private, but marked JsonProperty so it is serialized and restored; it is read only
        /// through TotalDamage.
        /// </summary>
        [JsonProperty]
        private float ComboTriggerDamage;  // コンボ始動ダメージ

        /// <summary>トータルダメージ </summary>
        [JsonIgnore]
        public float TotalDamage
        {
            get
            {
                // ComboDamage is left out of the total: with physical 50, skill 30, trigger 20 and
                // combo 40, TotalDamage is 100.
                return PhysicDamage + SkillDamage + ComboTriggerDamage;
            }
        }

        public override string ToString ()
        {
            return Chara != null ? 
                   string.Format ("{0} ({1}) p:{2} s:{3} c:{4}", Chara.Id, Chara.UqId, PhysicDamage, SkillDamage, ComboDamage) :
                   string.Empty;
        }

        /// <summary>
        /// Unlike ToString, this dereferences Skill_Primary and Skill_Secondary, so the card needs
        /// both skills set.
        /// </summary>
        internal string DebugDump ()
        {
            return Chara != null ? 
                   string.Format ("{0} [{1}] {2}\n    {3} [{4}] skill {5} [{6}]\n    {7} [{8}] combo {9} [{10}]", 
                                  Chara.Id, Chara.UqId, Chara.Name_JP, 
                                  SkillTimes, SkillDamage, Chara.Skill_Primary.Id, Chara.Skill_Primary.Name, 
                                  ComboTimes, ComboDamage, Chara.Skill_Secondary.Id, Chara.Skill_Secondary.Name) :
                   string.Empty;
        }

        internal void SetElapsedTime(int time, int turn)
        {
            this.ElapsedTime = time;
            this.TurnCount   = turn;
        }
        
        internal void AddPhysicsDamage(float damage)
        {
            PhysicDamage += damage;    
        }

        /// <summary>スキルによるダメージを記録する </summary>
        internal void AddSkillDamage(ISkill skill, float damage)
        {              
            // Primary skills count as skill hits and anything else as combo hits; each call adds
            // one to the matching counter.
            if (skill.IsPrimary)
            {
                SkillDamage += damage;
                SkillTimes  += 1;
            }
            else
            {
                ComboDamage += damage;
                ComboTimes  += 1;
            }
        }

        internal void AddComboTriggerDamage(float comboTriggerDamage)
        {
            ComboTriggerDamage += comboTriggerDamage;
            ComboTriggerCount += 1;
        }
    }
}
