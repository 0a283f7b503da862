/*
 * Closes a turn by retiring dead skills and restoring turn-end visuals. Exec replaces the 4C
 * invoke list with an empty one, marks every KillingSkills entry dead and runs the shared create
 * and register step. It then removes each dead skill from the state lists named in its definition,
 * from 4C and 3F, and from AllSkills, before TryToAvoidDamage and the penetrate registry update.
 * None of this runs when IsPassTraverse is true.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using UniLinq;

internal class TurnState_End : TurnState
{
    public TurnState_End() : base("END", "エンドポイント")
    {
    }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        if (mVisitor.IsPassTraverse == true) return;

        //最後
        stateMachine.GetState("4C").InvokingSkills = new List<ISkill>();

        KillingSkills.ForEach(skill => skill.IsDead = true);
        CreateSkillThenRegisterInvokeAndRemove(mVisitor, stateMachine);
        // deadSkills is a deferred query. The Select body and its cleanup run only when Except
        // enumerates it during the AllSkills reassignment below, not at this line.
        var deadSkills = stateMachine.AllSkills
            .Where(skill => skill.IsDead == true)
            .Select(skill =>
                {
                    var skillDef = skill.SkillDef;
                    // Each cleanup step has its own try/catch, so a failing step is logged and the
                    // remaining steps still run for this skill and the skills after it.
                    try
                    {
                        if (string.IsNullOrEmpty(skillDef.LifeTime_Begin) == false)
                        {
                            // CreatingSkill.Remove is given the skill definition, while the lists
                            // below remove the skill object itself.
                            stateMachine.GetState(skillDef.LifeTime_Begin).CreatingSkill.Remove(skillDef);
                        }
                    }
                    catch(System.Exception e)
                    {
                        Debug.LogError("failed cleanup dead skill from CreatingSkills.");
                        Debug.LogError(e);
                    }

                    try
                    {
                        if (skillDef.InvokeTiming != null && skillDef.InvokeTiming.Count > 0)
                        {
                            // A skill listed under several invoke timings is removed from the
                            // InvokingSkills of each of those states.
                            skillDef.InvokeTiming.ForEach(state =>
                                {
                                    var tm = stateMachine.GetState(state);
                                    tm.InvokingSkills.Remove(skill);
                                });
                        }
                    }
                    catch(System.Exception e)
                    {
                        Debug.LogError("failed cleanup dead skill from InvokingSkills.");
                        Debug.LogError(e);
                    }

                    try
                    {
                        if (string.IsNullOrEmpty(skillDef.LifeTime_End) == false)
                        {
                            stateMachine.GetState(skillDef.LifeTime_End).KillingSkills.Remove(skill);
                        }
                    }
                    catch(System.Exception e)
                    {
                        Debug.LogError("failed cleanup dead skill from KillingSkills.");
                        Debug.LogError(e);
                    }

                    try
                    {
                        stateMachine.GetState("4C").InvokingSkills.Remove(skill);
                    }
                    catch(System.Exception e)
                    {
                        Debug.LogError("failed cleanup dead skill from 4C.");
                        Debug.LogError(e);
                    }

                    try
                    {
                        if (stateMachine.GetState("3F").InvokingSkills.Contains(skill))
                        {
                            stateMachine.GetState("3F").InvokingSkills.Remove(skill);
                        }
                    }
                    catch(System.Exception e)
                    {
                        Debug.LogError("failed cleanup dead skill from 3F.");
                        Debug.LogError(e);
                    }

                    return skill;
                });

        // AllSkills becomes a new list without the skills whose IsDead is true.
        stateMachine.AllSkills = stateMachine.AllSkills.Except(deadSkills).ToList();

		// Damage avoidance and the penetrate registry update run only after the dead skills have
		// been pruned.
		mVisitor.TryToAvoidDamage();
        mVisitor.PenetrateRegistory.Update();
    }

    internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
    {
        // The two refresh methods are passed to Routine2.Lazy as method groups, so they are not
        // called while this sequence is built.
        return Routine2.Serial(
                BattlePresentation.RevertUIAndLight(pVisitor),
                Routine2.Lazy(BattlePresentation.RefreshKeepProtectionEffects),
                Routine2.Lazy(BattlePresentation.RefreshUndeadEffects)
                );
    }

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_End());
    }
}
