/*
 * Sets the own side's maximum-HP expansion so that the total reaches the calc method's value. The
 * value is rounded and the current Self_TotalHP subtracted, giving the width passed to SetHpExpand
 * and logged as KPI.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// 最大HP増加
    /// </summary>
    public class ExpandHP : AbstractSkillEffect
    {
        public ExpandHP() : base(null) { }

        [Newtonsoft.Json.JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.EXPAND_HP; }
        }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            // The width is relative: a target of 1200 with a total of 1000 gives 200, and a target
            // below the current total gives a negative width.
            int wide = Mathf.RoundToInt(method.Value(turnModel)) - turnModel.Self_TotalHP;
            turnModel.SetHpExpand(skill, wide);
            if (!turnModel.IsInvokedCompositeChild(skill)) turnModel.AddKPILog(skill, wide);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            var e = obj as ExpandHP;
            return (e != null && e.Type == this.Type);
        }
    }
}
