/*
 * Applies one enhance value, taken from the skill's own calc method, to every skill in allSkills,
 * then logs it as KPI unless running as a composite child.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Models;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// スキルパラ書換え
    /// </summary>
    public class SkillParamChanger : AbstractSkillEffect
    {
        public SkillParamChanger() : base(null) { }

        [Newtonsoft.Json.JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.PARAM_CHANGE; }
        }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, List<ISkill> allSkills, ICalcMethod method)
        {
            // The value is computed once, before the loop, so every target gets the same enhance;
            // for example, 1.5 is set on each of three skills. An empty allSkills still produces
            // the KPI entry.
            float dmg = skill.Method.Value(turnModel);
            allSkills.ForEach(targetSkill =>
            {
                turnModel.SetEnhance(targetSkill, dmg);
            });
            if (!turnModel.IsInvokedCompositeChild(skill)) turnModel.AddKPILog(skill, dmg);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            var e = obj as SkillParamChanger;
            return (e != null && e.Type == this.Type);
        }
    }
}
