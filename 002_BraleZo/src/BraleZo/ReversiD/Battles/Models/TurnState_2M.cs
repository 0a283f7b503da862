/*
 * Runs conditional curse skills. HasToBeExec collects the live, invokable skills into Invoked_2M.
 * As a side effect, it kills and removes curses that target the current turn region and have a
 * calculation method but were not collected. Exec invokes the collected skills and drops the
 * invoked ones that have a calculation method, marking them dead. Presentation removes the status
 * icons of invoked skills that are not kept.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Skills.Effects;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>条件付きスキルの発動と削除 2Hで実行されたものでなければ不発で死。</summary>
    class TurnState_2M : TurnState
    {
        public TurnState_2M() : base("2M", "呪いスキル実行")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // Gimmick turns skip the state before Invoked_2M is rebuilt.
            if (mVisitor.IsGimmickTurn)
            {
                return false;
            }

            // visitor.Invoked_2M は2Mの名残で、
            // 条件付きで発動する通常スキル・2Hで混乱したスキルは双方ここに来る
            visitor.Invoked_2M = InvokingSkills.Where(skill => !skill.IsDead && skill.CanInvoke(mVisitor, visitor)).ToList();


            // 呪いスキルは強制発火タイミングか自分の盤面で発動するため、非発動条件を満たす物だけを削除
            List<ISkill> deadSkill = InvokingSkills.Where(skill =>
            {
                // 対象盤面考慮
                var targetTurn = SkillUtils.GetCondition<TargetTurn>(skill);
                // A curse can only misfire on the region its TargetTurn condition resolves to;
                // curses aimed at the other region stay alive.
                var targetRegion = targetTurn.GetTargetRegion(skill.Region);
                if (mVisitor.TurnRegion != targetRegion)
                {
                    return false;
                }

                // 2mで条件を満たし、数値を計算できるかを返す
                if (Curse.HasAvailableCalcMethod(skill) == false)
                {
                    // A curse without an available calculation method is never treated as a
                    // misfire here.
                    return false;
                }

                // 警告：ここでThisAndBack以外の呪いスキルが割り込んできたらバグる
                return visitor.Invoked_2M.Any(s => s.UqId == skill.UqId && s.IsPrimary == skill.IsPrimary) == false;
            }).ToList();

            deadSkill.ForEach(skill =>
            {
                if (mVisitor.IsSimulation == false)
                {
                    UnityEngine.Debug.Log(string.Format("[Skill] {0}<{1}>は不発だったので死んだ {2}", skill.Id, skill.UqId, skill.Condition));
                }

                // 3EのLongAreaスキルなど、1つの呪いスキルが複数回条件判定に抵触するので、この処理は必要。
                skill.IsDead = true;
                // Removing from InvokingSkills is safe inside this loop because deadSkill is a
                // separate list built with ToList.
                InvokingSkills.Remove(skill);
            });

            return visitor.Invoked_2M.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            visitor.Invoked_2M.ForEach(skill =>
            {
                skill.Invoke(skill, mVisitor, stateMachine);
            });

            // 発動した呪いスキルは死亡させて取り除く
            InvokingSkills = InvokingSkills.Where(curse =>
            {
                // 条件付きのスキルは、ステート2Hで割り込みが発生する可能性がある。
                if (Curse.HasAvailableCalcMethod(curse) && visitor.Invoked_2M.Any(s => s.UqId == curse.UqId && s.IsPrimary == curse.IsPrimary))
                {
                    curse.IsDead = true;
                    return false;
                }
                return true;
            }).ToList();


            // Only the self side's current HP is checked, and simulations never set QuitTraverse.
            if (mVisitor.Self_CurrentHP <= 0 && mVisitor.IsSimulation == false)
            {
                visitor.QuitTraverse = true;
            }
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // Skills with IsKeep set keep their status icons.
            return StatusIconPresentation.RemoveStatusIcons(visitor.Invoked_2M.Where(skill => !skill.IsKeep).ToList());
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_2M());
        }
    }
}
