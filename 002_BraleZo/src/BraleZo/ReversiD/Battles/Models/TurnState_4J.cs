/*
 * Plays the step in which skills void combo skills, poison or traps. HasToBeExec picks the
 * invoking skills that can invoke and are not prevented, and stores them in visitor.Invoked_4J.
 * The step runs only while the player's own HP is above zero. Exec and Presentation read that
 * stored list, so HasToBeExec must run first. Presentation plays one avoid animation per entry in
 * mVisitor.InvokedAvoidSkills for each stored skill. The animation kind comes from the skill's
 * FetchSkills filter.
 */
namespace BraleZo.ReversiD.Battles.Models
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Common;
    using Presentations;
    using Skills;
    using UnityEngine;
    using Utils;

    internal class TurnState_4J : TurnState
    {
        public TurnState_4J() : base("4J", "無効(コンボスキル・毒・罠)")
        {
            IsConditional = true;
        }

        /// <summary>
        /// The list is rebuilt and stored on every call, even when the method returns false. For
        /// example, with three invoking skills where one cannot invoke and one is prevented, the
        /// list holds one skill: this returns true at HP 5 and false at HP 0.
        /// </summary>
        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            visitor.Invoked_4J = InvokingSkills
                .Where(skill => skill.CanInvoke(mVisitor, visitor))
                .Where(skill => !skill.IsPrevented)
                .ToList();
            return mVisitor.Self_CurrentHP > 0 && visitor.Invoked_4J.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // Each skill is passed to its own Invoke as the first argument, together with every
            // skill the state machine holds.
            visitor.Invoked_4J.ForEach(skill => skill.Invoke(skill, mVisitor, stateMachine, stateMachine.AllSkills));
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor,
            ModelVisitor mVisitor,
            PresentationVisitor pVisitor,
            TurnStateMachine stateMachine)
        {
            // Each stored skill gets one routine, and all of them run in parallel.
            return Routine2.Parallel(visitor.Invoked_4J.Select(skill => AvoidPresentation(mVisitor, pVisitor, skill))
                .Cast<IEnumerator>());
        }

        IEnumerator AvoidPresentation(ModelVisitor mVisitor, PresentationVisitor pVisitor, ISkill skill)
        {
            // A skill whose method is not FetchSkills logs an error and yields an empty routine,
            // so the other skills' animations still play.
            var method = skill.Method as FetchSkills;
            if (method == null)
            {
                Debug.LogError($"has no FetchSkills.\n{mVisitor.PlacedSkill}");
                return Routine2.Empty();
            }

            var skillFilter = method.SkillFilter;
            return SkillToAvoidPresentation(mVisitor, pVisitor, skillFilter);
        }

        IEnumerator SkillToAvoidPresentation(ModelVisitor mVisitor,
            PresentationVisitor pVisitor,
            SkillFilter skillFilter)
        {
            // Every stored skill walks the whole InvokedAvoidSkills list. With two stored skills
            // and three avoid entries, six routines run.
            return Routine2.Parallel(mVisitor.InvokedAvoidSkills
                .Select(avoid =>
                {
                    // The flags are checked in order, so a filter marked both combo and poison
                    // plays only the combo animation.
                    if (skillFilter.IsCombo) return BattlePresentation.AvoidComboSkill(mVisitor, pVisitor, avoid);

                    if (skillFilter.IsPoison) return BattlePresentation.AvoidPoisonSkill(mVisitor, pVisitor, avoid);

                    if (skillFilter.IsTrap) return BattlePresentation.AvoidTrap(mVisitor, pVisitor, avoid);

                    Debug.LogError($"skillFilter match any skill type.\n{avoid}");

                    return Routine2.Empty();
                }));
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_4J());
        }
    }
}
