/*
 * Runs summon skills and plays their summon presentation. HasToBeExec selects skills from
 * InvokingSkills that are kept or already invoked, and that pass CanInvoke. Exec resets
 * ModelVisitor.SummonInfos and invokes the selected skills in invoked order. Primary skills that
 * are not kept are marked dead, and each created primary skill is added to the invoked set.
 * Presentation reads the SummonInfos gathered by Exec and plays them grouped by summoner. In clock
 * bomb presentations it also plays a summon effect for any selected skill that produced no summon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Models
{
    internal class TurnState_5H : TurnState
    {
        public TurnState_5H() : base("5H", "召喚スキル")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // Kept skills qualify even if they were not invoked earlier in this turn.
            visitor.Invoked_5H = InvokingSkills.Where(s => s.IsKeep || visitor.Invoked_AllSkills.Contains(s)).Where(s => s.CanInvoke(mVisitor, visitor)).ToList();
            return visitor.Invoked_5H.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            visitor.SortAsInvokedOrder(visitor.Invoked_5H);

            // SummonInfos is replaced with an empty list before any skill is invoked, so entries
            // from an earlier run are not carried into this one.
            mVisitor.SummonInfos = new List<SummonInfo>();

            visitor.Invoked_5H.ForEach(skill =>
            {
                skill.Invoke(skill, mVisitor, stateMachine);
                // Only primary skills that are not kept are spent. Kept summoners stay alive for
                // later turns.
                if (skill.IsPrimary && !skill.IsKeep)
                {
                    skill.IsDead = true;
                }
            });

            // Adding each summoned primary skill to Invoked_AllSkills lets later steps that filter
            // on that set, such as 5F, treat it as invoked.
            mVisitor.SummonInfos.ForEach(info => visitor.Invoked_AllSkills.Add(info.CreatedSkill_Primary));
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // One counter is shared by every summon presentation so that WaitSummonPresentation
            // can wait for all of them.
            var count = new SummonPresentationCount();
            // The summon block finishes before the clock bomb block starts. IsSummoning stays true
            // from the first group until every counted summon has finished.
            return Routine2.Serial(
                (modelVisitor.SummonInfos == null || modelVisitor.SummonInfos.Count <= 0)
                    ? Routine2.Empty()
                    : Routine2.Serial(
                        Routine2.Func(()=> pVisitor.IsSummoning = true),
                        Routine2.Serial(modelVisitor.SummonInfos.GroupBy(info => info.SummonerSkill).Select(group =>
                        {
                            var skill = group.Key;
                            var isKeep = skill.IsKeep;
                            var isMultiple = group.Count() > 1;
                            return Routine2.Parallel(
                                Routine2.Parallel(group.Select(info => SummonPresentation.Presentation(info, modelVisitor, isMultiple, count))),
                                isKeep
                                    ? Routine2.Parallel(
                                        StatusIconPresentation.FlashStatusIcon(skill, modelVisitor.IsPlayersTurn),
                                        ShowSummonerSkillName(skill, modelVisitor)
                                    )
                                    : Routine2.Empty()
                            );
                        })),
                        count.WaitSummonPresentation(),//召喚演出中のフラグ管理
                        Routine2.Func(()=> pVisitor.IsSummoning = false)
                    ),
                pVisitor is ClockBombPresentationVisitor// クロックボムの場合のみラインマークを召喚させる
                    ? Routine2.Parallel(visitor.Invoked_5H.Select(skill =>
                    {
                        // Skills that already appear as a summoner in SummonInfos get no extra
                        // clock bomb effect.
                        return (modelVisitor.SummonInfos != null && modelVisitor.SummonInfos.Any(info => info.SummonerSkill.UqId == skill.UqId))
                                ? Routine2.Empty()
                                : SummonPresentation.ClockBombSummonEffect(skill.Location, modelVisitor, skill);
                    }))
                    : Routine2.Empty()
            );
        }

        /// <summary>
        /// Shows the summoner's skill name briefly on the overlay layer. It returns an empty
        /// routine when the skill is the one just placed, or when no SkillDisplay can be created.
        /// </summary>
        private static Routine2 ShowSummonerSkillName(ISkill skill, ModelVisitor mVisitor)
        {
            if (mVisitor.PlacedSkill == skill)
            {
                // 配置展開のエフェクトが登場しているだけなので
                // スキル名は「召喚」しない
                return Routine2.Empty();
            }

            var sd = SkillDisplayPresentation.CreateSkillDisplay(SkillDisplayType.NO_VALUE, skill, mVisitor) as SkillDisplay;
            if (sd == null)
            {
                return Routine2.Empty();
            }

            // The display is added to the overlay as soon as this method is called, before the
            // returned routine runs.
            UniSWFUtils.AddToDisplayList(sd, true, Layer.OVERLAY);
            return Routine2.Parallel(
                Routine2.Serial(
                    sd.Show(),
                    Routine2.Wait(0.1f),
                    sd.Hide(),
                    Routine2.Func(sd.Destroy)
                )
            );
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_5H());
        }
    }
}
