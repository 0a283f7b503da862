/*
 * Adds protection aimed at the opponent for the skill, optionally queues the skill for lazy
 * removal, and logs a KPI entry unless the skill runs as a composite child.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// 先攻反撃プロテクション
    /// </summary>
    public class Protection : AbstractSkillEffect
    {
        public Protection() : base(null) { }

        [Newtonsoft.Json.JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.PROTECTION; }
        }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            turnModel.AddProtectionToOpponent(skill);
            // Only skills that carry a FlippedSelf condition are queued for lazy removal; for any
            // other skill nothing is queued here.
            if (SkillUtils.GetCondition<FlippedSelf>(skill) != null)
            {
                turnModel.RegisterAsLazyRemoving(skill);
            }
            if (!turnModel.IsInvokedCompositeChild(skill)) turnModel.AddKPILog(skill);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            var e = obj as Protection;
            return (e != null && e.Type == this.Type);
        }
    }
}
