/*
 * Closes a turn (state "END"). Exec kills the skills that expire here, generates the skills due
 * now, and removes every dead skill from the creating, invoking and killing lists of the states it
 * touches and from AllSkills. It then updates the damage, penetration, confusion and curse
 * records. Presentation restores the UI and lighting and refreshes the ongoing effects and status
 * icons.
 */
using System.Collections;
using System.Linq;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    class TurnState_End : TurnState
    {
        public TurnState_End() : base("END", "エンドポイント")
        {
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // The 4C invoking list is cleared before the pass check, so this also happens on a
            // pass traverse but not during a clock-bomb traverse.
            if (!mVisitor.IsClockBombTraverse)
                stateMachine.GetState("4C").InvokingSkills.Clear();

            if (mVisitor.IsPassTraverse) return;

            // The steps below run only on a non-pass traverse.
            mVisitor.UpdateProtectionCounterValue();
            //生き残っていたスキルを殺す
            KillingSkills.ForEach(skill => { skill.IsDead = true; });

            // 生き残りのカウンターがあるか確認する。
            SkillUtils.KillSeparatedCounter(stateMachine);

            // 生成スキルの起動スキルを生成し登録削除する。
            this.CreateSkillThenRegisterInvokeAndRemove(mVisitor, stateMachine);

            // Each dead skill is removed from the state lists named below, and each removal sits
            // in its own try so one failure is logged without stopping the rest.
            var deadSkills =
                stateMachine.AllSkills
                    .Where(skill => skill.IsDead)
                    .Select(skill =>
                    {
                        var def = skill.SkillDef;

                        // 生成消滅時
                        try
                        {
                            var destroyed = def.LifeTime_Begin;
                            // The skill's definition is dropped from the creating list of the
                            // state named in LifeTime_Begin, so that state does not generate it
                            // again.
                            if (!string.IsNullOrEmpty(destroyed))
                                stateMachine.GetState(destroyed).CreatingSkill.Remove(def);
                        }
                        catch (System.Exception ex)
                        {
                            Debug.LogError("failed cleanup dead skill from CreatingSkills.");
                            Debug.LogError(ex);
                        }

                        // 発動設定タイミング解除
                        try
                        {
                            if (def.IsComposite)
                            {
                                // A composite skill is removed from 4C when it is primary and from
                                // 4E otherwise, and other skills are removed from every state in
                                // InvokeTiming.
                                var stateId = def.IsPrimary
                                    ? "4C"
                                    : "4E";
                                TurnState state = stateMachine.GetState(stateId);
                                if (state.InvokingSkills != null && state.InvokingSkills.Contains(skill))
                                {
                                    state.InvokingSkills.Remove(skill);
                                }
                            }
                            else if (def.InvokeTiming != null && def.InvokeTiming.Count > 0)
                            {
                                def.InvokeTiming
                                    .ForEach(state =>
                                    {
                                        TurnState s = stateMachine.GetState(state);
                                        s.InvokingSkills.Remove(skill);
                                    });
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Debug.LogError("failed cleanup dead skill from InvokingSkills.");
                            Debug.LogError(ex);
                        }

                        try
                        {
                            // A composite skill is removed from this state's own killing list, and
                            // other skills from the list of the state named in LifeTime_End.
                            if (def.IsComposite)
                            {
                                if (KillingSkills != null && KillingSkills.Contains(skill))
                                {
                                    KillingSkills.Remove(skill);
                                }
                            }
                            else if (!string.IsNullOrEmpty(def.LifeTime_End))
                            {
                                stateMachine.GetState(def.LifeTime_End).KillingSkills.Remove(skill);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Debug.LogError("failed cleanup dead skill from KillingSkills.");
                            Debug.LogError(ex);
                        }

                        try
                        {
                            // The dead skill is also removed from 4C and 3F, in case it was put
                            // there without being listed in its definition.
                            stateMachine.GetState("4C").InvokingSkills.Remove(skill);
                        }
                        catch(System.Exception ex)
                        {
                            Debug.LogError("failed cleanup dead skill from 4C.");
                            Debug.LogError(ex);
                        }

                        try
                        {
                            if (stateMachine.GetState("3F").InvokingSkills.Contains(skill))
                            {
                                stateMachine.GetState("3F").InvokingSkills.Remove(skill);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Debug.LogError("failed cleanup dead skill from 3F.");
                            Debug.LogError(ex);
                        }

                        return skill;
                    }).ToList();

            // ToList above runs all the cleanup exactly once, and then AllSkills is rebuilt
            // without the dead skills.
            stateMachine.AllSkills = stateMachine.AllSkills.Except(deadSkills).ToList();

            mVisitor.TryToAvoidDamage();
            mVisitor.PenetrateRegistory.Update();
            mVisitor.ConfusionRegistry.Reset();

            // 呪いの消去
            SkillUtils.RemoveCurse(mVisitor.Card.UqId, stateMachine, mVisitor.IsSimulation);
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // The steps run in order, and the clock-bomb list is read and forgotten as soon as
            // Presentation is called, not when its step runs.
            return Routine2.Serial(
                BattlePresentation.RevertUIAndLight(pVisitor),
                Routine2.Lazy(BattlePresentation.RefreshKeepProtectionEffects),
                Routine2.Lazy(BattlePresentation.RefreshUndeadEffects),
                StatusIconPresentation.RemoveStatusIcons(PresentationVisitor.GetInvokedClockBomBuff_ThenForget()));
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_End());
        }
    }
}
