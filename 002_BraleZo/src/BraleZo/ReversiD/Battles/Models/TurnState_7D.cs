/*
 * Decides which of the opponent's protection and counter skills fire against skill damage, storing
 * five lists on the routing visitor. Piece protections, piece counters and piece counter traps
 * whose FlippedSelf condition holds but whose CanInvoke fails are recorded as failures. Exec
 * invokes the lists, marks every skill dead except those in Invoked_7D_Protections, and skips all
 * counters once the opponent's HP is zero or below. Presentation queues the counter presentations
 * and returns the protection effects. TurnState_7E's Exec clears the failure lists, so they
 * outlive this state.
 */
using System.Collections;
using System.Linq;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    class TurnState_7D : TurnState
    {
        public TurnState_7D () : base ("7D", "駒防御、全体防御、駒カウンター、駒カウンター罠、カウンター罠（特殊ダメージ）")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec (RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // Every lookup below uses this opponent region.
            Region opponentRegion = BattleUtils.InvertRegion(mVisitor.TurnRegion);

            // 駒防御発動判定
            var pieceProtections = GetSkill (opponentRegion, SkillVerificationType.PR_S)
                .Where (skill => {
                    // A piece protection needs a FlippedSelf condition that currently holds and a
                    // BySkillDamaged calc method; a skill passing this filter but failing
                    // CanInvoke ends up in the failure list.
                    var cond = skill.GetSkillCondition<FlippedSelf>();
                    var calc = skill.GetSkillCalcMethod<BySkillDamaged>();
                    return cond != null && cond.CanInvoke(skill, mVisitor, visitor, false) && calc != null;
                }).ToList ();
            // The candidates are split into invokable ones and, through Except, failed ones.
            var invokablePieceProtection = pieceProtections.Where (skill => skill.CanInvoke (mVisitor, visitor)).ToList ();
            visitor.Invoked_7D_PieceProtections = invokablePieceProtection;

            // PR（駒防御）の失敗リストを作成。CounterState中に、失敗リストを参照してGraphicを削除する。
            visitor.AddFailedPieceProtection(pieceProtections.Except(invokablePieceProtection).ToList());

            // 全体防御発動判定
            var protections = GetSkill (opponentRegion, SkillVerificationType.PR_S)
                .Where (skill => {return skill.GetSkillCondition<FlippedSelf>() == null && skill.GetSkillCalcMethod<BySkillDamaged>() != null && skill.CanInvoke (mVisitor, visitor); }).ToList ();
            // Whole protections are PR_S skills without FlippedSelf but with BySkillDamaged;
            // unlike piece protections, no failure list is kept for them.
            visitor.Invoked_7D_Protections = protections;

            // 駒カウンター発動判定
            var pieceCounter = GetSkill (opponentRegion, SkillVerificationType.CTR_S);
            // The CTR_T skills feed two lists: piece counter traps (with FlippedSelf) and counter
            // traps (without FlippedSelf).
            var pieceCounterTrap = GetSkill (opponentRegion, SkillVerificationType.CTR_T);
            
            var cpieceCounters = pieceCounter
                .Where (skill => {
                    var cond = skill.GetSkillCondition<FlippedSelf>();
                    var calc = skill.GetSkillCalcMethod<BySkillDamaged>();
                    return cond != null && cond.CanInvoke(skill, mVisitor, visitor, false) && calc != null;
                }).ToList ();
            var invokablePieceCounter = cpieceCounters.Where (skill => skill.CanInvoke (mVisitor, visitor)).ToList ();
            visitor.Invoked_7D_PieceCounters = invokablePieceCounter;

            // PR（駒カウンター）の失敗リストを作成。CounterState中に、失敗リストを参照してGraphicを削除する。
            visitor.AddFailedPieceCounter(cpieceCounters.Except(invokablePieceCounter).ToList());

            // 駒カウンター罠発動判定
            var cpieceCounterTraps = pieceCounterTrap
                .Where (skill => {
                    // The test matches the piece counter filter above; only the order of the
                    // checks differs.
                    var calc = skill.GetSkillCalcMethod<BySkillDamaged>();
                    var cond = skill.GetSkillCondition<FlippedSelf>();
                    return calc != null && cond != null && cond.CanInvoke(skill, mVisitor, visitor, false);
                }).ToList ();
            var invokablePieceCounterTrap = cpieceCounterTraps.Where (skill => skill.CanInvoke (mVisitor, visitor)).ToList();
            visitor.Invoked_7D_PieceCounterTraps = invokablePieceCounterTrap;
            
            // Both piece counter lists are also registered with the visitor through
            // AddPieceCounter.
            visitor.AddPieceCounter(visitor.Invoked_7D_PieceCounters);
            visitor.AddPieceCounter(visitor.Invoked_7D_PieceCounterTraps);
            // PR（カウンター罠）の失敗リストを作成。CounterState中に、失敗リストを参照してGraphicを削除する。
            visitor.AddFailedPieceCounter(cpieceCounterTraps.Except(invokablePieceCounterTrap).ToList());

            // カウンター罠発動判定
            var cCounterTraps = pieceCounterTrap
                .Where (skill => skill.GetSkillCondition<FlippedSelf>() == null && skill.CanInvoke (mVisitor, visitor)).ToList ();
            // Counter traps have no BySkillDamaged requirement and no failure list, so the
            // filtered list is used as it stands.
            var invokableCounterTrap = cCounterTraps.ToList ();
            visitor.Invoked_7D_CounterTraps = invokableCounterTrap;

            // 駒ダメージ無効は、プレゼンテーションの時にIsIvalidを参照して、無効グラフィックを抑制する
            // 必要なのはRoutingResult更新後だから、RoutingVisitor経由でコントローラーに無効スキルの無効状態を流す。
            // プレゼン終了後にフェールリストのみ削除する
            
            if (base.HasToBeExec (visitor, mVisitor)) {
                // A non-empty list counts only when base.HasToBeExec also passes.
                return
                    (visitor.Invoked_7D_PieceProtections != null &&
                    visitor.Invoked_7D_PieceProtections.Count > 0) // 駒防御
                    || (visitor.Invoked_7D_Protections != null &&
                    visitor.Invoked_7D_Protections.Count > 0) // 全体防御
                    || (visitor.Invoked_7D_PieceCounters.Count > 0 || visitor.Invoked_7D_PieceCounterTraps.Count > 0 || visitor.Invoked_7D_CounterTraps.Count > 0);// カウンター
            }
            // The lists and failure entries set above stay on the visitor even when false is
            // returned.
            return false;
        }

        internal override void Exec (RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // 墓地へ送るSkill群を決めて、OPを更新する
            if (visitor.Invoked_7D_PieceProtections != null) {
                visitor.Invoked_7D_PieceProtections.ForEach(skill => {
                    // Piece protections are used up once invoked, while whole protections below
                    // are invoked but stay alive.
                    skill.Invoke (skill, mVisitor, stateMachine);
                    skill.IsDead = true;
                });
            }

            if (visitor.Invoked_7D_Protections != null) {
                visitor.Invoked_7D_Protections.ForEach (skill => {
                    skill.Invoke (skill, mVisitor, stateMachine);
                });
            }

            // RoutingVisitor内でDmg配分ができるはずのところを、ModelVisitor内で無理やりこなしている部分を、ModelVisitorを更新してあげて辻褄を合わせる。
            if (mVisitor.Opponent_CurrentHP <= 0) {
                // Once the protections leave the opponent at zero HP or below, no counter is
                // invoked, yet the counter lists remain set, so Presentation still queues their
                // presentations.
                return;
            }
            
            visitor.Invoked_7D_PieceCounters.ForEach(skill => {
                skill.Invoke (skill, mVisitor, stateMachine);
                skill.IsDead = true;
            });
            
            visitor.Invoked_7D_PieceCounterTraps.ForEach(skill => {
                skill.Invoke (skill, mVisitor, stateMachine);
                skill.IsDead = true; // OP上もダメージ扱いでない（The Count上では減少しているが）
            });
            visitor.Invoked_7D_CounterTraps.ForEach(skill => {
                skill.Invoke (skill, mVisitor, stateMachine);
                skill.IsDead = true; // カウンター罠に関してはダメージ計算を得ないが、プレゼン層で値の分配を行っているため、ここでOPに反映させる
            });
        }

        internal override IEnumerator Presentation (RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor,TurnStateMachine stateMachine)
        {
            // For example, with 5 opponent HP left after skill damage and 3 protected damage the
            // counter presentation is requested; with 0 HP or 0 damage it is not.
            if (visitor.Invoked_7D_PieceCounters.Count > 0 || visitor.Invoked_7D_PieceCounterTraps.Count > 0 ||
                visitor.Invoked_7D_CounterTraps.Count > 0) {
                if (modelVisitor.Opponent_CurrentHP_AfterSkillDMG > 0 && modelVisitor.SkillDMG_WithProtection > 0) {
                    pVisitor.SetReqCounterPresentation (ProtectionType.SKILL);
                }
            }


            // These calls are made when Presentation itself is called, before the returned routine
            // runs.
            visitor.Invoked_7D_PieceCounters.ForEach (skill => {
                BattlePresentation.PieceCounter (pVisitor, modelVisitor, visitor, skill, ProtectionType.SKILL);
            });
            visitor.Invoked_7D_PieceCounterTraps.ForEach (skill => {
                BattlePresentation.PieceCounter (pVisitor, modelVisitor, visitor, skill, ProtectionType.SKILL);
            });
            visitor.Invoked_7D_CounterTraps.ForEach (skill => {
                BattlePresentation.CounterTrap (pVisitor, modelVisitor, skill, ProtectionType.SKILL);
            });

            // Only the two protection lists become routines here; a null list yields
            // Routine2.Empty.
            return Routine2.Parallel(
                visitor.Invoked_7D_PieceProtections == null ? 
                    Routine2.Empty() :
                    Routine2.Parallel(visitor.Invoked_7D_PieceProtections.Select(skill => BattlePresentation.PieceProtection(pVisitor, modelVisitor, skill))),
                
                visitor.Invoked_7D_Protections == null ?
                    Routine2.Empty() :
                    Routine2.Parallel(visitor.Invoked_7D_Protections.Select(skill => BattlePresentation.Protection(pVisitor, modelVisitor, skill)))
                );

        }

        public override TurnState Clone() {
            return CloneInternal(new TurnState_7D());
        }
    }
}
