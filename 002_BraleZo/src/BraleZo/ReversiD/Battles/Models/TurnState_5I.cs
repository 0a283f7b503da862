/*
 * Picks the turn region's live invoking skills that can start now, were invoked this turn, or
 * belong to an invoked composite, and stores them in the routing visitor's Invoked_5I list. Exec
 * sorts that list into invocation order and registers a revived clone of each skill with state 2M.
 * It then either swaps a lifetime-clock keep skill's start condition for a DefaultCondition or
 * retires a primary skill. Presentation reads the same list, so HasToBeExec must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    class TurnState_5I : TurnState
    {
        public TurnState_5I() : base("5I", "呪いスキル")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec (RoutingVisitor visitor, ModelVisitor mVisitor) {
            // A skill must be alive and in the turn region, then pass any one of four tests; &&
            // binds tighter than ||, so only the summoned and keep tests also need CanStart.
            visitor.Invoked_5I = InvokingSkills
                .Where(skill => !skill.IsDead && skill.Region == mVisitor.TurnRegion)
                .Where(skill => skill.IsSummonedSkill && skill.CanStart(mVisitor, visitor) ||
                                skill.IsKeep && skill.CanStart(mVisitor, visitor) ||
                                visitor.Invoked_AllSkills.Contains(skill) ||
                                mVisitor.IsInvokedCompositeChild(skill)
                ).ToList();
            
            // An empty list skips this state.
            return visitor.Invoked_5I.Count > 0;
        }

        internal override void Exec (RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine) {
            // The clones are handed to state 2M rather than acted on here.
            TurnState state2M = stateMachine.GetState ("2M");
            visitor.SortAsInvokedOrder (visitor.Invoked_5I);

            visitor.Invoked_5I.ForEach (skill => {
                // Always
                ISkill clonedSkill = skill.Clone ();
                // The clone is revived so 2M receives a live skill even if the source was already
                // marked dead.
                clonedSkill.IsDead = false;
                state2M.RegisterInvokingSkill (clonedSkill, false);
                // Action
                if (skill.IsKeep) {
                    if (skill.IsLifeTimeClockSkill()) {
                        // The type name is compared; if the start condition is already a
                        // DefaultCondition the skill is left alone, and return leaves only this
                        // lambda, so the loop goes on with the next skill.
                        if (skill.Condition_Start.GetType().Name == "DefaultCondition") {
                            return;
                        }
                        skill.OverrideCondition_Start(new DefaultCondition());
                    }
                } else if (skill.IsPrimary) {
                    // Remove exhausted (ST is the end) PR
                    skill.IsDead = true;
                    // This changes InvokingSkills, not the Invoked_5I list being iterated, which
                    // HasToBeExec built as a separate list with ToList.
                    InvokingSkills.Remove(skill);
                }
            });
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor,
                                                   PresentationVisitor pVisitor,TurnStateMachine stateMachine) {
            
            // Only lifetime clock skills other than the skill just placed get a display; each runs
            // show, a 0.1 second wait, hide and destroy in order, and the displays for different
            // skills run in parallel.
            return Routine2.Parallel (
                visitor.Invoked_5I.Where (skill => modelVisitor.PlacedSkill != skill).Where(skill => SkillUtils.GetClockSkillType(skill.SkillDef) == ClockViewType.LIFETIME)
                        .Select (skill => {
                                 SkillDisplay skillDisplay = SkillDisplayPresentation.CreateSkillDisplay(SkillDisplayType.NO_VALUE, skill, modelVisitor) as SkillDisplay;

                                 // The display is cast with as, so a null or a non-SkillDisplay
                                 // result yields an empty routine for that skill.
                                 if (skillDisplay == null) {
                                     return Routine2.Empty ();
                                 }
                                 ((pumpkin.display.DisplayObject) skillDisplay).AddToDisplayList (true, Layer.OVERLAY);
                                 return Routine2.Parallel (
                            Routine2.Serial (skillDisplay.Show(), Routine2.Wait (0.1f), skillDisplay.Hide(), Routine2.Func (skillDisplay.Destroy) )
                        );
                             }).Cast<IEnumerator>()
            );
        }

        public override TurnState Clone() {
            return CloneInternal(new TurnState_5I());
        }
    }
}
