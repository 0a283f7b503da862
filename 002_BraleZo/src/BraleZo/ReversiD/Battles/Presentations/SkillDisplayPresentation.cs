/*
 * Builds and tracks the on-screen popups that show skill, attack and cell-effect values during a
 * battle, and loads and unloads the SWF assets that hold skill names. Initialize must run before
 * any Create or Add call, since those write into the three static lists it makes; Destroy tears
 * the registered popups down and nulls the lists again. CreateSkillDisplays picks a display type
 * from each skill's type and calculation method, then CreateSkillDisplay turns the skill's value
 * from the ModelVisitor into a popup aimed at the right HP bar, split per piece when it spreads
 * over board pieces. Registered popups can later receive protection values through the
 * Add*Protection methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Presentations {
    public static class SkillDisplayPresentation {
        /// <summary>
        /// Every popup registered by CreateATKDisplay or CreateSkillDisplay; the two damage lists
        /// below hold subsets of it.
        /// </summary>
        private static List<ISkillDisplay> allSkillDisplays;
        /// <summary>
        /// Popups for plain attack damage, filled only by CreateATKDisplay; the target of
        /// AddPhysicalProtection.
        /// </summary>
        private static List<ISkillDisplay> damageAtkDisplays;
        /// <summary>
        /// Popups of DAMAGE-type skills registered by CreateSkillDisplay; the target of
        /// AddSkillProtection.
        /// </summary>
        private static List<ISkillDisplay> damageSkillDisplays;

        /// <summary>
        /// Path and SWF-name pairs that have been requested for loading; UnloadAllSkillNames
        /// force-unloads these and then empties the list.
        /// </summary>
        private static List<string[]> pathsAndSwfNames = new List<string[]>();

        private static Rect screenRange;

        public static void Initialize()
        {
            allSkillDisplays   = new List<ISkillDisplay>();
            damageAtkDisplays   = new List<ISkillDisplay>();
            damageSkillDisplays = new List<ISkillDisplay>();

            // 画面全体事前計算
            screenRange = new Rect(0, 0, Screen.width, Screen.height);
        }

        /// <summary>
        /// Gathers the name assets for each card's primary and secondary skill, skipping null and
        /// NullSkillDef entries, appends them to the recorded pairs and asks LinkageSWF to load the
        /// whole accumulated list, including pairs added by earlier calls. The returned yield
        /// instruction lets a coroutine wait for the load.
        /// </summary>
        public static CustomYieldInstruction LoadAllSkillNames(IEnumerable<ICard> cards)
        {
            pathsAndSwfNames = pathsAndSwfNames.Concat(
                cards.SelectMany(
                    card => new[] {
                        card.Skill_Primary,
                        card.Skill_Secondary
                    }
                    .Where(skillDef => skillDef != null && !(skillDef is NullSkillDef))
                    .Select(
                        skillDef => LinkageSWF.GetSkillNamePathAndSwfName(skillDef.Id)
                    )
                )
                .Distinct()
            ).ToList();
            return LinkageSWF.LoadSwfs(pathsAndSwfNames.ToArray());
        }

        /// <summary>
        /// Loads one skill's name asset as a coroutine step; the pair is recorded before the load
        /// starts, so a later UnloadAllSkillNames releases it too.
        /// </summary>
        public static IEnumerator LoadSkillName(string skillID)
        {
            var requestId = LinkageSWF.GetSkillNamePathAndSwfName(skillID);
            pathsAndSwfNames.Add(requestId);
            yield return LinkageSWF.LoadSwf(requestId);
        }

        public static void UnloadAllSkillNames()
        {
            if (pathsAndSwfNames != null) {
                LinkageSWF.ForceUnloadSwfs(pathsAndSwfNames.ToArray());
            }
            pathsAndSwfNames.Clear();
        }

        /// <summary>
        /// Calls Destroy on each popup in each list and then sets the lists to null, so Initialize
        /// has to run again before new popups can be registered.
        /// </summary>
        public static void Destroy()
        {
            DestroySkillDisplays(allSkillDisplays);
            allSkillDisplays = null;
            DestroySkillDisplays(damageAtkDisplays);
            damageAtkDisplays = null;
            DestroySkillDisplays(damageSkillDisplays);
            damageSkillDisplays = null;
        }

        /// <summary>
        /// A null list is ignored, which lets Destroy run before Initialize or a second time in a
        /// row.
        /// </summary>
        private static void DestroySkillDisplays(List<ISkillDisplay> disps)
        {
            if (disps == null) { return; }
            disps.ForEach(disp => {
                disp.Destroy();
            });
        }

        public static void AddPhysicalProtection(float protection)
        {
            AddProtections(damageAtkDisplays, protection);
        }

        public static void AddSkillProtection(float protection)
        {
            AddProtections(damageSkillDisplays, protection);
        }

        /// <summary>
        /// Merges both damage lists into a temporary list so one check covers the pair; the warning
        /// fires only when both are empty.
        /// </summary>
        public static void AddBothProtection(float protection)
        {
            var buff = damageAtkDisplays.Concat(damageSkillDisplays).ToList();
            AddProtections(buff, protection);
        }

        /// <summary>
        /// Pushes a protection value to each popup in the list; an empty list only logs a warning
        /// and changes nothing.
        /// </summary>
        private static void AddProtections(List<ISkillDisplay> list, float protection)
        {
            var count = list.Count;
            if (count == 0) {
                Debug.LogWarning("Try to protection value but any exist");
                return;
            }

            list.ForEach(sDisp => sDisp.AddProtection(protection));
        }

        /// <summary>
        /// Picks a display type per skill and builds it. The Select is lazy: popups are made, and
        /// registered in the static lists, only when the result is enumerated, and each new
        /// enumeration builds a fresh set.
        /// </summary>
        public static IEnumerable<ISkillDisplay> CreateSkillDisplays(List<ISkill> skills, ModelVisitor modelVisitor)
        {
            return skills.Select(skill => {
                // Skills of any other type, and HEAL or DAMAGE skills with none of the three
                // calculation methods, stay SINGLE and fall to the default branch in
                // CreateSkillDisplay.
                var dispType = SkillDisplayType.SINGLE;

                // Checked in this order, so a skill carrying more than one method is typed by the
                // first found: ByPiecesOnBoard, then ByTotalPieces, then ByFlip.
                var calcMe = skill.GetSkillCalcMethod<ByPiecesOnBoard> ();
                var calcAll = skill.GetSkillCalcMethod<ByTotalPieces> ();
                var calcFlip = skill.GetSkillCalcMethod<ByFlip>();

                switch(skill.Type) {
                case SkillType.HEAL:
                case SkillType.DAMAGE:
                    var isDamage = skill.Type == SkillType.DAMAGE;
                    if (calcMe != null) {
                        // Here any target other than SELF counts as the enemy side, so BOTH gets
                        // no type of its own for this method.
                        var target = calcMe.Target;
                        dispType = target == SkillTarget.SELF ?
                            (isDamage ? SkillDisplayType.DMG_COUNT_SELF : SkillDisplayType.HEAL_COUNT_SELF) :
                            (isDamage ? SkillDisplayType.DMG_COUNT_ENEMY : SkillDisplayType.HEAL_COUNT_ENEMY);
                    } else if (calcAll != null) {
                        // Unlike the branch above, BOTH gets its own type, and any other target
                        // yields NO_VALUE, which shows no number.
                        var target = calcAll.Target;
                        dispType = target ==   SkillTarget.SELF ?
                            (isDamage ? SkillDisplayType.DMG_COUNT_SELF :   SkillDisplayType.HEAL_COUNT_SELF) :
                            target == SkillTarget.ENEMY ?
                            (isDamage ? SkillDisplayType.DMG_COUNT_ENEMY :   SkillDisplayType.HEAL_COUNT_ENEMY) :
                            target == SkillTarget.BOTH ?
                            (isDamage ? SkillDisplayType.DMG_COUNT_BOTH :   SkillDisplayType.HEAL_COUNT_BOTH) :
                            SkillDisplayType.NO_VALUE;
                    } else if (calcFlip != null) {
                        dispType = isDamage ? SkillDisplayType.DMG_FLIP : SkillDisplayType.HEAL_FLIP;
                    }
                    break;
                case SkillType.DRAIN:
                    dispType = SkillDisplayType.DRAIN;
                    break;
                }

                return CreateSkillDisplay(dispType, skill, modelVisitor);
            });
        }

        /// <summary>
        /// Builds one popup per skill with a type chosen by the caller; lazy in the same way as the
        /// overload above.
        /// </summary>
        public static IEnumerable<ISkillDisplay> CreateSkillDisplays(SkillDisplayType dispType, IEnumerable<ISkill> skills, ModelVisitor modelVisitor)
        {
            return skills.Select(skill => CreateSkillDisplay(dispType, skill, modelVisitor));
        }

        /// <summary>
        /// Maps a skill type to the side it acts on, relative to whoever's turn it is: DAMAGE and
        /// POISON hit the opponent, COUNTER, HEAL and DRAIN act on the user, and any other type
        /// defaults to the opponent.
        /// </summary>
        private static SkillTarget GetDest(
            ISkill skill
        )
        {
            switch (skill.Type) {
                case SkillType.DAMAGE:
                case SkillType.POISON:
                    return SkillTarget.ENEMY;
                case SkillType.COUNTER:
                case SkillType.HEAL:
                case SkillType.DRAIN:
                    return SkillTarget.SELF;
                default:
                    return SkillTarget.ENEMY;
            }
        }

        /// <summary>
        /// Turns a relative side into a concrete HP bar. On the player's turn ENEMY means the enemy
        /// bar and SELF the player bar; on the enemy's turn the two swap.
        /// </summary>
        private static HpBar ResolveDest(
            SkillTarget dest,
            bool isPlayersTurn
        )
        {
            return dest == SkillTarget.ENEMY ?
                (
                    isPlayersTurn
                        ? EnemyUI.Instance.Hpbar
                        : PlayerUI.Instance.Hpbar
                ) : (
                    isPlayersTurn
                        ? PlayerUI.Instance.Hpbar
                        : EnemyUI.Instance.Hpbar
                )
            ;
        }

        /// <summary>
        /// Collects the transforms of the pieces on non-empty cells in the given region, or on
        /// every non-empty cell when the region is BOTH; the size of this list is the divisor for
        /// per-piece values.
        /// </summary>
        private static List<Transform> GetLocation(ModelVisitor modelVisitor, Region region)
        {
            var board = GameBoardView.Instance;
            var pieces = (
                    from cell in modelVisitor.Board.AllCells
                        where (!cell.IsEmpty)
                            && (region == Region.BOTH || cell.Region == region)
                    select board[cell.Col, cell.Row].Piece
            );
            return (from piece in pieces select piece.transform).ToList();
        }

        /// <summary>
        /// Transforms of the pieces on the cells flipped by the current move, taken from the
        /// visitor's flip lines.
        /// </summary>
        private static List<Transform> GetFlipPieceLocation(ModelVisitor modelVisitor)
        {
            var board = GameBoardView.Instance;
            var pieces = (
                from cell in modelVisitor.FLines.Flips
                    select board[cell.Col, cell.Row].Piece
            );
            return (from piece in pieces select piece.transform).ToList();
        }

        /// <summary>
        /// Takes an attack popup from the pool and aims it at the opponent of the side whose turn
        /// it is. The wrapper is registered in both the full list and the attack-damage list so
        /// physical protection and Destroy reach it; the caller gets the inner ATKDisplay.
        /// </summary>
        public static ATKDisplay CreateATKDisplay(float baseATK, SkillType skillType, bool isPlayersTurn, Rect? range = null)
        {
            var atkDisp = BattleObjectPool.ATKDispPool.New();
            atkDisp.Initialize(skillType, baseATK, isPlayersTurn ? (EnemyUI.Instance.Hpbar) : PlayerUI.Instance.Hpbar, true, range);

            var skillDisp = new SkillDisplay_NoSkill(atkDisp);
            allSkillDisplays.Add(skillDisp);
            damageAtkDisplays.Add(skillDisp);
            return skillDisp.DMGDisp;
        }

        public static ISkillDisplay CreateTrapDisplay(ISkill trap, ModelVisitor modelVisitor)
        {
            return CreateSkillDisplay(SkillDisplayType.NO_VALUE, trap, modelVisitor);
        }

        /// <summary>
        /// Builds one popup for a skill: computes its base value, picks the source cell and target
        /// HP bar, attaches enhancement factors and registers it when its type takes protection.
        /// Returns null when no EnemyUI instance exists, so callers must handle null.
        /// </summary>
        public static ISkillDisplay CreateSkillDisplay(
                SkillDisplayType dispType,
                ISkill skill,
                ModelVisitor modelVisitor)
        {
            if (EnemyUI.Instance == null) {
                return null;
            }

            List<Transform> locationList = null;
            GameObject cellView = null;
            var basePoint = default(float);
            var dest = GetDest(skill);

            // This local range shadows the static screenRange field. It starts below the enemy UI's
            // GuideRange.y and runs to the bottom of the screen, so these displays stay inside
            // that band and not the full-screen rect made in Initialize.
            var screenRange = new Rect(
                0, EnemyUI.Instance.GuideRange.y,
                Screen.width, Screen.height - EnemyUI.Instance.GuideRange.y
            );

            // Counter values are the counter value times the current attack with protection,
            // divided by the enhancement total. Example: a value of 0.5 and an attack of 200 give
            // 100 for the log; an enhancement total of 2 leaves a base of 50 on screen.
            if (dispType == SkillDisplayType.COUNTER_ATK) {
                var atkCounter = modelVisitor.GetProtectionOrCounterValue(skill) * modelVisitor.ATK_WithProtection;
                var atkd = modelVisitor.GetEnhanceTotal(skill);
                basePoint = atkCounter / atkd;

                // The KPI log receives the full amount, before the enhancement division.
                modelVisitor.AddKPILog(skill, atkCounter);
            } else if (dispType == SkillDisplayType.COUNTER_SKILLDMG) {
                var skillCounter = modelVisitor.GetProtectionOrCounterValue(skill) * modelVisitor.SkillDMG_WithProtection;
                var atkd = modelVisitor.GetEnhanceTotal(skill);
                basePoint = skillCounter / atkd;

                modelVisitor.AddKPILog(skill, skillCounter);
            } else {
                // Backstage popups have no board cell, so the cell lookup is skipped for them and
                // cellView stays null.
                if (
                    dispType != SkillDisplayType.BACKSTAGE 
                    && dispType != SkillDisplayType.BACKSTAGE_NO_VALUE
                ) {
                    cellView = GameBoardView
                        .Instance
                        .GetCellByLocation(skill.Location)
                        .gameObject;
                }

                // Value-less types keep basePoint at 0; the rest read the skill's effect value,
                // keyed by its UqId combined with IsPrimary, and divide by the enhancement total,
                // leaving the value before enhancement since the factors are attached separately
                // below.
                if (
                    dispType != SkillDisplayType.NO_VALUE
                    && dispType != SkillDisplayType.BACKSTAGE_NO_VALUE
                ) {
                    var effValue = modelVisitor.EffectToValue[skill.UqId + skill.IsPrimary];
                    var atkd = modelVisitor.GetEnhanceTotal(skill);
                    basePoint = effValue / atkd;
                }
            }

            // Invoked children of a composite skill are labelled by Name, every other skill by Id.
            var skillName = modelVisitor.IsInvokedCompositeChild(skill) ? skill.Name : skill.Id;

            // ダメージ表示
            ISkillDisplay skillDisplay;
            switch (dispType) {
                // The COUNT and FLIP cases share basePoint evenly across the pieces in the list.
                // Example: a base of 120 with four own pieces on the board gives 30 per piece.
                case SkillDisplayType.DMG_COUNT_SELF:
                    locationList = GetLocation(modelVisitor, modelVisitor.TurnRegion);
                    skillDisplay = new SkillDisplay_DMGByCount(
                        cellView, skillName, basePoint / locationList.Count,
                        ResolveDest(dest, modelVisitor.IsPlayersTurn),
                        locationList, screenRange
                   );
                    break;
                case SkillDisplayType.DMG_COUNT_ENEMY:
                    // The opposing region is found by inverting the turn region.
                    locationList = GetLocation(modelVisitor, modelVisitor.TurnRegion.InvertRegion());
                    skillDisplay = new SkillDisplay_DMGByCount(
                        cellView, skillName, basePoint / locationList.Count,
                        ResolveDest(dest, modelVisitor.IsPlayersTurn),
                         locationList, screenRange
                   );
                    break;
                case SkillDisplayType.DMG_COUNT_BOTH:
                    locationList = GetLocation(modelVisitor, Region.BOTH);
                    skillDisplay = new SkillDisplay_DMGByCount(
                        cellView, skillName, basePoint / locationList.Count,
                        ResolveDest(dest, modelVisitor.IsPlayersTurn),
                        locationList, screenRange
                   );
                    break;
                case SkillDisplayType.DMG_FLIP:
                    locationList = GetFlipPieceLocation(modelVisitor);
                    skillDisplay = new SkillDisplay_ByFlip(
                        cellView, skillName, basePoint / locationList.Count,
                        ResolveDest(dest, modelVisitor.IsPlayersTurn),
                        locationList, screenRange
                   );
                    break;
                case SkillDisplayType.HEAL_COUNT_SELF:
                    locationList = GetLocation(modelVisitor, modelVisitor.TurnRegion);
                    skillDisplay = new SkillDisplay_Corp(
                        cellView, skillName, basePoint / locationList.Count,
                        ResolveDest(dest, modelVisitor.IsPlayersTurn),
                        locationList, screenRange
                   );
                    break;
                case SkillDisplayType.HEAL_COUNT_ENEMY:
                    locationList = GetLocation(modelVisitor, modelVisitor.TurnRegion.InvertRegion());
                    skillDisplay = new SkillDisplay_Corp(
                        cellView, skillName, basePoint / locationList.Count,
                        ResolveDest(dest, modelVisitor.IsPlayersTurn),
                         locationList, screenRange
                   );
                    break;
                case SkillDisplayType.HEAL_COUNT_BOTH:
                    locationList = GetLocation(modelVisitor, Region.BOTH);
                    skillDisplay = new SkillDisplay_Corp(
                        cellView, skillName, basePoint / locationList.Count,
                        ResolveDest(dest, modelVisitor.IsPlayersTurn),
                        locationList, screenRange
                   );
                    break;
                case SkillDisplayType.HEAL_FLIP:
                    locationList = GetFlipPieceLocation(modelVisitor);
                    skillDisplay = new SkillDisplay_ByFlip(
                        cellView, skillName, basePoint / locationList.Count,
                        ResolveDest(dest, modelVisitor.IsPlayersTurn),
                        locationList, screenRange
                   );
                    break;
                // Drain is not split per piece: it takes the whole base value and gets two bars,
                // the target and the opposite one, plus the turn count.
                case SkillDisplayType.DRAIN:
                    skillDisplay = new SkillDisplay_Drain(
                        cellView, skillName, basePoint,
                        ResolveDest(dest, modelVisitor.IsPlayersTurn),
                        ResolveDest(dest != SkillTarget.SELF ? SkillTarget.SELF : SkillTarget.ENEMY,  modelVisitor.IsPlayersTurn),
                        modelVisitor.TurnCount, screenRange
                   );
                    break;
                // Shows the name with value 0 and the false flag, still anchored at the skill's
                // cell.
                case SkillDisplayType.NO_VALUE:
                    skillDisplay = new SkillDisplay(
                        cellView, skillName, 0,
                        ResolveDest(dest, modelVisitor.IsPlayersTurn),
                        false,
                        screenRange
                    );
                    break;
                case SkillDisplayType.BACKSTAGE:
                    skillDisplay = new SkillDisplay(
                        null, skillName, basePoint,
                        ResolveDest(dest, modelVisitor.IsPlayersTurn),
                        true, screenRange
                    );
                    break;
                // Unlike BACKSTAGE, this passes no screen range argument.
                case SkillDisplayType.BACKSTAGE_NO_VALUE:
                    skillDisplay = new SkillDisplay(
                        null, skillName, 0,
                        ResolveDest(dest, modelVisitor.IsPlayersTurn),
                        false
                   );
                    break;
                // Counter popups use the STRIPE84 number style and have no cell and no screen
                // range argument.
                case SkillDisplayType.COUNTER_ATK:
                case SkillDisplayType.COUNTER_SKILLDMG:
                    skillDisplay = new SkillDisplay(
                        null, NumberStyle.STRIPE84, skillName, basePoint,
                        ResolveDest(dest, modelVisitor.IsPlayersTurn),
                        true
                    );
                    break;
                // SINGLE and any other type not listed above show basePoint at the skill's cell.
                default:
                    skillDisplay = new SkillDisplay(
                        cellView, skillName, basePoint,
                        ResolveDest(dest, modelVisitor.IsPlayersTurn),
                        true, screenRange
                    );
                    break;
            }

            // A factor equal to 1 means no change and is not attached; bonus and penalty are each
            // added on their own when they differ from 1.
            modelVisitor.EnhanceValues.Calc(skill, (bonus, penalty) => {
                if (!ReversidUtils.IsEqualsDouble(bonus, 1D)) {
                    skillDisplay.AddEnhance(bonus);
                }
                if (!ReversidUtils.IsEqualsDouble(penalty, 1D)) {
                    skillDisplay.AddEnhance(penalty);
                }
            });

            // Value-less, backstage and counter popups are not registered, so protection calls and
            // Destroy never reach them; every other popup goes into the full list, and DAMAGE
            // skills also into the skill-damage list.
            switch (dispType) {
                case SkillDisplayType.NO_VALUE:
                case SkillDisplayType.BACKSTAGE:
                case SkillDisplayType.BACKSTAGE_NO_VALUE:
                case SkillDisplayType.COUNTER_ATK:
                case SkillDisplayType.COUNTER_SKILLDMG:
                    break;
                default:
                    allSkillDisplays.Add(skillDisplay);
                    if (skill.Type == SkillType.DAMAGE) {
                        damageSkillDisplays.Add(skillDisplay);
                    }
                    break;
            }

            return skillDisplay;
        }

        /// <summary>
        /// Builds an unregistered cell-bonus popup labelled "CELL_" plus the upper-cased tribe
        /// name, or "CELL_CHARA_BUFF" for Tribe.ALL, with value 0.
        /// </summary>
        public static ISkillDisplay CreateTribeCellBonus(GameObject cellView, Tribe tribe, HpBar dest)
        {
            var tribeString = tribe == Tribe.ALL ? "CHARA_BUFF" : tribe.ToString().ToUpper();
            var skillDisplay = new SkillDisplay(cellView, "CELL_" + tribeString, 0, dest, false);


            return skillDisplay;
        }

        /// <summary>
        /// The final flag is true only for the "CELL_DMG_A" and "CELL_DMG_B" types; the popup is
        /// not registered in any list, so Destroy does not reach it.
        /// </summary>
        public static ISkillDisplay CreateSpecialCellDisp(GameObject cellView, string type, int value, HpBar dest)
        {
            var skillDisplay = new SkillDisplay(
                cellView, type, value, dest,
                type == "CELL_DMG_A" || type == "CELL_DMG_B"
            );

            return skillDisplay;
        }

        /// <summary>
        /// A name-only popup with value 0 and no target HP bar; it is not registered, so Destroy
        /// does not reach it.
        /// </summary>
        public static ISkillDisplay CreateMiniSkillCutin(GameObject cellView, string skillId)
        {
            var cutIn = new SkillDisplay(cellView, skillId, 0, null, false);
            return cutIn;
        }
    }
}
