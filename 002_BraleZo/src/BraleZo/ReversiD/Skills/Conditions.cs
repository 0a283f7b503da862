/*
 * Defines skill conditions, each answering CanInvoke from the skill's region, its prevented flag
 * and the visitor's current turn region. DefaultCondition passes on the owner's own turn,
 * OpponentTurn on the other side's turn and BothTurn on either, while TargetTurn picks among these
 * by a stored target; AlwaysSuccess and AlwaysFails return fixed answers. AndCondGroup and
 * OrCondGroup combine child conditions and call each child with calledAsGroupElement set to true.
 * DefaultCondition and its subclasses compare equal by concrete type.
 */
using System;
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Skills
{
    /// <summary>
    /// 常にtrueを返す。デバッグ用
    /// </summary>
    public class AlwaysSuccess : ISkillCondition
    {
        public AlwaysSuccess() { }

        public bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            return true;
        }
    }

    /// <summary>
    /// 常にfalseを返す。デバッグ用
    /// </summary>
    public class AlwaysFails : ISkillCondition
    {
        public AlwaysFails() { }

        public bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            return false;
        }
    }

    public class DefaultCondition : ISkillCondition
    {
        public DefaultCondition() { }

        public virtual bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // Passes only when the skill's side is taking the turn and the skill isn't prevented;
            // calledAsGroupElement is not consulted.
            return skill.Region == mVisitor.TurnRegion && !skill.IsPrevented;
        }

        protected static Region InvertRegion(Region region)
        {
            // Every region other than BLACK, including BOTH and UNKNOWN, maps to BLACK.
            return region == Region.BLACK ? Region.WHITE : Region.BLACK;
        }

        protected static T ToEnum<T>(SimpleJSON.JSONNode param)
        {
            // The JSON value is upper-cased before parsing, so "self" matches SELF; a name with no
            // matching member makes Enum.Parse throw.
            return (T)Enum.Parse(typeof(T), param.Value.ToUpper());
        }

        public override int GetHashCode()
        {
            // Hashing the concrete type name keeps the hash consistent with Equals, so equal
            // conditions share a hash.
            return this.GetType().FullName.GetHashCode();
        }

        /// <summary>
        /// Equal to any condition of the same concrete type; TargetTurn also compares its target.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var d = obj as DefaultCondition;
            // The exact type check stops a plain DefaultCondition from equaling an OpponentTurn,
            // and the reverse.
            if (d == null || d.GetType() != this.GetType())
            {
                return false;
            }
            return true;
        }
    }

    public class AndCondGroup : ISkillCondition
    {
        /// <summary>
        /// Json.NET serializes this private field because of JsonProperty.
        /// </summary>
        [JsonProperty]
        readonly ISkillCondition[] _conds;

        [JsonConstructor]
        public AndCondGroup(params ISkillCondition[] conds)
        {
            // The array is stored as given; a call with no arguments yields an empty array.
            _conds = conds;
        }

        public ISkillCondition[] GetConds()
        {
            return _conds;
        }

        [JsonIgnore]
        public ISkillCondition[] Children { get { return _conds; } }

        public virtual bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // All stops at the first child that fails, so later children are not evaluated; an
            // empty group passes.
            return _conds.All(cond => cond.CanInvoke(skill, mVisitor, visitor, true));
        }

        public override string ToString()
        {
            var tmp = "AndCondGroup\n";
            if (_conds != null)
            {
                _conds.ToList().ForEach(cond =>
                {
                    // Each child appears through its own ToString, indented by two spaces.
                    tmp += "  " + cond + "\n";
                });
            }
            return tmp;
        }
    }

    public class OrCondGroup : ISkillCondition
    {
        [JsonProperty]
        readonly ISkillCondition[] _conds;

        [JsonConstructor]
        public OrCondGroup(params ISkillCondition[] conds)
        {
            _conds = conds;
        }

        public ISkillCondition[] GetConds()
        {
            return _conds;
        }

        public virtual bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // Any stops at the first child that passes; an empty group fails.
            return _conds.Any(cond => cond.CanInvoke(skill, mVisitor, visitor, true));
        }

        public override string ToString()
        {
            var tmp = "OrCondGroup\n";
            if (_conds != null)
            {
                _conds.ToList().ForEach(cond =>
                {
                    tmp += "  " + cond + "\n";
                });
            }
            return tmp;
        }
    }

    public class OpponentTurn : DefaultCondition
    {
        public OpponentTurn() { }

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // Passes when the skill belongs to the side not taking the turn; with BLACK to move, a
            // WHITE skill qualifies.
            return skill.Region == InvertRegion(mVisitor.TurnRegion)
                   && !skill.IsPrevented;
        }
    }

    public class BothTurn : DefaultCondition
    {
        public BothTurn() { }

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // The turn side is ignored and only the prevented flag matters.
            return !skill.IsPrevented;
        }
    }

    public class TargetTurn : DefaultCondition
    {
        [JsonProperty]
        SkillTarget _target;

        public TargetTurn(SimpleJSON.JSONNode param)
        {
            _target = SkillParamParser.Parse("turn_cond", param, SkillTarget.BOTH);
        }

        [JsonConstructor]
        public TargetTurn(SkillTarget target)
        {
            _target = target;
        }

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            // BOTH passes on every turn, while SELF and ENEMY apply the DefaultCondition and
            // OpponentTurn region tests without checking IsPrevented.
            return (_target == SkillTarget.BOTH)
                || ((_target == SkillTarget.SELF) && skill.Region == mVisitor.TurnRegion)
                || ((_target == SkillTarget.ENEMY) && skill.Region == InvertRegion(mVisitor.TurnRegion));
        }


        public Region GetTargetRegion(Region skillRegion)
        {
            // SELF keeps the owner's region, ENEMY inverts it, BOTH gives Region.BOTH and any
            // other target gives UNKNOWN.
            return _target == SkillTarget.SELF ? skillRegion
                 : _target == SkillTarget.ENEMY ? BattleUtils.InvertRegion(skillRegion)
                 : _target == SkillTarget.BOTH ? Region.BOTH : Region.UNKNOWN;
        }

        public override bool Equals(object obj)
        {
            // The cast cannot fail, because base.Equals has already required obj to be a
            // TargetTurn.
            return base.Equals(obj) && ((TargetTurn)obj)._target == _target;
        }

        public override int GetHashCode()
        {
            // Mixing the target into the type hash lets TargetTurns with different targets hash
            // differently.
            return base.GetHashCode() ^ _target.GetHashCode();
        }
    }
}
