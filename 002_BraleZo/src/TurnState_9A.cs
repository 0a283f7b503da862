/*
 * Turn state "9A" applies the poison status skills sitting in the current player's region.
 * HasToBeExec keeps invokable, kept, non-aura POISON skills there, storing them in
 * visitor.Invoked_9A, and fires only while the player's current HP is above zero. Exec invokes
 * each one, passes deadly poisons on to state 9C's skill list, and then calls AvoidExHeal;
 * Presentation shows the whole list as one single-type skill display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

using ModelVisitor = BraleZo.ReversiD.Models.ModelVisitor;
using PresentationVisitor = BraleZo.ReversiD.Presentations.PresentationVisitor;

/// <summary>
/// 毒（スキル）
/// </summary>
class TurnState_9A : TurnState
{
    public TurnState_9A() : base("9A", "毒（スキル）")
    {
        IsConditional = true;
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
        // 自分の陣にある状態異常（毒化）
        visitor.Invoked_9A = InvokingSkills.Where(s =>
            s.Type == SkillType.POISON &&
            s.IsKeep &&
            !s.IsAura &&
            s.Region == mVisitor.TurnRegion &&
            s.CanInvoke(mVisitor, visitor))
            .ToList();
        // This checks Self_CurrentHP, not the after-drain value used by the heal state 8F.
        return mVisitor.Self_CurrentHP > 0 && visitor.Invoked_9A.Count > 0;
    }

    /// <summary>
    /// スキル処理
    /// </summary>
    /// <param name="visitor"></param>
    /// <param name="mVisitor"></param>
    /// <param name="stateMachine"></param>
    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        // State 9C is fetched once before the loop, so every deadly poison is added to that one
        // instance's list.
        TurnState st9c = stateMachine.GetState("9C");

        visitor.Invoked_9A.ForEach(skill =>
        {
            skill.Invoke(skill, mVisitor, stateMachine);

            // 致死毒は 9C に回す
            if (SkillUtils.IsDeadlyPoison(skill.SkillDef) && !st9c.InvokingSkills.Contains(skill))
            {
                // A deadly poison is still invoked here first and is only added to 9C if absent,
                // so repeated runs never list it twice.
                st9c.InvokingSkills.Add(skill);
            }
        });

        // 回避でHP回復を消す
        mVisitor.AvoidExHeal();
    }

    internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
    {
        return BattlePresentation.CreatePoisonSkillDisplay(modelVisitor,
            SkillDisplayPresentation.CreateSkillDisplays(
                SkillDisplayType.SINGLE,
                visitor.Invoked_9A,
                modelVisitor));
    }

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_9A());
    }
}
