/*
 * Decides whether a skill may fire, through one condition class per rule. The rules cover flip
 * counts, EX flip counts, leader ownership, tribes on the board, in the backstage or on the
 * opposing leader, and corner occupancy. Each class extends DefaultCondition and can be built two
 * ways: from a SimpleJSON node whose "param" and "var" sections supply the settings, or through a
 * JsonConstructor that takes already-resolved values. Most CanInvoke overrides AND their own test
 * with base.CanInvoke, but skip that base check when calledAsGroupElement is true. Several classes
 * also override Equals and GetHashCode: Equals first defers to base.Equals and then compares the
 * configured fields.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BraleZo.ReversiD.Skills
{
    /// <summary>
    /// 指定枚数以上ひっくり返したことを確認するコンディション
    /// </summary>
    public class FlipCount : DefaultCondition
    {
        /// <summary>
        /// Minimum number of flipped pieces needed. It is set to int.MaxValue when parsing fails,
        /// so the test can practically never pass.
        /// </summary>
        [JsonProperty]
        private readonly int _count;

        public FlipCount(JSONNode param)
        {
            var pp = param["param"];
            var vv = param["var"];
            try
            {
                // The first key present wins, in this order: param.piece_cond, param.flip,
                // var.piece_cond, var.flip, and finally ResolveParam_ForCondition on the whole var
                // node. For example, param.flip = 3 together with var.piece_cond = 5 gives 3.
                // Casting to int truncates any fractional result.
                _count = pp != null && pp["piece_cond"] != null ?
                            (int)BattleUtils.ResolveParamAbsolute(pp["piece_cond"].AsFloat) :
                        pp != null && pp["flip"] != null ?
                            (int)BattleUtils.ResolveParamAbsolute(pp["flip"].AsFloat) :
                        vv != null && vv["piece_cond"] != null ?
                            (int)BattleUtils.ResolveParamAbsolute(vv["piece_cond"].AsFloat) :
                        vv != null && vv["flip"] != null ?
                            (int)BattleUtils.ResolveParamAbsolute(vv["flip"].AsFloat) :
                            (int)BattleUtils.ResolveParam_ForCondition(vv);
            }
            catch (System.Exception e)
            {
                // Any exception during resolution is logged rather than rethrown, so a bad skill
                // definition cannot abort construction.
                UnityEngine.Debug.LogError(e);
                // int.MaxValue makes the Count >= _count test fail for any realistic flip count.
                _count = int.MaxValue;
            }
        }

        /// <summary>
        /// Takes a count that is already resolved, so no BattleUtils resolution happens on this
        /// path.
        /// </summary>
        [JsonConstructor]
        public FlipCount(int count)
        {
            _count = count;
        }

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // Each missing link in visitor.Flines.Flips is logged and treated as a failed
            // condition instead of throwing.
            if (visitor == null) { UnityEngine.Debug.LogError("visitor is null"); return false; }
            if (visitor.Flines == null) { UnityEngine.Debug.LogError("Flines is null"); return false; }
            if (visitor.Flines.Flips == null) { UnityEngine.Debug.LogError("Flips is null"); return false; }
            // The negated less-than means Flips.Count >= _count. With _count 3, three or more
            // flips pass and two fail. When calledAsGroupElement is true, only this count decides.
            return
                (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement))
                && !(visitor.Flines.Flips.Count < _count);
        }

        public override int GetHashCode()
        {
            // Equal instances share _count, so their hashes always match.
            return _count;
        }

        public override bool Equals(object obj)
        {
            // The base comparison runs first, so a base mismatch fails even when the counts agree.
            if (!base.Equals(obj)) { return false; }
            var other = obj as FlipCount;
            if (other == null) { return false; }
            return other._count == _count;
        }
    }


    /// <summary>
    /// ちょうど枚数を数えるコンディション
    /// </summary>
    public class ExactlyFlipCount : DefaultCondition
    {
        /// <summary>
        /// Exact number of flips required. It falls back to int.MaxValue on parse failure, just as
        /// in FlipCount.
        /// </summary>
        [JsonProperty]
        private readonly int _count;

        public ExactlyFlipCount(JSONNode param)
        {
            var pp = param["param"];
            var vv = param["var"];
            try
            {
                // Uses the same key precedence as FlipCount: param.piece_cond, param.flip,
                // var.piece_cond, var.flip, then ResolveParam_ForCondition(var).
                _count = pp != null && pp["piece_cond"] != null ?
                            (int)BattleUtils.ResolveParamAbsolute(pp["piece_cond"].AsFloat) :
                        pp != null && pp["flip"] != null ?
                            (int)BattleUtils.ResolveParamAbsolute(pp["flip"].AsFloat) :
                        vv != null && vv["piece_cond"] != null ?
                            (int)BattleUtils.ResolveParamAbsolute(vv["piece_cond"].AsFloat) :
                        vv != null && vv["flip"] != null ?
                            (int)BattleUtils.ResolveParamAbsolute(vv["flip"].AsFloat) :
                            (int)BattleUtils.ResolveParam_ForCondition(vv);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError(e);
                // An exact match against int.MaxValue is practically unreachable, so a failed
                // parse effectively disables the condition.
                _count = int.MaxValue;
            }
        }

        [JsonConstructor]
        public ExactlyFlipCount(int count)
        {
            _count = count;
        }

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            if (visitor == null) { UnityEngine.Debug.LogError("visitor is null"); return false; }
            if (visitor.Flines == null) { UnityEngine.Debug.LogError("Flines is null"); return false; }
            if (visitor.Flines.Flips == null) { UnityEngine.Debug.LogError("Flips is null"); return false; }
            // Strict equality: with _count 3, four flips fail just as two do.
            return
                (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement))
                && visitor.Flines.Flips.Count == _count;
        }

        public override int GetHashCode()
        {
            return _count;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) { return false; }
            var other = obj as ExactlyFlipCount;
            if (other == null) { return false; }
            return other._count == _count;
        }
    }

    /// <summary>
    /// EXでひっくり返した枚数を比較するコンディション
    /// </summary>
    public class ExFlipCount : DefaultCondition
    {
        /// <summary>
        /// Number of EX flips to compare against. It defaults to 0 when neither param nor var has
        /// flip_cond.
        /// </summary>
        [JsonProperty]
        private readonly int _count;
        /// <summary>
        /// Comparison operator: "&gt;=", "&lt;=" or "==". Any other string behaves as "==".
        /// </summary>
        [JsonProperty]
        private readonly string _compare;

        public ExFlipCount(JSONNode param)
        {
            var pp = param["param"];
            var vv = param["var"];

            // param.flip_cond takes precedence over var.flip_cond. Without either key, _count is
            // 0.
            _count = pp != null && pp["flip_cond"] != null ?
                        (int)BattleUtils.ResolveParamAbsolute(pp["flip_cond"].AsFloat) :
                    vv != null && vv["flip_cond"] != null ?
                        (int)BattleUtils.ResolveParamAbsolute(vv["flip_cond"].AsFloat) :
                        0;
            // Without a compare key the condition tests for equality.
            _compare = vv["compare"] != null ? vv["compare"].Value : "==";
        }

        [JsonConstructor]
        public ExFlipCount(int count , string compare)
        {
            _count = count;
            _compare = compare;
        }

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // Reads the EX flip total from BattleKPI for the side whose turn it is. Neither
            // base.CanInvoke nor calledAsGroupElement is consulted, so this comparison alone
            // decides.
            int flips = mVisitor.BattleKPI.ExFlipCount(mVisitor.IsPlayersTurn);
            bool result = false;
            switch (_compare)
            {
                case ">=":
                    result = flips >= _count;
                    break;
                case "<=":
                    result = flips <= _count;
                    break;
                case "==":
                // Unrecognised operators land here. For example, ">" with _count 2 and 3 EX flips
                // returns false, because 3 != 2.
                default:
                    result = flips == _count;
                    break;
            }

            return result;
        }
    }


    /// <summary>
    /// 自分のリーダーのスキルであること
    /// </summary>
    public class IsLeader : DefaultCondition
    {

        public IsLeader()
        {
        }

        /// <summary>
        /// コンディションをパスしているか判定する
        /// </summary>
        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // Only the acting side's leader (Deck_Self) is checked.
            var leader = visitor.Deck_Self.Leader;
            // A primary skill is matched only against the leader's Skill_Primary and a secondary
            // skill only against Skill_Secondary, by UqId. A null slot never matches.
            var same =
                (!skill.IsPrimary && leader.Skill_Secondary != null && leader.Skill_Secondary.UqId == skill.UqId)
                || (skill.IsPrimary && leader.Skill_Primary != null && leader.Skill_Primary.UqId == skill.UqId);

            // Ownership is checked before the base condition, so a non-leader skill fails without
            // evaluating base.CanInvoke.
            return same && (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement));
        }
    }


    /// <summary>
    /// どちらかがリーダーであること
    /// </summary>
    public class IsLeaderThenAlwaysSuccess : DefaultCondition
    {

        public IsLeaderThenAlwaysSuccess()
        {
        }


        /// <summary>
        /// コンディションをパスしているか判定する
        /// </summary>
        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // Passes if the skill's UqId matches the same-rank slot (primary or secondary) of
            // either the own or the opposing leader.
            var same =
                (!skill.IsPrimary && visitor.Deck_Self.Leader.Skill_Secondary != null && visitor.Deck_Self.Leader.Skill_Secondary.UqId == skill.UqId)
                || (!skill.IsPrimary && visitor.Deck_Opponent.Leader.Skill_Secondary != null && visitor.Deck_Opponent.Leader.Skill_Secondary.UqId == skill.UqId)
                || (skill.IsPrimary && visitor.Deck_Self.Leader.Skill_Primary != null && visitor.Deck_Self.Leader.Skill_Primary.UqId == skill.UqId)
                || (skill.IsPrimary && visitor.Deck_Opponent.Leader.Skill_Primary != null && visitor.Deck_Opponent.Leader.Skill_Primary.UqId == skill.UqId);

            // Instead of base.CanInvoke, the only extra requirement is that the skill is not
            // prevented. Inside a group, even that requirement is dropped.
            return same && (calledAsGroupElement || !skill.IsPrevented);
        }
    }

    /// <summary>
    /// 種族によって攻撃力を変動する時の種族確認条件
    /// _tribeで指定された種族だったらコンディションをパスできる
    /// </summary>
    public class ATKByTribe : DefaultCondition
    {
        /// <summary>
        /// Tribe the opposing leader must have. Tribe.ALL accepts any tribe.
        /// </summary>
        [JsonProperty]
        private readonly Tribe _tribe;

        public ATKByTribe(JSONNode param)
        {
            var vv = param["var"];
            // Missing var or a missing tribe key both give Tribe.ALL.
            _tribe = vv != null ? (vv["tribe"] != null ? ToEnum<Tribe>(vv["tribe"]) : Tribe.ALL ) : Tribe.ALL;
        }

        [JsonConstructor]
        public ATKByTribe(Tribe tribe)
        {
            _tribe = tribe;
        }

        /// <summary>
        /// コンディションをパスしているか判定する
        /// </summary>
        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // The comparison is against the opponent's leader, not against the skill's own card.
            return (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement))
                && (_tribe == Tribe.ALL || _tribe == visitor.Deck_Opponent.Leader.Tribe);
        }

        public override int GetHashCode()
        {
            return _tribe.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) { return false; }
            var other = obj as ATKByTribe;
            if (other == null) { return false; }
            return other._tribe == _tribe;
        }
    }

    /// <summary>
    /// 周囲八マスに特定の種族を持ったカードがあること
    /// _tribeで指定された種族だったらコンディションをパスできる
    /// </summary>
    public class AroundTribe : DefaultCondition
    {
        /// <summary>
        /// Tribe to look for among the neighbouring cells. Tribe.ALL accepts any tribe.
        /// </summary>
        [JsonProperty]
        private readonly Tribe _tribe;
        /// <summary>
        /// Selects which side's neighbours count. Only SELF keeps the turn side; every other value,
        /// UNKNOWN included, selects the opposite side.
        /// </summary>
        [JsonProperty]
        private readonly SkillTarget _target;

        public AroundTribe(JSONNode param)
        {
            // Reads param["var"] directly. A missing tribe key gives ALL and a missing target key
            // gives UNKNOWN.
            _tribe = param["var"]["tribe"] != null ? ToEnum<Tribe>(param["var"]["tribe"]) : Tribe.ALL;
            _target = param["var"]["target"] != null ? ToEnum<SkillTarget>(param["var"]["target"]) : SkillTarget.UNKNOWN;
        }

        [JsonConstructor]
        public AroundTribe(Tribe tribe, SkillTarget target)
        {
            _tribe = tribe;
            _target = target;
        }


        /// <summary>
        /// コンディションをパスしているか判定する
        /// </summary>
        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            var myside = mVisitor.TurnRegion;
            // The side is resolved from whose turn it is, not from the skill's owner.
            var targetside = _target != SkillTarget.SELF ? BattleUtils.InvertRegion(myside) : myside;
            // Counts the cells around skill.Location that belong to the target side and match the
            // tribe. Any count above zero passes.
            return (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement))
                && (visitor.Board.DetectAroundCellWithCondition(skill.Location, targetside, _tribe) > 0);
        }

        public override int GetHashCode()
        {
            // Mixes both fields multiplicatively. For example, tribe value 1 and target value 2
            // give 23 × 38 = 874, then 874 × 39 = 34086.
            int v = 23;
            v *= 37 + (int)_tribe;
            v *= 37 + (int)_target;
            return v;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) { return false; }
            var other = obj as AroundTribe;
            if (other == null) { return false; }
            return other._tribe == _tribe && other._target == _target;
        }
    }

    /// <summary>
    /// スキルの起動元場所が角のマスであること
    /// </summary>
    public class PlacedCorner : DefaultCondition
    {

        public PlacedCorner()
        {
        }

        /// <summary>
        /// コンディションをパスしているか判定する
        /// </summary>
        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // A missing skill, a skill with no location, or a location with no cell is logged and
            // treated as a failure.
            if (skill == null) { UnityEngine.Debug.LogError("skill is null."); return false; }
            if (!skill.HasLocation) { UnityEngine.Debug.LogError("skill has no location."); return false; }
            // The cell is looked up on mVisitor's board, not visitor's.
            var cell = mVisitor.Board.GetCellByLocation(skill.Location);
            if (cell == null) { UnityEngine.Debug.LogError("cell is null."); return false; }
            // Passes only when the skill's own cell is flagged as a corner.
            return (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement))
                && cell.IsCorner;
        }
    }


    /// <summary>
    /// 角にいるカードの枚数がかわるときの枚数確認条件
    /// </summary>
    public class PlacedCornerCount : DefaultCondition
    {
        /// <summary>
        /// Whose corners to count, expressed relative to the skill owner. UNKNOWN makes CanInvoke
        /// fail.
        /// </summary>
        [JsonProperty]
        protected readonly SkillTarget _target_cond;
        /// <summary>
        /// Corner count to compare against. It defaults to 0.
        /// </summary>
        [JsonProperty]
        private readonly int _absl_cond;
        [JsonProperty]
        private readonly string _compare;

        public SkillTarget TargetCond
        {
            get { return _target_cond; }
        }

        public string Compare
        {
            get { return _compare; }
        }

        public PlacedCornerCount(JSONNode param)
        {
            var pp = param["param"];
            var vv = param["var"];
            // target_cond is read from var only, while absl_cond below is looked up in param first
            // and then in var.
            _target_cond = vv["target_cond"] != null ? ToEnum<SkillTarget>(vv["target_cond"]) : SkillTarget.UNKNOWN;
            _absl_cond = pp != null && pp["absl_cond"] != null ?
                            (int)BattleUtils.ResolveParamAbsolute(pp["absl_cond"].AsFloat) :
                        vv != null && vv["absl_cond"] != null ?
                            (int)BattleUtils.ResolveParamAbsolute(vv["absl_cond"].AsFloat) :
                        0;
            // Without a compare key the condition tests for equality.
            _compare = vv["compare"] != null ? vv["compare"].Value : "==";
        }

        [JsonConstructor]
        public PlacedCornerCount(SkillTarget target_cond, int absl_cond, string compare)
        {
            _target_cond = target_cond;
            _absl_cond = absl_cond;
            _compare = compare;
        }

        /// <summary>
        /// コンディションをパスしているか判定する
        /// </summary>
        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // Fails early with a warning, because no region could be chosen.
            if (_target_cond == SkillTarget.UNKNOWN)
            {
                UnityEngine.Debug.LogWarning("unknown target. check parameter has 'target : self | enemy'");
                return false;
            }

            var turnside = mVisitor.TurnRegion;
            var targetside = _target_cond;
            // When the skill belongs to the side not taking the turn, SELF and ENEMY are swapped
            // so they stay relative to the skill's owner. For example, an opponent's skill with
            // SELF during the player's turn becomes ENEMY, which maps to the region opposite the
            // turn side. Any other target value becomes BOTH in that case.
            if (skill.Region != turnside)
            {
                switch (_target_cond)
                {
                    case SkillTarget.SELF: targetside = SkillTarget.ENEMY; break;
                    case SkillTarget.ENEMY: targetside = SkillTarget.SELF; break;
                    default: targetside = SkillTarget.BOTH; break;
                }
            }

            // SELF maps to the turn side, ENEMY to the opposite side, and anything else to
            // Region.BOTH.
            Region targetRegion =
                targetside == SkillTarget.SELF ? turnside :
                targetside == SkillTarget.ENEMY ? BattleUtils.InvertRegion(turnside) :
                Region.BOTH;

            // Corners are counted from the FilledCell_BeforePutPiece snapshot rather than the live
            // board. Empty cells are excluded, and BOTH counts corners of either region.
            int count = mVisitor.FilledCell_BeforePutPiece.Count(cell => !cell.IsEmpty && cell.IsCorner
                && (targetRegion == Region.BOTH || cell.Region == targetRegion)
                );

            bool result;
            // Unknown operators fall back to equality. For example, count 2 with "<=" and
            // absl_cond 3 passes.
            switch (_compare)
            {
                case ">=":
                    result = count >= _absl_cond;
                    break;
                case "<=":
                    result = count <= _absl_cond;
                    break;
                case "==":
                default:
                    result = count == _absl_cond;
                    break;
            }

            // The count is computed before the base check, but the result is still ANDed with it
            // unless the call comes from a group.
            return (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement))
                && result;
        }

        public override int GetHashCode()
        {
            // _compare is left out of the hash. Conditions that differ only in the operator share
            // a hash but are still unequal under Equals.
            int v = 23;
            v *= 37 + (int)_target_cond;
            v *= 37 + _absl_cond;
            return v;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) { return false; }
            var other = obj as PlacedCornerCount;
            if (other == null) { return false; }
            return other._target_cond == _target_cond && other._absl_cond == _absl_cond && other._compare == _compare;
        }
    }


    /// <summary>
    /// 場にあるカードの種族が狙うカードの種族の時のコンディション
    /// _tribeで指定された種族だったらコンディションをパスできる
    /// </summary>
    public class HasTribe : DefaultCondition
    {
        /// <summary>
        /// Tribe to search for. Tribe.ALL accepts any card.
        /// </summary>
        [JsonProperty]
        protected readonly Tribe _tribe;
        /// <summary>
        /// SELF searches the turn side; any other value searches the opposite side. UNKNOWN makes
        /// CanInvoke fail.
        /// </summary>
        [JsonProperty]
        protected readonly SkillTarget _target;
        /// <summary>
        /// BACKSTAGE searches the backstage entries; every other range searches board cells.
        /// </summary>
        [JsonProperty]
        protected readonly SkillRange _range;

        /// <summary>
        /// SkillRange.BACKSTAGE の時は無視される
        /// </summary>
        [JsonProperty]
        protected readonly CountPhaseType _count_phase_cond;


        public HasTribe(JSONNode param)
        {
            var vv = param["var"];
            if (vv != null)
            {
                // Key precedence is tribe_cond2, then tribe_cond, then tribe. For example, var
                // holding both tribe_cond and tribe uses tribe_cond.
                var xx = vv["tribe_cond2"] != null ? vv["tribe_cond2"] : vv["tribe_cond"] != null ? vv["tribe_cond"] : vv["tribe"] != null ? vv["tribe"] : null;
                _tribe = xx != null ? ToEnum<Tribe>(xx) : Tribe.ALL;

                // The target uses the same three-level precedence and defaults to UNKNOWN.
                var yy = vv["target_cond2"] != null ? vv["target_cond2"] : vv["target_cond"] != null ? vv["target_cond"] : vv["target"] != null ? vv["target"] : null;
                _target = yy != null ? ToEnum<SkillTarget>(yy) : SkillTarget.UNKNOWN;

                // The range uses the same precedence and defaults to BOARD.
                var zz = vv["range_cond2"] != null ? vv["range_cond2"] : vv["range_cond"] != null ? vv["range_cond"] : vv["range"] != null ? vv["range"] : null;
                _range = zz != null ? ToEnum<SkillRange>(zz) : SkillRange.BOARD;

                var ww = vv["count_phase_cond"] != null ? vv["count_phase_cond"] : null;
                // Without count_phase_cond, with or without var, the phase is AFTER_FLIPPED.
                _count_phase_cond = ww != null ? ToEnum<CountPhaseType>(ww) : CountPhaseType.AFTER_FLIPPED;
            }
            else
            {
                // Without a var section, the defaults match those used when individual keys are
                // missing.
                _tribe = Tribe.ALL;
                _target = SkillTarget.UNKNOWN;
                _range = SkillRange.BOARD;
                _count_phase_cond = CountPhaseType.AFTER_FLIPPED;
            }

        }


        [JsonConstructor]
        public HasTribe(Tribe tribe, SkillTarget target, SkillRange range, CountPhaseType count_phase_cond)
        {
            _tribe = tribe;
            _target = target;
            _range = range;
            _count_phase_cond = count_phase_cond;
        }

        /// <summary>
        /// 指定したスキル範囲内にカードがあるかチェック
        /// SkillRange.BACKSTAGEの時は、 countPhase を無視する
        /// </summary>
        public virtual bool IsInRange(ModelVisitor mVisitor, RoutingVisitor visitor)
        {
            var turnside = mVisitor.TurnRegion;
            // The board region is chosen from the turn side, not from the skill's owner.
            var targetRegion = _target != SkillTarget.SELF ? BattleUtils.InvertRegion(turnside) : turnside;
            var result = false;
            switch (_range)
            {
                case SkillRange.BACKSTAGE:
                    // SELF reads the own deck's backstage and any other target reads the
                    // opponent's. Region and count phase play no part on this path.
                    IBackStage backstage = _target == SkillTarget.SELF ? mVisitor.Deck_self.BackStage : mVisitor.Deck_opponent.BackStage;
                    result = backstage.AllEntries.Any(card => _tribe == Tribe.ALL || card.Tribe == _tribe);
                    break;
                default:
                    // TURN_START reads the FilledCell_BeforePutPiece snapshot. Every other phase
                    // reads the routing visitor's live board, so cards flipped this move are
                    // included.
                    IEnumerable<ICell> cells = _count_phase_cond == CountPhaseType.TURN_START ?
                                                mVisitor.FilledCell_BeforePutPiece : visitor.Board.FilledCells;
                    // A cell counts only if it holds a card, lies in the target region, and
                    // matches the tribe (or the tribe is ALL).
                    int count = cells.Count(cell => cell.HasCard && cell.Region == targetRegion
                                && (_tribe == Tribe.ALL || cell.CardTribe == _tribe));

                    result = count > 0;
                    break;
            }
            return result;
        }

        /// <summary>
        /// コンディションをパスしているか判定する
        /// </summary>
        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // An unresolved target cannot choose a side, so the condition fails with a warning.
            if (_target == SkillTarget.UNKNOWN)
            {
                UnityEngine.Debug.LogWarning("unknown target. check parameter has 'target : self | enemy'");
                return false;
            }

            // IsInRange is virtual, so an override changes the range test while this ordering of
            // checks stays the same.
            return (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement))
                && IsInRange(mVisitor, visitor);
        }

        public override int GetHashCode()
        {
            // Only _tribe and _target feed the hash, while Equals also compares range and phase.
            // Equal instances still hash alike.
            int v = 23;
            v *= 37 + (int)_tribe;
            v *= 37 + (int)_target;
            return v;
        }

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) { return false; }
            var other = obj as HasTribe;
            if (other == null) { return false; }
            // All four configured fields must match, after the base comparison succeeds.
            return other._tribe == _tribe && other._target == _target && other._range == _range
                && other._count_phase_cond == _count_phase_cond;
        }
    }
}
