/*
 * Cancels other skills for the current turn. The calc method picks the affected skills out of
 * allSkills, and each picked skill is marked according to the flags of its FetchSkills filter. The
 * picked skills are appended to the turn model's InvokedAvoidSkills list, which is created on
 * first use. A KPI entry is logged unless the skill runs as a composite child. The method must be
 * a FetchSkills; any other ICalcMethod is logged as an error and nothing is marked.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Skills.Effects
{
    /// <summary>
    /// アボイド
    /// </summary>
    public class Avoid : AbstractSkillEffect
    {
        public Avoid() : base(null) { }

        [Newtonsoft.Json.JsonIgnore]
        public override SkillType Type
        {
            get { return SkillType.AVOID; }
        }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, List<ISkill> allSkills, ICalcMethod method)
        {
            // The list is created before any early return, so the Concat at the end always has a
            // list to extend.
            if (turnModel.InvokedAvoidSkills == null)
                turnModel.InvokedAvoidSkills = new List<ISkill>();

            List<ISkill> avoided = method.Value(turnModel, skill, allSkills);
            if (avoided == null || avoided.Count == 0)
            {
                Debug.Log("maybe Aboid effect's failed");
                return;
            }
            FetchSkills fetch = method as FetchSkills;
            if (fetch == null)
            {
                Debug.LogError(string.Format("has no {0}.\n{1}", "FetchSkills", skill));
                return;
            }

            var sfr = fetch.SkillFilter;
            avoided.ForEach(s =>
            {
                if (sfr.IsCombo || sfr.IsSkill)
                {
                    // Combo and skill targets are prevented, and the argument is true only when
                    // the avoiding skill is not kept.
                    s.Privent(!skill.IsKeep);
                }
                // IsDead is overwritten for every picked skill. It is true for a poison or trap
                // filter and false otherwise, even if it was true before.
                s.IsDead = (sfr.IsPoison || sfr.IsTrap);

                if (s.IsTrap)
                {
                    turnModel.TrapComboStatusManager.AvoidTrap(s);
                }
            });
            // Concat builds a new list, so skills picked earlier stay in it and duplicates are not
            // removed.
            turnModel.InvokedAvoidSkills = turnModel.InvokedAvoidSkills.Concat(avoided).ToList();
            if (!turnModel.IsInvokedCompositeChild(skill)) turnModel.AddKPILog(skill);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj)) return false;

            var e = obj as Avoid;
            return (e != null && e.Type == this.Type);
        }
    }
}
