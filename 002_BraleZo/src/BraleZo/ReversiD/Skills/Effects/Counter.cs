/*
 * Records counter damage against the own side and queues the skill for lazy removal each time it
 * fires. It then logs a KPI entry without an amount, unless the skill runs as a composite child.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// カウンター
    /// </summary>
    public class Counter : AbstractSkillEffect
    {
        public Counter() : base(null) { }

        [Newtonsoft.Json.JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.COUNTER; }
        }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // The damage comes from the skill's own Method, evaluated with no arguments, rather
            // than from the method argument passed to Invoke.
            turnModel.AddCounterDMGToSelf(skill, skill.Method.Value());
            turnModel.RegisterAsLazyRemoving(skill);
            if (!turnModel.IsInvokedCompositeChild(skill)) turnModel.AddKPILog(skill);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            var e = obj as Counter;
            return (e != null && e.Type == this.Type);
        }
    }
}
