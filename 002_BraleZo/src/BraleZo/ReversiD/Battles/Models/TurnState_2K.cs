/*
 * Closes the draw phase. Outside a pass traversal, Exec marks every killing skill that never
 * started as dead. Presentation then plays all back-stage effects, using the _Path variant when
 * the traversal is a pass.
 */
using System.Linq;
using System.Collections;

using BraleZo.ReversiD.Battles.Presentations;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>ドローフェイズ終了。ここまでで発動する効果は、盤面演出完了直後に発動する。</summary>
    class TurnState_2K : TurnState
    {
        public TurnState_2K() : base("2K", "ドロー終了")
        {
            // 常時発動
        }
        
        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // On a pass, the killing skills are left as they are and only the presentation
            // differs.
            if (mVisitor.IsPassTraverse)
            {
                return;
            }

            // 開始されていない KillingSkills を死亡させ、状態変数の破綻を防止する
            KillingSkills.Where(skill => skill.IsStarted == false).ToList().ForEach(skill => skill.IsDead = true);
        }
        
        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // Pass traversals use the _Path variant of the back-stage effect routine; all other
            // traversals use the regular one.
            if (modelVisitor.IsPassTraverse)
            {
                return BattlePresentation.AllBackStageEffects_Path(visitor, modelVisitor);
            }

            return BattlePresentation.AllBackStageEffects(visitor, modelVisitor);
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_2K());
        }
    }
}
