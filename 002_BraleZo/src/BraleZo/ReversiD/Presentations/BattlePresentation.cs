/*
 * Builds the coroutines that animate buffs, debuffs, auras, piece locking, poison avoidance and
 * protection on the player and enemy backstage UIs. AllAurasEffects is the main entry: it merges
 * the skill lists the routing visitor reports as invoked and chains the buff, debuff, lock,
 * poison-avoidance and protection presentations with Routine2.Serial. Helpers choose the player or
 * enemy side by PlayerType, by comparing regions, or by whose turn it is. Arguments and conditions
 * are evaluated when a routine is built, so work that must wait until the routine runs is wrapped
 * in Routine2.Func or Routine2.Lazy.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Skills;

namespace BraleZo.ReversiD.Presentations
{
    public static partial class BattlePresentation
    {
        /// <summary>
        /// PlayerType.PLAYER maps to the player backstage, and every other value maps to the enemy
        /// backstage.
        /// </summary>
        static BackstagePresentation GetBackStage(PlayerType pType)
        {
            if (pType == PlayerType.PLAYER)
            {
                return BackstagePresentation.PlayerBS;
            }
            else
            {
                return BackstagePresentation.EnemyBS;
            }
        }



        /// <summary>
        /// Picks the side by comparing turnRegion with playersRegion, then updates the backstage
        /// with entry. Each clear step is swapped for Routine2.Empty when a matching aura entered
        /// or the named state reports HasToBeExec. For example, a BUFF aura whose Region equals
        /// playersRegion keeps the bonus. Both conditions are checked here, when the routine is
        /// built, not when it runs.
        /// </summary>
        public static IEnumerator UpdateBackStage(RoutingVisitor visitor, ModelVisitor mVisitor, Region turnRegion, Region playersRegion, List<ICard> entry)
        {
            var backStage = turnRegion == playersRegion ? BackstagePresentation.PlayerBS
                    : BackstagePresentation.EnemyBS;
            return Routine2.Serial(
                backStage.UpdateBackstage(mVisitor.Battle, turnRegion, entry, true),
                visitor.EntriedAura.Any(s => s.Region == playersRegion && s.Type == SkillType.BUFF)
                    || visitor.StateMachine.GetState("2D").HasToBeExec(visitor, mVisitor)
                    ? Routine2.Empty()
                    : BackStageBuffClear(backStage),
                visitor.EntriedAura.Any(s => s.Region != playersRegion && s.Type == SkillType.DEBUFF)
                    || visitor.StateMachine.GetState("2F").HasToBeExec(visitor, mVisitor)
                    ? Routine2.Empty()
                    : BackStageDebuffClear(backStage)
            );
        }

        /// <summary>
        /// Resets the shown ATK bonus by mapping each status display to BuffRegistry.GetBuff for
        /// its UqID. ToDictionary throws if the same display object appears twice in
        /// StatusDisplays.
        /// </summary>
        static IEnumerator BackStageBuffClear(BackstagePresentation backStage)
        {
            var ui = backStage.BattleUI;
            return ui.SetATKBonus(
                     ui.StatusDisplays.ToDictionary(sDisp => sDisp, sDisp => BuffRegistry.GetBuff(sDisp.UqID)),
                    ExpressionType.BONUS);
        }

        /// <summary>
        /// Same as the buff clear, but reads BuffRegistry.GetDebuff and uses the PENALTY
        /// expression.
        /// </summary>
        static IEnumerator BackStageDebuffClear(BackstagePresentation backStage)
        {
             var ui = backStage.BattleUI;
             return ui.SetATKBonus(
                    ui.StatusDisplays.ToDictionary(sDisp => sDisp, sDisp => BuffRegistry.GetDebuff(sDisp.UqID)),
                    ExpressionType.PENALTY);
        }

        /// <summary>
        /// Auras already listed in IntroducedAuras are skipped by Except, and an empty result
        /// yields an empty serial routine. Each new aura plays AddAuraEffect while its status icon
        /// is added 0.2 s later, with EndTime(0.6f) on the pair. The auras then play one after
        /// another. Cast turns the selected routines into IEnumerator elements for Routine2.Serial.
        /// </summary>
        public static IEnumerator AuraEffect(IEnumerable<ISkill> auras, PlayerType pType, Region playerRegion)
        {
            var backstage = GetBackStage(pType);
            return Routine2.Serial(
                auras.Except(backstage.IntroducedAuras).Select(aura =>
                   Routine2.Parallel(
                        backstage.AddAuraEffect(aura),
                        Routine2.Then(0.2f, AddStatusIcon(aura, playerRegion, false))
                    ).EndTime(0.6f)
                ).Cast<IEnumerator>());
        }

        /// <summary>
        /// An empty list returns at once. The icon flashes are launched through
        /// UnityUtils.StartCoroutine inside a Func, so this routine does not wait for them to
        /// finish. The buff itself is applied 0.2 s later.
        /// </summary>
        static IEnumerator BackStageBuffEffect(List<ISkill> buffSkills, Region playersRegion, PlayerType pType)
        {
            if (buffSkills.Count == 0) return Routine2.Empty();
            return Routine2.Serial(
                Routine2.Parallel(
                    Routine2.Func(() =>
                        UnityUtils.StartCoroutine(Routine2.Parallel(
                            buffSkills.Select(s =>
                                FlashStatusIcon(s.UqId, pType == PlayerType.PLAYER))))),
                    Routine2.Then(0.2f, BackStageBuff(buffSkills, playersRegion))));
        }

        /// <summary>
        /// A single skill in playersRegion sends the whole batch to the player UI. For example, one
        /// skill in playersRegion and one outside it still gives applyToPlayer = true. The player
        /// side gets the bonus values passed to its action, while the boss action receives only the
        /// action type.
        /// </summary>
        static IEnumerator BackStageBuff(IEnumerable<ISkill> buffSkills, Region playersRegion)
        {
            bool applyToPlayer = buffSkills.Any(skill => skill.Region == playersRegion);
            IBattleUI ui = applyToPlayer ? BackstagePresentation.PlayerBS.BattleUI : BackstagePresentation.EnemyBS.BattleUI;
            Dictionary<PieceStatus, float> buffs;

            buffs = ui.StatusDisplays.ToDictionary(sDisp => sDisp, sDisp => BuffRegistry.GetBuff(sDisp.UqID));

            return Routine2.Parallel(
                applyToPlayer ? PlayerAction.DoExecForBuff(BattleUIAction.EFFECT_INCREASE, buffs, ExpressionType.BONUS)
                : BossAction.DoExec(BattleUIAction.EFFECT_INCREASE),
                ui.SetATKBonus(buffs, ExpressionType.BONUS)
                );
        }

        /// <summary>
        /// Public counterpart of the buff effect. The side comes from pType rather than skill
        /// regions, and the icons flash without being awaited, 0.2 s before the debuff is applied.
        /// </summary>
        public static IEnumerator BackStageDebuffEffect(List<ISkill> debuffs, PlayerType pType)
        {
            if (debuffs.Count == 0) return Routine2.Empty();
            return Routine2.Parallel(
                Routine2.Func(() => UnityUtils.StartCoroutine(
                                Routine2.Parallel(debuffs.Select(s =>
                                    FlashStatusIcon(s.UqId, pType == PlayerType.PLAYER))))),
                Routine2.Then(0.2f, BackStageDeBuff(pType)));
        }

        /// <summary>
        /// The UI comes from the PlayerUI or EnemyUI singleton instead of the backstage objects.
        /// The penalty map is read from the registry when this method is called.
        /// </summary>
        static IEnumerator BackStageDeBuff(PlayerType pType)
        {
            var ui = pType == PlayerType.PLAYER
                ? PlayerUI.Instance as IBattleUI
                : EnemyUI.Instance as IBattleUI;

            var debuffs = ui.StatusDisplays.ToDictionary(sDisp => sDisp, sDisp => BuffRegistry.GetDebuff(sDisp.UqID));

            return Routine2.Parallel(
                pType == PlayerType.PLAYER
                    ? PlayerAction.DoExecForDeBuff(BattleUIAction.EFFECT_DECREASE, debuffs, ExpressionType.PENALTY)
                    : BossAction.DoExec(BattleUIAction.EFFECT_DECREASE),
                ui.SetATKBonus(debuffs, ExpressionType.PENALTY));
        }

        /// <summary>
        /// The lock and the sound run only when the routine reaches this step. Every piece except
        /// ForceEntrieUqID is locked. On the opponent's turn a 2 s wait follows.
        /// </summary>
        static IEnumerator BackStageLock(ModelVisitor mVisitor)
        {

            var backStage = !mVisitor.IsPlayersTurn
                ? BackstagePresentation.EnemyBS
                : BackstagePresentation.PlayerBS;

            return Routine2.Serial(
                Routine2.Func(() => {
                    backStage.BattleUI.LockPiecesExcept(
                        mVisitor.ForceEntrieUqID, true);

                    BraleZo.ReversiD.Assets.AudioManager.PlayAudioEvent("sfx_btl026");
                }),
                !mVisitor.IsPlayersTurn ? Routine2.Wait(2f) : Routine2.Empty()
            );
        }

        /// <summary>
        /// bsPieces is shared by the Func step and the Lazy step. Lazy is needed because the list
        /// is filled only when the Func runs; an eager Count check would always see 0. Only the
        /// opponent's pieces are scanned, meaning the first player whose CardId differs from
        /// TurnCardId, and First throws if there is none.
        /// </summary>
        public static IEnumerator AvoidPoisonAura(ISkill skill, ModelVisitor mVisitor)
        {
            var bsPieces = new List<IBackStagePiece>();
            return Routine2.Serial(
                Routine2.Func(() =>
                {
                    mVisitor.Battle.Players
                        .First(player => player.CardId != mVisitor.TurnCardId)
                        .Pieces
                        .ForEachAll(piece =>
                        {
                            if (piece.IsPowerUp)
                            {
                                // Only powered-up pieces whose status UqID equals the skill's
                                // TargetUID are affected. Backstage pieces are collected for
                                // later, while game pieces play the balloon animation at once.
                                if (piece is IBackStagePiece && ((IBackStagePiece)piece).Status.UqID == skill.TargetUID)
                                {
                                    bsPieces.Add((IBackStagePiece)piece);
                                }
                                else if (piece is GamePiece && ((GamePiece)piece).BattlePiece.Status.UqID == skill.TargetUID)
                                {
                                    // The as-cast gives null when Display is not an IPieceDisplay.
                                    var display = ((GamePiece)piece).Display as IPieceDisplay;
                                    display.StatusIcon.Content.GetComponent<AnimationPlayer>().AddAndPlay(Consts.ANIM_PANEL_BALLON);
                                }
                            }
                        });
                }),
                Routine2.Lazy(
                    () => bsPieces.Count > 0
                        ? Routine2.Serial(
                            Routine2.Parallel(FlashStatusIcon(skill.UqId, !mVisitor.IsPlayersTurn)),
                            Routine2.Wait(2f),
                            Routine2.Parallel(bsPieces.Select(piece =>
                                BackstagePresentation.GetInstance(piece.Status.PlayerType)
                                    .BattleUI.AddPiece(piece, "", ShowType.APPEAR).Start())),
                            Routine2.Publish("start_po"),
                            Routine2.Wait(2f),
                            Routine2.Parallel(bsPieces.Select(piece =>
                                BackstagePresentation.GetInstance(piece.Status.PlayerType).BattleUI.RemovePiece(piece.Status.Pos).Start())))
                        : Routine2.Empty()));
        }

        /// <summary>
        /// The trap display is created when this method is called, not when the routine runs.
        /// Destroy sits in a Func after Hide, so it happens only once the hide animation has
        /// finished.
        /// </summary>
        public static IEnumerator SkillInvokeEffect(ISkill skill, ModelVisitor mVisitor)
        {
            var auraDisplay = SkillDisplayPresentation.CreateTrapDisplay(skill, mVisitor);
            return Routine2.Serial(
                Routine2.Parallel(auraDisplay.Show(), FlashStatusIcon(skill.UqId, mVisitor.IsPlayersTurn)),
                Routine2.Wait(2f),
                auraDisplay.Hide(),
                Routine2.Func(() => auraDisplay.Destroy())
                );
        }

        /// <summary>
        /// Adds BOTH protection on the side whose turn it is, while every aura's status icon is
        /// added in parallel.
        /// </summary>
        static IEnumerator ProtectionAura(bool isPLayersTurn, Region playerRegion, IEnumerable<ISkill> playerAuras)
        {
            IBattleUI ui = isPLayersTurn ? PlayerUI.Instance as IBattleUI : EnemyUI.Instance as IBattleUI;
            return Routine2.Parallel(
                ui.AddProtection(ProtectionType.BOTH, false),
                Routine2.Parallel(playerAuras.Select(aura => AddStatusIcon(aura, playerRegion, false)))
                );
        }

        /// <summary>
        /// A null 2C or 2E list counts as empty, and 2D and 2F are appended when present.
        /// Invoked_2G and Invoked_2H are read without null checks. Only the first 2H skill is used.
        /// </summary>
        public static IEnumerator AllAurasEffects(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            var buffSkills = visitor.Invoked_2C ?? new List<ISkill>();
            if (visitor.Invoked_2D != null)
            {
                buffSkills = buffSkills.Concat(visitor.Invoked_2D).ToList();
            }
            var debuffs = visitor.Invoked_2E ?? new List<ISkill>();
            if (visitor.Invoked_2F != null)
            {
                debuffs = debuffs.Concat(visitor.Invoked_2F).ToList();
            }

            return Routine2.Serial(
                    GetBuffPresentation(buffSkills, visitor, mVisitor),

                    GetDebuffPresentation(debuffs, visitor, mVisitor),

                    visitor.Invoked_2G.Count > 0 ? BackStageLock(mVisitor) : Routine2.Empty(),

                    visitor.Invoked_2H.Count > 0 ?
                        AvoidPoisonAura(visitor.Invoked_2H.FirstOrDefault(), mVisitor) : Routine2.Empty(),

                    GetProtectionPresentation(visitor, mVisitor)
                );
        }

        /// <summary>
        /// On turn 1 the invoked skills are always shown on the PLAYER side. In parallel, entered
        /// auras that match the pattern and sit in the region opposite TurnRegion are shown on the
        /// OPPONENT side. On later turns the side follows IsPlayersTurn.
        /// </summary>
        static IEnumerator GetBuffPresentation(List<ISkill> invokeSkills, RoutingVisitor visitor , ModelVisitor mVisitor)
        {
            if (invokeSkills.Count == 0) return Routine2.Empty();
            if (mVisitor.TurnCount == 1)
            {
                // IsMatch is unanchored, so any Id containing "BF_A" followed by a digit matches,
                // such as "BF_A1", while "BF_AX" does not.
                var auras = visitor.EntriedAura.Where(aura => Regex.IsMatch(aura.Id, "BF_A\\d"));
                List<ISkill> oppSkills = auras.Where(aura => 
                    aura.Region == BattleUtils.InvertRegion(mVisitor.TurnRegion)).ToList();
                return Routine2.Parallel(
                    BackStageBuffEffect(invokeSkills, mVisitor.PlayersRegion, PlayerType.PLAYER),
                    BackStageBuffEffect(oppSkills, mVisitor.PlayersRegion, PlayerType.OPPONENT)
                    );
            }
            
            
            return BackStageBuffEffect(invokeSkills, mVisitor.PlayersRegion, mVisitor.IsPlayersTurn ? PlayerType.PLAYER : PlayerType.OPPONENT);
        }

        /// <summary>
        /// Mirrors the buff case, except that on turn 1 the opponent-side auras are those in
        /// TurnRegion itself, not the inverted region.
        /// </summary>
        static IEnumerator GetDebuffPresentation(List<ISkill> invokeSkills, RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            if (invokeSkills.Count == 0) return Routine2.Empty();

            if (mVisitor.TurnCount == 1)
            {
                var auras = visitor.EntriedAura.Where(aura => Regex.IsMatch(aura.Id, "DBF_A\\d"));
                List<ISkill> oppSkills = auras.Where(aura => 
                    aura.Region == mVisitor.TurnRegion).ToList();

                return Routine2.Parallel(
                    BackStageDebuffEffect(invokeSkills, PlayerType.PLAYER),
                    BackStageDebuffEffect(oppSkills, PlayerType.OPPONENT)
                );
            }


            return BackStageDebuffEffect(invokeSkills, mVisitor.IsPlayersTurn ? PlayerType.PLAYER : PlayerType.OPPONENT);
        }
    }
}
