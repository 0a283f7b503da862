/*
 * Deals poison damage to the opponent. The calc method's value times the enhance total from
 * EnhanceValues is passed to PoisonToOpponent and logged as KPI with the same amount, unless
 * running as a composite child.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// ポイズンドミサイル
    /// </summary>
    public class Poison : AbstractSkillEffect
    {
        public Poison() : base(null) { }

        [Newtonsoft.Json.JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.POISON; }
        }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // Unlike Drain, the multiplier is the enhance total rather than Bonus and nothing is
            // rounded; for example, 50 with a total of 1.1 gives 55.0.
            var eh = turnModel.EnhanceValues.GetEnhanceTotal(skill);
            var dmg = method.Value(turnModel) * eh;
            turnModel.PoisonToOpponent(skill, dmg);
            if (!turnModel.IsInvokedCompositeChild(skill)) turnModel.AddKPILog(skill, dmg);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            var e = obj as Poison;
            return (e != null && e.Type == this.Type);
        }
    }
}
