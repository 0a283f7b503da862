/*
 * Chooses the animation for the placed skill's appearance. A live trap placed on a turn that is
 * not the player's goes to SetTrapByOpponent, which receives neither the model visitor nor the
 * skill. Every other case uses Substance with the InvokedPlacedSkill flag stored by 4A.
 */
using System.Collections;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    internal class TurnState_4B : TurnState
    {
        public TurnState_4B() : base("4B", "実体化") { }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // Dead traps and traps placed on the player's own turn fall through to Substance.
            bool isEnemyTrap = modelVisitor.PlacedSkill.IsTrap && !modelVisitor.PlacedSkill.IsDead && modelVisitor.TurnRegion != modelVisitor.PlayersRegion;
            if (isEnemyTrap)
            {
                return BattlePresentation.SetTrapByOpponent(pVisitor, modelVisitor.EnhancedATKInBackStage);
            }
            else
            {
                return BattlePresentation.Substance(pVisitor, modelVisitor, visitor.InvokedPlacedSkill, modelVisitor.EnhancedATKInBackStage);
            }
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_4B());
        }
    }
}
