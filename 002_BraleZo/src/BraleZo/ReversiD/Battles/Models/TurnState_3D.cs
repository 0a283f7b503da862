/*
 * Finishes a piece placement. Exec creates and registers skills, takes the single placed skill
 * from state 4C (or a null skill when there is none) and stores it as PlacedSkill. It then marks
 * skills dead in several cases: matching aura skills, a non-aura skill that can no longer start, a
 * LOCK_BS skill with too few opponent back-stage cards, and a skill placed on an owned trap-avoid
 * cell. Presentation plays the placement end together with protection, undead, icon, charge and
 * curse cleanup routines in parallel.
 */
using System.Linq;
using System.Collections;

using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>駒を盤面に置いた後のトラップとスキル反映。 二つステートにしたのは、置いた情報を取得する状態が必要になったため。</summary>
    class TurnState_3D : TurnState
    {
        public TurnState_3D() : base("3D", "駒配置/スキル生成")
        {
            // スキル生成前に解除したい効果がない限り常時発動。
        }

        // 4Cから駒（スキル）を引き継いでくる。
        private ISkill PlacedSkill(TurnStateMachine stateMachine)
        {
            // A null or empty 4C list yields a null skill, so callers always get a skill object.
            // More than one entry throws, with ids and any locations joined by commas, for example
            // "A<<loc>>,B".
            var contract = stateMachine.GetState("4C").InvokingSkills;
            if (contract == null || contract.Count == 0)
            {
                return SkillFactory.CreateNullSkill();
            }
            
            if (contract.Count > 1)
            {
                throw new System.Exception(string.Format("4C has multiple placed skills. <<{0}>>", contract.Select(s => s.Id + (s.Location != null ? "<<" + s.Location + ">>" : string.Empty)).Aggregate((a, b) => a + "," + b)));
            }

            // At this point exactly one skill remains, so Single cannot throw.
            return contract.Single();
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // この状態だけ自分と相手のトリガーをここで実行する。RegulateUndeadのため。
            CreateSkillThenRegisterInvokeAndRemove(mVisitor, stateMachine);

            // 4C is read from the routing visitor's state machine, not from the stateMachine
            // parameter.
            var skill = PlacedSkill(visitor.StateMachine);
            // 置いたスキルは、4Gのフクマを使う関係で行動選択当時から変わっていることがある
            mVisitor.PlacedSkill = skill;

            // Picks the aura skills with a location whose UqId matches the current card's primary
            // skill; DeadAura carries them to Presentation for icon removal.
            var deadAura = stateMachine.AllSkills.Where(s => s.IsAura && s.HasLocation && s.UqId == mVisitor.Card.Skill_Primary.UqId).ToList();
            deadAura.ForEach(aura => aura.IsDead = true);
            visitor.DeadAura = deadAura;


            // 置けなかったスキルは死んだと見做す。置くときに選んだ盤面効果を決定したが、その後置けなくなった時に対処する。
            if (skill.IsAura == false && skill.CanStart(mVisitor, visitor) == false)
            {
                // Aura skills are exempt from this CanStart check.
                skill.IsDead = true;
            }

            // 置いて取れるのにPickSelf(後開き、もう操作も取れないのに即死)するのを防止
            if (skill.Type == SkillType.LOCK_BS)
            {
                // A null deck, null back stage or null entry list each fall back to an empty list,
                // which counts as zero cards.
                var backStageCards = mVisitor.Deck_opponent != null ?
                    mVisitor.Deck_opponent.BackStage != null ? mVisitor.Deck_opponent.BackStage.AllEntries != null ?
                        mVisitor.Deck_opponent.BackStage.AllEntries : new System.Collections.Generic.List<ICard>()
                    : new System.Collections.Generic.List<ICard>() : new System.Collections.Generic.List<ICard>();

                // With zero or one card in the opponent's back stage, for example a single
                // remaining card, the LOCK_BS skill dies.
                if (backStageCards.Count <= 1)
                {
                    skill.IsDead = true;
                }
            }

            if (skill.Location != null)
            {
                var selfSkillLocationCell = mVisitor.Board.GetCellByLocation(skill.Location);
                if (selfSkillLocationCell.SpecialCellType == SpecialCellType.SAVOID)
                {
                    // 自分のトラップをかけた自分のトラップ回避盤面
                    if (selfSkillLocationCell.SpecialCellOwner == Region.BOTH || selfSkillLocationCell.SpecialCellOwner == mVisitor.TurnRegion)
                    {
                        // Applies only when the cell belongs to both sides or to the current turn
                        // region; an avoid cell owned by the other side leaves the skill
                        // untouched.
                        mVisitor.TrapComboStatusManager.AvoidTrap(skill);

                        // 死のトラップ系も、自分自身をかけた自分自身の回避盤面を使えば死ぬ
                        skill.IsDead = true;
                    }
                }
            }
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // 4C から引き継いだ据えられたスキル
            var skill = modelVisitor.PlacedSkill;

            // 2G から引き継ぐ、無効状態スキルの除去演出
            var removeStatusIcons = stateMachine.GetState("2G").InvokingSkills.Where(s => s.IsDead).ToList();

            // True only for a trap that survived the checks in Exec.
            visitor.IsPlacedSkillTrap = skill.IsTrap && skill.IsDead == false;
            // Keep protection is shown only for a live skill that is neither LifeTimeWatcher nor
            // ClockBomb, passes PR_S verification and has no FlippedSelf condition. The undead
            // check is the same except that it uses UND_S and has no FlippedSelf test.
            bool needKeepProtectionEffect = !skill.IsDead && !(skill.SkillDef is LifeTimeWatcherDef) && !(skill.SkillDef is ClockBombDef) && SkillUtils.SkillVerification(skill, SkillVerificationType.PR_S) && Skill.GetSkillCondition<FlippedSelf>(skill) == null;
            bool needUndeadProtectionEffect = !skill.IsDead && !(skill.SkillDef is LifeTimeWatcherDef) && !(skill.SkillDef is ClockBombDef) && SkillUtils.SkillVerification(skill, SkillVerificationType.UND_S);

            // All routines run in parallel. The curse removal receives whether any 2M skill
            // belongs to the current turn region, and charge values are cleared within the same
            // group.
            return Routine2.Parallel(
                needKeepProtectionEffect
                    ? BattlePresentation.ShowKeepProtectionEffects(modelVisitor, skill)
                    : Routine2.Empty(),
                needUndeadProtectionEffect
                    ? BattlePresentation.ShowUndeadEffects(modelVisitor, skill)
                    : Routine2.Empty(),
                BattlePresentation.PutPiece_End(pVisitor, modelVisitor, skill),                        // 滞在
                StatusIconPresentation.RemoveStatusIcons(visitor.DeadAura),                                         // 主! この終了後、オーラスキル死亡演出
                BattlePresentation.RemoveProtectionEffects(visitor, modelVisitor, modelVisitor.IsPlayersTurn),      // 稀に、前の置かれたスキルのプロテクトが残る
                ChargePresentation.RemoveChargeEffect(skill.UqId),                    // 自分のチャージスキル配置演出
                CursePresentation.RemoveCurse(modelVisitor, stateMachine.GetState("2M").InvokingSkills.Any(s => s.Region == modelVisitor.TurnRegion)),   // 呪い持続のエフェクト（自分自身に持続呪い）
                removeStatusIcons.Count > 0
                    ? StatusIconPresentation.RemoveStatusIcons(removeStatusIcons)
                    : Routine2.Empty(),   // 2G から引き継ぎされた無効スキルの削除演出
                Routine2.Func(() => ChargePresentation.ClearValue()));
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_3D());
        }
    }
}
