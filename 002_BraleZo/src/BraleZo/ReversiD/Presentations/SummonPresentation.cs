/*
 * Plays the summoning of a card onto a board cell as a coroutine chain: a summon particle, the
 * summoned character set on the cell's piece, and the effects of the skill created for it. The
 * card is registered on the cell and the started counter is incremented as soon as Presentation is
 * called. The finished counter rises only once the chain has run, so the gap between the two
 * counts the summons still playing.
 */
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Scenes.Battle;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;

namespace BraleZo.ReversiD.Presentations
{
    public static class SummonPresentation
    {
        public static IEnumerator Presentation(SummonInfo info, ModelVisitor mVisitor, bool isMultiple, SummonPresentationCount presentationCount)
        {
            var summoned = info.Summoned;
            var cell = info.TargetCell;
            // Returning before the counter is incremented keeps the started and finished counts
            // balanced when no cell is given.
            if (cell == null)
            {
                Debug.LogError("[Summon] TargetCell is null");
                return Routine2.Empty();
            }
            cell.RegisterCard(summoned);

            // SkillGeneratorみたいなSkillに対応するために、カードを召喚してから生成したスキルで演出する
            var cellView = GameBoardView.Instance[cell.Col, cell.Row];
            var piece = cellView.Piece;
            var battleId = mVisitor.Battle.BattleID;
            var skill_primary = info.CreatedSkill_Primary;

            presentationCount.presentationCount++;
            // A single summon uses the long particle and multiple summons the short one; the steps
            // run one after another with waits between them.
            return Routine2.Serial(
                    Routine2.Wait(0.2f),
                    ShowSummonParticle(!isMultiple ? "SMN_FX_LONG" : "SMN_FX_SHORT", cellView.transform),
                    Routine2.Wait(0.4f),
                    CreateSummoned(piece, summoned, cellView, battleId, skill_primary, mVisitor),
                    // PS(production skill)のエフェクト演出（スキル名など）
                    ShowSkillEffect(skill_primary, mVisitor),
                    Routine2.Func(() =>
                    {
                        presentationCount.finishedPresentationCount++;
                    })
                ).EndTime(0.8f);
        }

        public static IEnumerator CreateSummoned(GamePiece piece, ICard card, GameBoardCellView cellView, int battleId, ISkill skill_primary, ModelVisitor mVisitor)
        {
            var uqid = card.UqId;
            var cardId = card.Id;

            // The character object is taken from the pool when CreateSummoned is called, before
            // the returned routine runs, and the card id is appended to its name.
            var chara = BattleObjectPool.CharaPool.New();
            chara.name = chara.name + ":smn:" + cardId;

            // Order: the piece gets the character data and trap status, then after a wait the
            // texture is set, then the character is attached and pooled, and finally the secondary
            // skill prefabs are warmed up.
            return Routine2.Serial(
                SummonedToPiece(piece, card, skill_primary, mVisitor),

                Routine2.Wait(0.4f),
                chara.SetTex(SummonsRegistory.GetCharaMaterial(cardId)),
                Routine2.Func(() =>
                {
                    chara.ResetShader();
                    if (cellView != null)
                    {
                        cellView.Chara = chara;
                    }

                    // chara detail
                    BattlePresentation.CreateCharaDetail(piece, card, card.Id);

                    var pool = BattleWarmup.GetPool(battleId);
                    // If this unique id is already pooled, the existing entry is kept and the new
                    // character is not added.
                    if (pool.ContainsKey(uqid))
                    {
                        return;
                    }

                    pool.Add(uqid, new CharaAssetPool(piece, chara));
                }),
                
                BattleWarmup.WarmUpPrefabs_Skill(battleId, card.UqId, card.Skill_Secondary)
            );
        }

