/*
 * Heals one side by the calc method's value multiplied by the skill's enhance total from the turn
 * model's EnhanceValues, and logs the same amount as KPI unless running as a composite child.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// 回復
    /// </summary>
    public class Heal : AbstractSkillEffect
    {
        public Heal() : base(null) { }
        [Newtonsoft.Json.JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.HEAL; }
        }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            var eh = turnModel.EnhanceValues.GetEnhanceTotal(skill);
            // For example, a value of 100 with an enhance total of 1.2 heals 120. No rounding
            // happens.
            var v = method.Value(turnModel) * eh;
            // A skill whose region equals the turn region heals its own side; any other skill
            // heals the opponent.
            if (skill.Region == turnModel.TurnRegion)
            {
                turnModel.HealToSelf(skill, v);
            }
            else
            {
                turnModel.HealToOpponent(skill, v);
            }
            if (!turnModel.IsInvokedCompositeChild(skill)) turnModel.AddKPILog(skill, v);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            var e = obj as Heal;
            return (e != null && e.Type == this.Type);
        }
    }
}
