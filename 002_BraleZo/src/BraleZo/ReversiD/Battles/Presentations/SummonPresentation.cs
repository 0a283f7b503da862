/*
 * Builds the coroutine chain that shows a card being summoned onto a board cell: an optional
 * clock-bomb effect on the summoner's cell, a summon particle, the pooled character placed on the
 * cell's piece, and the summoned card's primary skill effects. Presentation is the entry point. It
 * registers the card in the model cell at once and assembles the rest from the helper methods as
 * IEnumerator steps. Several helpers do some work as soon as they are called, such as taking a
 * character from the pool or creating a skill display, and return routines that finish that work
 * when run. A SummonPresentationCount object counts started and finished presentations.
 */
using UnityEngine;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using System.Collections.Generic;
using System;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Battles.Presentations
{
    public static class SummonPresentation
    {
        /// <summary>
        /// Returns one routine per summon; isMultiple selects the short particle name instead of
        /// the long one.
        /// </summary>
        public static IEnumerator Presentation(SummonInfo info, ModelVisitor mVisitor, bool isMultiple, SummonPresentationCount presentationCount)
        {
            var card = info.Summoned;
            var cell = info.TargetCell;
            // With no target cell nothing is registered and presentationCount is not incremented,
            // so the two counters stay equal for this summon.
            if (cell == null)
            {
                Debug.LogError("[Summon] TargetCell is null");
                return Routine2.Empty();
            }
            // The model cell receives the card now, when the routine is built, not when the visual
            // steps run.
            cell.RegisterCard(card);

            var cellView = GameBoardView.Instance[cell.Col, cell.Row];
            var piece = cellView.Piece;
            var battleId = mVisitor.Battle.BattleID;

            var sSkill = info.CreatedSkill_Primary;

            // Read now and captured by the lazy step below, so that step uses the value from build
            // time even if the visitor's flag changes before it runs.
            var isClockBombTraverse = mVisitor.IsClockBombTraverse;

            // Paired with the finishedPresentationCount increment in the last step; the two counts
            // match again only once the chain reaches that step.
            presentationCount.presentationCount++;

            // Every argument here is evaluated immediately, so the build-time work inside
            // ClockBombSummonEffect, CreateSummoned and ShowSkillEffect (pool checkout, skill
            // display creation) happens before any wait elapses.
            return Routine2.Serial(
                Routine2.Wait(0.2f),
                ClockBombSummonEffect(info.SummonerLocation, mVisitor, info.SummonerSkill),
                Routine2.Parallel(
                    ShowSummonParticle(isMultiple ? "SMN_FX_SHORT" : "SMN_FX_LONG", cellView.transform)
                ),
                Routine2.Wait(0.4f),
                CreateSummoned(piece, card, cellView, battleId, sSkill, mVisitor),
                ShowSkillEffect(sSkill, mVisitor),
                Routine2.Lazy(() =>
                {
                    // Only in a clock-bomb traverse is the piece's skill icon activated and the
                    // level and clock views shown together.
                    if (isClockBombTraverse)
                    {
                        piece.ActivateSkillIcon();
                        return Routine2.Parallel(
                            SkillIconLv.ShowAll(),
                            AbstractClockView.ShowAll()
                        );
                    }
                    else
                    {
                        return Routine2.Empty();
                    }
                }),
                Routine2.Func(() =>
                {
                    presentationCount.finishedPresentationCount++;
                })).EndTime(0.8f);
        }

        /// <summary>
        /// Shows the summoner's skill display while the summoner's cell fires its clock view;
        /// outside a clock-bomb traverse, or when the display is not a SkillDisplay, it returns an
        /// empty routine.
        /// </summary>
        public static IEnumerator ClockBombSummonEffect(ILocation summonerLocation, ModelVisitor mVisitor, ISkill summonerSkill)
        {
            if (!mVisitor.IsClockBombTraverse)
            {
                return Routine2.Empty();
            }

            var sSkillDisplay = SkillDisplayPresentation.CreateSkillDisplay(SkillDisplayType.NO_VALUE, summonerSkill, mVisitor) as SkillDisplay;
            if (sSkillDisplay == null)
            {
                return Routine2.Empty();
            }
            // The display joins the overlay now but is destroyed only when the inner chain reaches
            // its last step, after show, a 0.1 s wait and hide.
            sSkillDisplay.AddToDisplayList(true, Layer.OVERLAY);

            GameBoardCellView cell = GameBoardView.Instance.GetCellByLocation(summonerLocation);

            return Routine2.Parallel(
                cell.FireClockView(),
                Routine2.Serial(
                    sSkillDisplay.Show(),
                    Routine2.Wait(0.1f),
                    sSkillDisplay.Hide(),
                    Routine2.Func(sSkillDisplay.Destroy)
                )
            );
        }

        /// <summary>
        /// Takes a character from the pool and returns steps that register the card on the piece,
        /// apply the card's material, attach the character to the cell, record it in the battle's
        /// warm-up pool and warm up the secondary skill's prefabs.
        /// </summary>
        public static IEnumerator CreateSummoned(GamePiece piece, ICard card, GameBoardCellView cellView, int battleId, ISkill skill_primary, ModelVisitor mVisitor)
        {
            var uqId = card.UqId;
            var key = card.Id;

            var chara = BattleObjectPool.CharaPool.New();
            // Example: a pooled object named Chara for a card whose Id is 12 becomes Chara:smn:12.
            chara.name = chara.name + ":smn:" + key;

            return Routine2.Serial(
                SummonedToPiece(piece, card, skill_primary, mVisitor),

                Routine2.Wait(0.4f),

                chara.SetTex(SummonsRegistory.GetCharaMaterial(key)),

                Routine2.Func(() =>
                {
                    chara.ResetShader();

                    // A null cellView skips attaching the character, but the detail and the
                    // warm-up entry are still created.
                    if (cellView != null)
                    {
                        cellView.Chara = chara;
                    }

                    //Set Details.
                    BattlePresentation.CreateCharaDetail(piece, card, card.Id);

                    var warmUpPool = BattleWarmup.GetPool(battleId);

                    // The pool is keyed by the card's unique id, and an existing entry is kept, so
                    // the new character is not recorded; the skill warm-up step after this one
                    // still runs.
                    if (warmUpPool.ContainsKey(uqId))
                    {
                        return;
                    }

                    warmUpPool.Add(uqId, new CharaAssetPool(piece, chara));
                }),
                BattleWarmup.WarmUpPrefabs_Skill(battleId, card.UqId, card.Skill_Secondary)
            );
        }

        /// <summary>
        /// Registers the card's data on the piece and then sets its trap marker from the primary
        /// skill; a missing skill or visitor leaves the trap status untouched.
        /// </summary>
        static IEnumerator SummonedToPiece(GamePiece piece, ICard card, ISkill skill_primary, ModelVisitor mVisitor)
        {
            var uqId = card.UqId;
            var key = card.Id;

            return Routine2.Serial(
                piece.RegisterChara(key, uqId, card.Tribe, card.Skill_Secondary.Id, 1, card.HasRichVoice, card.CharacterVoice),
                Routine2.Func(() =>
                {
                    if (skill_primary == null || mVisitor == null)
                    {
                        return;
                    }

                    // A trap counts only while its skill is alive, meaning IsTrap is true and
                    // IsDead is false; whose turn it is goes along with it.
                    var isTrap = skill_primary.IsTrap && !skill_primary.IsDead;
                    piece.SetTrapStatus(isTrap, mVisitor.IsPlayersTurn);
                })
            );
        }


        /// <summary>
        /// Unlike the other helpers this is an iterator, so nothing, not even the load, starts
        /// until it is first advanced.
        /// </summary>
        static IEnumerator ShowSummonParticle(string fxName, Transform parent)
        {
            var loadOperation = AssetBundleUtils.LoadBattleParticle(fxName, true);
            // Polls once per frame until the asset-bundle load is no longer waiting.
            while (loadOperation.keepWaiting)
            {
                yield return null;
            }

            // On a load error the coroutine ends quietly, with no particle spawned and no summon
            // sound played.
            if (loadOperation.error != null)
            {
                yield break;
            }

            GameObject summonParticle = UnityEngine.Object.Instantiate(
                loadOperation.GetAsset<GameObject>()
            );

            // Parenting to the cell's transform and resetting local position, scale and rotation
            // places the particle exactly on the cell.
            summonParticle.transform.parent = parent;
            summonParticle.transform.localPosition = Vector3.zero;
            summonParticle.transform.localScale = Vector3.one;
            summonParticle.transform.localRotation = Quaternion.identity;

            // Unity destroys the particle 2.5 s after it spawns.
            UnityEngine.Object.Destroy(summonParticle, 2.5f);

            Assets.AudioManager.PlayAudioEvent("sfx_btl041");
        }

        /// <summary>
        /// Runs the primary skill's visuals in parallel: a skill display, keep-protection and
        /// undead effects when their checks pass, the on-board FX and a status icon; a null skill
        /// returns an empty routine.
        /// </summary>
        static IEnumerator ShowSkillEffect(ISkill skill, ModelVisitor mVisitor)
        {
            if (skill == null)
            {
                return Routine2.Empty();
            }

            // isKeep also requires skill.IsKeep, and isTakeDown also requires that the skill have
            // no FlippedSelf condition.
            var isBuff = SkillUtils.SkillVerification(skill, SkillVerificationType.PS_S);
            var isKeep = SkillUtils.SkillVerification(skill, SkillVerificationType.HL_S) && skill.IsKeep;
            var isTakeDown = SkillUtils.SkillVerification(skill, SkillVerificationType.PR_S) &&
                                    Skill.GetSkillCondition<FlippedSelf>(skill) == null;
            var isUndead = SkillUtils.SkillVerification(skill, SkillVerificationType.UND_S);

            var fxId = ParticleManager.GetFxIdBySkill(skill, mVisitor.TrapComboStatusManager);

            var fx = Routine2.Empty();

            // The skill display is skipped when the PS_S check passes or the keep check holds;
            // otherwise it is created now and then shown, hidden and destroyed in order.
            if (!isBuff && !isKeep)
            {
                var skillDisplay = SkillDisplayPresentation.CreateSkillDisplay(SkillDisplayType.NO_VALUE, skill, mVisitor) as SkillDisplay;
                if (skillDisplay != null)
                {
                    skillDisplay.AddToDisplayList(true, Layer.OVERLAY);

                    fx = Routine2.Serial(
                        skillDisplay.Show(),
                        skillDisplay.Hide(),
                        Routine2.Func(skillDisplay.Destroy)
                    );
                }
            }

            // Keep-protection effects are wrapped in Routine2.Lazy and so are built only when
            // reached, while the undead effects and board FX are built here; the board FX is drawn
            // as a clock only for keep skills that are not traps.
            return Routine2.Parallel(
                fx,
                isTakeDown
                    ? Routine2.Lazy(() => BattlePresentation.ShowKeepProtectionEffects(mVisitor, skill))
                    : Routine2.Empty(),
                isUndead
                    ? BattlePresentation.ShowUndeadEffects(mVisitor, skill)
                    : Routine2.Empty(),
                BattlePresentation.FXOnBoard(
                    mVisitor.PlayersRegion,
                    mVisitor.IsPlayersTurn,
                    skill: skill,
                    fxID: fxId,
                    localPos: Vector3.zero,
                    localScale: Vector3.one,
                    localRot: Quaternion.identity,
                    isClock: skill.IsKeep && !skill.IsTrap
                ),
                StatusIconPresentation.AddStatusIcon(skill, mVisitor.PlayersRegion)
            );
        }
    }
}
