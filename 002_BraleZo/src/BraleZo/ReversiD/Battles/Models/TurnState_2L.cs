/*
 * Runs this state's timed skills inside a nested ClockBombTurnStateMachine. Exec places each skill
 * into the child machine's timing states and traverses the child with damage deferred. It then
 * kills and clears the skills, unregisters penetrate skills from the nested 2D state, and passes
 * the child's 2D results back to the outer visitor. The child's presentation visitor is kept in
 * pVisitor2 for Presentation to return, so Exec has to run first.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>条件無しスキルの発動を行う。</summary>
    class TurnState_2L : TurnState
    {
        /// <summary>このステートで割り込ませるスキル発動に関する演出ステートマシン。</summary>
        PresentationVisitor pVisitor2;


        public TurnState_2L() : base("2L", "時限スキル実行")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // Any live skill is enough to run the state; no CanInvoke check is made here.
            return InvokingSkills.Any(skill => !skill.IsDead);
        }

	    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
			Debug.Log("[Skill] 時限スキル実行");

            // 動的にステートマシンを作る
            var stm = new ClockBombTurnStateMachine();
            // The child takes over skills from the parent before the new timing lists are filled
            // below.
            stm.TakeOverSkills(stateMachine);

            // スキル発動中に使用されるステートマシン
            var rVisitor = new RoutingVisitor(mVisitor, stm, "START", "10A", false);
            rVisitor.SetParentStateMachine(stateMachine);

            // Copied into a new list because InvokingSkills is cleared later in Exec, while
            // Invoked_2L must keep the skills.
            visitor.Invoked_2L = new List<ISkill>(InvokingSkills);

            PresentationVisitor.SetInvokedClockBombBuff(InvokingSkills.Where(skill => skill.Type == SkillType.BUFF).ToList());


            // スキルをセットしてステートマシン稼働

            InvokingSkills.ForEach(skill =>
            {
                // A skill is added once per invoke timing, so a skill with two timings gives two
                // entries in both Invoked_AllSkills and AllSkills.
                skill.SkillDef.InvokeTiming.ForEach(timing =>
                {
                    rVisitor.Invoked_AllSkills.Add(skill);

                    stm.GetState(timing).InvokingSkills.Add(skill);
                    stm.AllSkills.Add(skill);
                });
            });

            pVisitor2 = new ClockBombPresentationVisitor(mVisitor.Battle.BattleID, mVisitor.IsPlayersTurn, mVisitor.IsPassTraverse);

            // The flag is true only around the child traversal and TryToAvoidDamage, and is reset
            // immediately afterwards.
            mVisitor.IsClockBombTraverse = true;	// ダメージを遅延させる
            rVisitor = stm.Traverse(mVisitor, pVisitor2, rVisitor);
            mVisitor.TryToAvoidDamage();
            mVisitor.IsClockBombTraverse = false;

            SkillUtils.KillSeparatedCounter(stm);

            // Every timed skill dies after this one run, whether or not it fired, and the emptied
            // list makes HasToBeExec false on later traversals.
            InvokingSkills.ForEach(skill => skill.IsDead = true);
            InvokingSkills.Clear();

            // 2Dスキルで登録された貫通効果が残っていたら、演出後の終了時点で削除して良い。
            if (rVisitor.Invoked_2D != null && rVisitor.Invoked_2D.Count > 0)
            {
                // 発動したものを更新
                mVisitor.PenetrateRegistory.Update();

                // Only PENETRATE-type 2D skills are unregistered here; all 2D results still pass
                // to the outer visitor through Invoked_2D_Clockbomb.
                rVisitor.Invoked_2D.Where(skill => skill.Type == SkillType.PENETRATE).ToList().ForEach(BuffRegistry.UnRegister);
            }

            visitor.Invoked_2D_Clockbomb = rVisitor.Invoked_2D;


            // The drawing HP values reflect the deferred damage. If either side is at zero or
            // below in a real battle, the outer traversal is told to quit; simulations carry on.
            if (mVisitor.Self_CurrentHP_Drawing <= 0 || mVisitor.Opponent_CurrentHP_Drawing <= 0)
            {
                if (mVisitor.IsSimulation == false)
                {
                    visitor.QuitTraverse = true;
                }
            }
        }

	    internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // Returns the presentation of the child traversal that Exec built.
            return pVisitor2.Presentation;
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_2L());
        }
    }
}
