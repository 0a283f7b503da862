/*
 * Deals direct damage to the opponent. The calc method's value is passed unchanged to
 * AddDMGToOpponent and logged as KPI with the same amount, unless the skill runs as a composite
 * child.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Models;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// ダメージ
    /// </summary>
    public class Burn : AbstractSkillEffect
    {
        public Burn() : base(null) { }

        [Newtonsoft.Json.JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.DAMAGE; }
        }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // Unlike Drain or Poison, no Bonus or enhance multiplier is applied, and the value
            // stays a float.
            float dmg = method.Value(turnModel);
            turnModel.AddDMGToOpponent(skill, dmg);
            if (!turnModel.IsInvokedCompositeChild(skill)) turnModel.AddKPILog(skill, dmg);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            var e = obj as Burn;
            return (e != null && e.Type == this.Type);
        }
    }
}
