/*
 * Rules for powering up cards: whether a card can still be powered up, whether a candidate may
 * join the materials, and which warning a selected material triggers. ValidateMaterials runs its
 * checks in order and returns the first failure, using ImmutablePowerUpCheckModel to project the
 * target's level and gold cost from the current materials. Once the target is at max level, or
 * would reach it, only materials sharing a not-yet-maxed skill are accepted.
 * ValidateMaterialWhenChecked maps skill maxima and skill-rate changes to an alert status. Skills
 * are compared by Id, and both null and NullSkillDef count as absent.
 */
using BraleZo.ReversiD.Models;
using System.Collections.Generic;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class PowerUpValidation
    {
        /// <summary>
        /// With 8 materials already selected, IsMaxSelected blocks a ninth.
        /// </summary>
        public const int MAX_MATERIAL_CARDS = 8;

        /// <summary>
        /// 強化限界かどうかを返す
        /// </summary>
        public static CardDisableReason ValidatePowerUp(ImmutableCardModel card)
        {
            // カードが最大レベルでない場合は強化材料として使用可能
            if (!card.IsMaxLevel)
            {
                return CardDisableReason.OK;
            }

            // 通常スキルが上限解放していない場合は使用可能
            if (!IsMaxLevelSkill(card.Skill_Primary))
            {
                return CardDisableReason.OK;
            }

            // 拡張スキルが上限解放していない場合は使用可能
            if (!IsMaxLevelSkill(card.Skill_Secondary))
            {
                return CardDisableReason.OK;
            }

            // MAX_LEVEL only when the level and both skills are at max; a missing skill counts as
            // maxed.
            return CardDisableReason.MAX_LEVEL;
        }

        /// <summary>
        /// スキルが最大かを返す
        /// </summary>
        /// <param name="skill">Skill.</param>
        public static bool IsMaxLevelSkill(ISkillDef skill)
        {
            // スキルがない場合は最大扱い
            if (skill == null)
            {
                // Treating a missing skill as maxed lets a card with a single skill still reach
                // MAX_LEVEL.
                return true;
            }

            // 最大レベルの場合
            return skill.IsMaxLevel;
        }

        /// <summary>
        /// The checks run in this order: count limit, selecting the target itself, busy, protected,
        /// level cap with maxed skills, gold, full skill rates, then skill matching. The first one
        /// that fails is returned.
        /// </summary>
        public static CardDisableReason ValidateMaterials(
            ImmutablePowerUpCheckModel check,
            ImmutableCardModel powerUpCard,
            List<ImmutableCardModel> materials,
            ImmutableCardModel newMaterial,
            double currentSkillLevelUpRate,
            double currentComboSkillLevelUpRate
        )
        {
            // 最大素材数選択されていたら次は選択できない
            if (IsMaxSelected(materials))
            {
                return CardDisableReason.MAX_SELECTED;
            }

            // 同一のカードがSelectされようとしていたら
            if (powerUpCard.UqId == newMaterial.UqId)
            {
                // Compared by UqId, so only the same card instance is refused, not another card of
                // the same kind.
                return CardDisableReason.POWERUP_TARGET;
            }

            // 対象カードが出撃・待機じゃないか
            if (newMaterial.IsBusy)
            {
                return CardDisableReason.BUSY;
            }

            // 対象カードがカード保護されているか
            if (newMaterial.IsProtect)
            {
                return CardDisableReason.PROTECTED;
            }

            // 現在の強化に使用するカードを保護や選択解除した状態の、強化対象カードのレベルの強化が最大か取得
            var currentAfterAttainLevel = check.CalculateAtainLevelAfter(powerUpCard, materials);
            // The projection uses only the materials already selected, not newMaterial; for
            // example, a projected level of 50 with a MaxLevel of 50 makes the max-level branches
            // below apply.
            var isMaxAfterAttainLevel = currentAfterAttainLevel >= powerUpCard.MaxLevel;

            // 強化対象が最大レベルか、操作中にある状況で強化できるスキルレベルが最大に達している場合は他の判定を無視する
            if (powerUpCard.IsMaxLevel || isMaxAfterAttainLevel)
            {
                // スキルが既に最大レベルならば強化不可
                if (IsMaxLevelSkill(powerUpCard.Skill_Primary) && IsMaxLevelSkill(powerUpCard.Skill_Secondary)) {
                    // With both skills maxed, no material could raise anything.
                    return CardDisableReason.MAX_LEVEL;
                }
            }

            // 所持している強化に使用する所持コインが不足している場合
            if (IsShortGold(check, powerUpCard, materials))
            {
                // Gold is priced for the current list plus one more card; see ShortGold.
                return CardDisableReason.SHORT_GOLD;
            }

            // メインスキルとサブスキルが一致しているか
            var isSameMainSkill = IsNotNullAndSameSkill(powerUpCard.Skill_Primary, newMaterial.Skill_Primary);
            var isSameSubSkill = IsNotNullAndSameSkill(powerUpCard.Skill_Secondary, newMaterial.Skill_Secondary);

            // skillRate かつ comboSkillRate が 既に最大レベルならば強化不可
            if (powerUpCard.IsMaxLevel || isMaxAfterAttainLevel)
            {
                // Rates of 1.0 or more count as already full, so another material with the same
                // skill would add nothing.
                if (currentSkillLevelUpRate >= 1.0 && currentComboSkillLevelUpRate >= 1.0)
                {
                    // ロック予定のあるカードのスキルが同一なら強化不可
                    if (isSameMainSkill || isSameSubSkill)
                    {
                        return CardDisableReason.MAX_SKILL_RATE;
                    }
                }
            }

            // 強化対象のレベルが最大ならスキルが一致する素材のみ使用可能
            if (powerUpCard.IsMaxLevel || isMaxAfterAttainLevel)
            {
                // メインスキルが合致しているか
                if (powerUpCard.Skill_Primary != null && newMaterial.Skill_Primary != null && !powerUpCard.Skill_Primary.IsMaxLevel)
                {
                    if (isSameMainSkill)
                    {
                        // A matching main skill is enough only while the target's main skill is
                        // still below max.
                        return CardDisableReason.OK;
                    }
                }

                // サブスキルが合致しているか
                if (powerUpCard.Skill_Secondary != null && newMaterial.Skill_Secondary != null && !powerUpCard.Skill_Secondary.IsMaxLevel)
                {
                    if (isSameSubSkill)
                    {
                        // The same rule applies to the secondary skill, checked only if the main
                        // skill did not already accept.
                        return CardDisableReason.OK;
                    }
                }

                // メインもサブもスキルが一致していないなら「もっと強化できるので材料に使用できない」扱い
                return CardDisableReason.MISMATCH_SKILL;
            }

            // Below the level cap, any free, unprotected and affordable material is accepted
            // regardless of its skills.
            return CardDisableReason.OK;
        }

        /// <summary>
        /// 選択していた素材を選択解除した場合の再判定
        /// </summary>
        /// <returns>The material when checked.</returns>
        public static PowerUpMaterialStatus ValidateMaterialWhenChecked(
            ImmutableCardModel powerUpCard,
            ImmutableCardModel material,
            double beforeSkillRate,
            double beforeComboSkillRate,
            double currentSkillRate,
            double currentComboSkillRate
        )
        {
            // どちらのスキルも最大か
            var isMaxMainSkill = IsMaxLevelSkill(powerUpCard.Skill_Primary);
            var isMaxSubSkill = IsMaxLevelSkill(powerUpCard.Skill_Secondary);

            // パワーアップスキルと選択したカードのスキルが合っているか
            var isSameMainSkill = IsNotNullAndSameSkill(powerUpCard.Skill_Primary, material.Skill_Primary);
            var isSameSubSkill = IsNotNullAndSameSkill(powerUpCard.Skill_Secondary, material.Skill_Secondary);

            // 1.0 全部のスキルが最大な場合強化キャストカードからメインスキルとサブスキル合う場合
            if (isMaxMainSkill && isMaxSubSkill && isSameMainSkill && isSameSubSkill)
            {
                // Alerts run from broadest to narrowest, so a material matching both maxed skills
                // reports ALERT_MAX_ALL_SKILL rather than a single-skill alert.
                return PowerUpMaterialStatus.ALERT_MAX_ALL_SKILL;
            }

            // 2.1 強化キャラのメインスキル（特性スキル）を確認。メインスキルを最大解放していた場合。
            // 2.2 素材キャラのメインスキルが、強化キャラクターのメインスキルと合っているか。
            if (isMaxMainSkill && isSameMainSkill)
            {
                return PowerUpMaterialStatus.ALERT_MAX_SKILL;
            }

            // 3.1 強化キャラのサブスキル（特性スキル）を確認。サブスキルを最大解放していた場合。
            // 3.2 素材キャラのサブスキルが、強化キャラクターのサブスキルと合っているか。
            if (isMaxSubSkill && isSameSubSkill)
            {
                return PowerUpMaterialStatus.ALERT_MAX_COMBO_SKILL;
            }

            // 4.1 強化キャラのパワーが最大まで強化され、
            if (
                    beforeSkillRate >= 1.0 && beforeComboSkillRate >= 1.0 
                    && currentSkillRate > beforeSkillRate && currentComboSkillRate > beforeComboSkillRate
            )
            {
                // 4.2 素材キャラのメインスキルが、強化キャラクターのメインスキルと合っているか。
                if (isSameMainSkill)
                {
                    // 4.3 素材キャラのサブスキルが、強化キャラクターのサブスキルと合っているか。
                    if (isSameSubSkill)
                    {
                        // Needs both rates full beforehand and both rising, for example 1.0 to 1.2
                        // and 1.0 to 1.1, with both skills matching.
                        return PowerUpMaterialStatus.ALERT_MAX_ALL_SKILL_RATE;
                    }
                }
            }

            // 5.1 強化キャラのメインスキルレベルが、強化キャラのメインスキルレベル上限値を超えるような強化結果となる場合
            if (beforeSkillRate >= 1.0 && currentSkillRate > beforeSkillRate)
            {
                // 5.2 素材キャラのメインスキルと一致している場合
                if (isSameMainSkill)
                {
                    // For example, a main rate going from 1.0 to 1.3 with a matching main skill.
                    return PowerUpMaterialStatus.ALERT_MAX_SKILL_RATE;
                }
            }

            // 6.1 強化キャラのコンボスキルレベルが、強化キャラのコンボスキルレベル上限値を超えるような強化結果となる場合
            if (beforeComboSkillRate >= 1.0 && currentComboSkillRate > beforeComboSkillRate)
            {
                // 6.2 素材キャラのサブスキルと一致している場合
                if (isSameSubSkill)
                {
                    // For example, a combo rate going from 1.0 to 1.5 with a matching sub skill.
                    return PowerUpMaterialStatus.ALERT_MAX_COMBO_SKILL_RATE;
                }
            }

            return PowerUpMaterialStatus.OK;
        }

        /// <summary>
        /// nullじゃ無くて一致しているか
        /// </summary>
        public static bool IsNotNullAndSameSkill(ISkillDef skill_1, ISkillDef skill_2)
        {
            // NullSkillDef and a plain null both stand for an absent skill and never match.
            if (skill_1 == null || skill_1 is NullSkillDef)
            {
                return false;
            }
            if (skill_2 == null || skill_2 is NullSkillDef)
            {
                return false;
            }
            // Matching is by Id, so two different skill objects with the same Id count as the same
            // skill.
            return skill_1.Id == skill_2.Id;
        }

        /// <summary>
        /// ゴールドが足りないかを返す
        /// </summary>
        public static bool IsShortGold(ImmutablePowerUpCheckModel check, ImmutableCardModel powerUpCard, List<ImmutableCardModel> materials)
        {
            // Only a positive shortfall fails; holding exactly the needed gold gives 0 and passes.
            return ShortGold(check, powerUpCard, materials) > 0L;
        }

        /// <summary>
        /// ゴールドが足りないかを返す
        /// </summary>
        public static long ShortGold(ImmutablePowerUpCheckModel check, ImmutableCardModel powerUpCard, List<ImmutableCardModel> materials)
        {
            // Asks for the cost at one more than the current material count; for example, 3
            // materials request the cost for 4, and a cost of 1200 against 1000 gold returns 200.
            var needGold = check.CalculateNeedGold(powerUpCard, materials.Count + 1);
            return needGold - UserManager.Instance.User.Gold;
        }

        /// <summary>
        /// 最大素材数選択されたかを返す
        /// </summary>
        public static bool IsMaxSelected(List<ImmutableCardModel> materials)
        {
            // Uses the shared 8-card limit, so ValidateMaterials and callers agree on the cap.
            return materials.Count >= PowerUpValidation.MAX_MATERIAL_CARDS;
        }
    }
}
