/*
 * Drains HP from the opponent. The calc method's value times Bonus is rounded to an int and passed
 * to DrainToOpponent. The KPI log records double that amount; for example, a value of 40 with
 * Bonus 1.5 rounds to 60 and logs 120.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// ドレイン
    /// </summary>
    public class Drain : AbstractSkillEffect
    {
        public Drain() : base(null) { }
        [Newtonsoft.Json.JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.DRAIN; }
        }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // Mathf.RoundToInt rounds halves to the even integer, so 2.5 becomes 2 and 3.5 becomes
            // 4.
            int damageSummary = Mathf.RoundToInt(method.Value(turnModel) * this.Bonus);
            turnModel.DrainToOpponent(skill, damageSummary);
            if (!turnModel.IsInvokedCompositeChild(skill)) turnModel.AddKPILog(skill, damageSummary * 2);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            var e = obj as Drain;
            return (e != null && e.Type == this.Type);
        }
    }
}
