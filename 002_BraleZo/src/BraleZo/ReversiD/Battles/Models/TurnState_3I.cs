/*
 * Computes the sacrifice for the placed skill when its definition declares one. Exec stores the
 * result of Sacrifice.Calc, taken from the skill definition and the side's own deck, on the model
 * visitor. Presentation plays that stored value on the acting side's HP bar and then waits 1.3.
 */
using System.Collections;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    class TurnState_3I : TurnState
    {
        public TurnState_3I() : base("3I", "代償") { IsConditional = true; }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            return mVisitor.PlacedSkill.SkillDef.HasSacrifice;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            ISkill skill = mVisitor.PlacedSkill;
            mVisitor.Sacrifice = Sacrifice.Calc(skill.SkillDef, mVisitor.Deck_self);

            // If HP is zero or below after the calculation in a real battle, traversal stops and
            // Flip_Bonus is cleared. Simulations continue.
            if (mVisitor.Self_CurrentHP <= 0 && !mVisitor.IsSimulation)
            {
                visitor.QuitTraverse = true;
                mVisitor.Flip_Bonus = 0F;
            }
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // On the player's turn the player's bar is used; otherwise the enemy's bar is used.
            HpBar hpbar = modelVisitor.IsPlayersTurn ? PlayerUI.Instance.Hpbar : EnemyUI.Instance.Hpbar;
            return Routine2.Serial(
                hpbar.ShowSacrificeFX(modelVisitor.TurnCount, modelVisitor.Sacrifice),
                Routine2.Wait(1.3F)
            );
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_3I());
        }
    }
}