        private static IEnumerator SummonedToPiece(GamePiece piece, ICard card, ISkill skill_primary, ModelVisitor mVisitor)
        {
            var uqId = card.UqId;
            var cardId = card.Id;
            
            return Routine2.Serial(
                piece.RegisterChara(cardId, uqId, card.Tribe, card.Skill_Secondary.Id, 1, false, null),
                Routine2.Func(() =>
                {
                    // Without a primary skill or a visitor, the trap status is left as it is.
                    if (skill_primary == null || mVisitor == null) return;
                    // HACK: 召喚したターンに停止したカードが一瞬だけ通常表示になってしまう問題の解消 OnCutinAppear で停止状態を更新しています
                    var isStop = skill_primary.IsTrap && !skill_primary.IsDead;
                    piece.SetTrapStatus(isStop, mVisitor.IsPlayersTurn);
                })
            );
        }

        private static IEnumerator ShowSummonParticle(string fxName, Transform parent)
        {
            var op = AssetBundleUtils.LoadBattleParticle(fxName, true);
            while (op.keepWaiting) yield return null;
            // On a load error nothing is shown and no sound plays.
            if (op.error != null) yield break;

            var fx = UnityEngine.Object.Instantiate(op.GetAsset<GameObject>());
            fx.transform.parent = parent;

            // Resetting the local transform puts the particle at the cell's origin at unit scale;
            // it is destroyed 2.5 seconds later.
            fx.transform.localPosition = Vector3.zero;
            fx.transform.localScale = Vector3.one;
            fx.transform.localRotation = Quaternion.identity;
            GameObject.Destroy(fx, 2.5f);

            AudioManager.PlayAudioEvent("sfx_btl041");
        }

        private static IEnumerator ShowSkillEffect(ISkill skill, ModelVisitor mVisitor)
        {
            if (skill == null) return Routine2.Empty();

            // スキルの種類ごとにフラグ推論をする
            var isAny = SkillUtils.SkillVerification(skill, SkillVerificationType.PS_S);
            bool isHpOrLifeChange = SkillUtils.SkillVerification(skill, SkillVerificationType.HL_S) && skill.IsKeep;
            // Protection effects are shown only for PR_S skills that have no FlippedSelf
            // condition.
            bool isProtect_isNotFinalize =
                SkillUtils.SkillVerification(skill, SkillVerificationType.PR_S)
                && Skill.GetSkillCondition<FlippedSelf>(skill) == null;
            bool isUndead = SkillUtils.SkillVerification(skill, SkillVerificationType.UND_S);

            var fxId = ParticleManager.GetFxIdBySkill(skill);

            var presentationEffectParallel = Routine2.Empty();
            // The skill display is built only when the skill is neither PS_S nor a kept HL_S
            // skill; it is added to the overlay layer, then shown, hidden and destroyed in turn.
            if (!isAny && !isHpOrLifeChange)
            {
                var damageDisplay = SkillDisplayPresentation.CreateSkillDisplay(SkillDisplayType.NO_VALUE, skill, mVisitor) as SkillDisplay;
                if (damageDisplay != null)
                {
                    UniSWFUtils.AddToDisplayList(damageDisplay, true, Layer.OVERLAY);
                    presentationEffectParallel = Routine2.Serial(
                        damageDisplay.Show(),
                        damageDisplay.Hide(),
                        Routine2.Func(damageDisplay.Destroy)
                    );
                }
            }
            // All effects run in parallel. The protection effect is deferred through
            // Routine2.Lazy, while the others are built here. The board FX gets true as its last
            // argument only for kept skills that are not traps.
            return Routine2.Parallel(
                presentationEffectParallel,
                isProtect_isNotFinalize ? Routine2.Lazy(() => BattlePresentation.ShowKeepProtectionEffects(mVisitor, skill)) : Routine2.Empty(),
                isUndead ? BattlePresentation.ShowUndeadEffects(mVisitor, skill) : Routine2.Empty(),
                BattlePresentation.FXOnBoard(
                    mVisitor.PlayersRegion, mVisitor.IsPlayersTurn, skill, fxId,
                    Vector3.zero, Vector3.one, Quaternion.identity, skill.IsKeep && !skill.IsTrap),
                BattlePresentation.AddStatusIcon(skill, mVisitor.PlayersRegion)
            );
        }
    }
}
