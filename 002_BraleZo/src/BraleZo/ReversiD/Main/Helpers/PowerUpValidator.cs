/*
 * Power-up rules exposed as static methods, plus a thin instance wrapper. The static methods
 * decide whether a card can be powered up at all, how a chosen material affects skill levels,
 * rates and plus values, the gold shortfall and material count, and whether a material is a skill
 * fairy for the primary or combo slot. An instance holds a DeckValidator and lazily creates one
 * PowerUpMaterialValidator. ValidateMaterials and GetValidationUselessMessage both reuse it, and
 * each call replaces its cached state. Null skills count as maxed and never count as matching.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// パワーアップメイン処理のバリデータ
    /// MVCするにはちょっとアレな部分が割とあるので大人しくstaticに
    /// </summary>
    public class PowerUpValidator
    {
        // パワーアップの素材に使える上限
        public const int MAX_MATERIAL_CARDS = 8;

        // 最終チェッ用
        private PowerUpMaterialValidator mMaterialValidtor;

        public PowerUpValidator(DeckValidator deckValidator)
        {
            // This deck validator is passed to every material check made through this instance.
            DeckValidator = deckValidator;
        }

        public static void ShowDisablePowerUpCheckAlertIfRequired(pumpkin.display.DisplayObjectContainer container_mc,
            ImmutableCardModel targetCard,
            Action<bool> callback)
        {
            // Calls back true synchronously when the card can be powered up. For the two known
            // reasons, it shows an alert in container_mc and calls back false only when the alert
            // handler runs. Any other reason is logged and calls back false at once.
            var disableReason = GetPowerUpDisableReason(targetCard);
            if (disableReason == CardDisableReason.OK)
            {
                callback(true);
                return;
            }

            switch (disableReason)
            {
                case CardDisableReason.REINFORCE_CARDTYPE:
                    AlertsFactory.CreatePowerUpReinforeceType(container_mc,
                        (alert, index) =>
                        {
                            callback(false);
                        });
                    break;

                case CardDisableReason.MAX_LEVEL:
                    AlertsFactory.CreatePowerUpMaxLevelAlready(container_mc,
                        (alert, index) =>
                        {
                            callback(false);
                        });
                    break;

                default:
                    Debug.LogError("Invalid reason = " + disableReason);
                    callback(false);
                    break;
            }
        }

        public static CardDisableReason GetPowerUpDisableReason(ImmutableCardModel card)
        {
            // Reinforce-type cards are rejected first. Otherwise the card is allowed while any one
            // of level, primary skill, combo skill, HP plus or ATK plus can still grow. For
            // example, a max-level card with maxed skills and HPPlus 5 of MaxHPPlus 10 returns OK.
            if (card.CardType == StaticData.Instance.ReinforceCardType)
            {
                return CardDisableReason.REINFORCE_CARDTYPE;
            }

            if (!card.IsMaxLevel)
            {
                return CardDisableReason.OK;
            }

            if (!IsMaxLevelSkill(card.Skill_Primary))
            {
                return CardDisableReason.OK;
            }

            if (!IsMaxLevelSkill(card.Skill_Secondary))
            {
                return CardDisableReason.OK;
            }

            if (card.HPPlus < card.MaxHPPlus)
            {
                return CardDisableReason.OK;
            }

            if (card.AttackPlus < card.MaxAttackPlus)
            {
                return CardDisableReason.OK;
            }

            return CardDisableReason.MAX_LEVEL;
        }

        public static bool IsMaxLevelSkill(ISkillDef skill)
        {
            // スキルが割り当てれられてない場合は、絶対にLvアップしない。
            // 加算側にはisSameSkillによってある程度ガードされているので、ここで破棄しても問題ない
            if (skill == null)
            {
                // A missing skill is reported as max, so it is never treated as a path for growth.
                return true;
            }

            return skill.IsMaxLevel;
        }

        /// <summary> 
        /// チェック予約中素材の状態
        /// </summary>
        public static List<PowerUpMaterialStatus> GetPowerUpMaterialStatusWhenCheckedPlus(
            ImmutableCardModel baseCard,
            ImmutableCardModel material,
            int addHPPlus,
            int addATKPlus,
            int currentHPPlus,
            int currentATKPlus)
        {
            // HP+を持っているか
            var hasPlus = (material.HPPlus > 0 || material.AttackPlus > 0);

            // ぱふーが+上限値なら＋持ちで重複防止フラグ
            var alredyOverflowHPPlus = baseCard.HPPlus >= baseCard.MaxHPPlus && addHPPlus > 0;
            // The ALREADY_OVERFLOW flags mean the base card is at its cap and the material still
            // adds some. The OVERFLOW flags mean the base value plus currentHPPlus or
            // currentATKPlus exceeds the cap. Example: MaxHPPlus 10, HPPlus 6 and currentHPPlus 5
            // give 10-6-5 = -1, so OVERFLOW_HP_PLUS applies when addHPPlus > 0.
            var alredyOverflowATKPlus = baseCard.AttackPlus >= baseCard.MaxAttackPlus && addATKPlus > 0;

            // ぱふーにマテリアルを足すと＋上限値超えるなら＋持ちで重複防止フラグ
            var overflowHPPlus = (baseCard.MaxHPPlus - baseCard.HPPlus - currentHPPlus) < 0 && addHPPlus > 0;
            var overflowATKPlus = (baseCard.MaxAttackPlus - baseCard.AttackPlus - currentATKPlus) < 0 && addATKPlus > 0;

            var statuses = new List<PowerUpMaterialStatus>();
            // HAS_PLUS depends only on the material's own plus values, not on the add or current
            // amounts.
            if (hasPlus)
            {
                statuses.Add(PowerUpMaterialStatus.HAS_PLUS);
            }

            if (alredyOverflowHPPlus)
            {
                statuses.Add(PowerUpMaterialStatus.ALREADY_OVERFLOW_HP_PLUS);
            }

            if (alredyOverflowATKPlus)
            {
                statuses.Add(PowerUpMaterialStatus.ALREADY_OVERFLOW_ATK_PLUS);
            }

            // An OVERFLOW status is added only when the matching ALREADY_OVERFLOW status is
            // absent, so at most one status from each pair appears.
            if (!alredyOverflowHPPlus && overflowHPPlus)
            {
                statuses.Add(PowerUpMaterialStatus.OVERFLOW_HP_PLUS);
            }

            if (!alredyOverflowATKPlus && overflowATKPlus)
            {
                statuses.Add(PowerUpMaterialStatus.OVERFLOW_ATK_PLUS);
            }

            return statuses;
        }
        
        /// <summary> 
        /// チェック予約中素材の状態
        /// </summary>
        public static List<PowerUpMaterialStatus> GetPowerUpMaterialStatusWhenChecked(
            ImmutableCardModel powerUpCard,
            ImmutableCardModel material,
            double beforeSkillRate,
            double beforeComboSkillRate,
            double currentSkillRate,
            double currentComboSkillRate)
        {
            // Statuses are added in a fixed order: usage flags first, then max-skill warnings,
            // then rate warnings.
            var statuses = new List<PowerUpMaterialStatus>();

            // 使用中か
            var isUsingDeck = material.IsBusy;
            var isUsingHelper = UserManager.Instance.User.Helper.IsExist(material);

            // データ取得
            var isMaxSkill = IsMaxLevelSkill(powerUpCard.Skill_Primary);
            var isMaxComboSkill = IsMaxLevelSkill(powerUpCard.Skill_Secondary);
            // A material matches a skill either by a non-null skill with the same id or by being a
            // fairy for that slot. All four warnings below require such a match.
            var isSameSkill = IsNotNullAndSameSkill(powerUpCard.Skill_Primary, material.Skill_Primary);
            var isSameComboSkill = IsNotNullAndSameSkill(powerUpCard.Skill_Secondary, material.Skill_Secondary);
            bool isSkillFairy = ValidateSkillFairy(powerUpCard, material);
            bool isComboSkillFairy = ValidateComboSkillFairy(powerUpCard, material);

            if (isUsingDeck)
            {
                statuses.Add(PowerUpMaterialStatus.USING_DECK);
            }

            if (isUsingHelper)
            {
                statuses.Add(PowerUpMaterialStatus.USING_HELPER);
            }

            // 最大スキルLVを同じのを連続させようとしているか
            // レベルアップスキルセットが最大スキルの場合のみ
            // Xxx素材で無いならskillは対応しないので、そちらも見る
            if (isMaxSkill)
            {
                if (isSameSkill || isSkillFairy)
                {
                    statuses.Add(PowerUpMaterialStatus.ALERT_MAX_SKILL);

                }
            }

            // 最大コンボスキルLVを同じものを連続させようとしているか
            // レベルアップコンボスキルセットが最大コンボスキルの場合のみ
            // Xxx素材で無いならskillは対応しないので、そちらも見る
            if (isMaxComboSkill)
            {
                if (isSameComboSkill || isComboSkillFairy)
                {
                    statuses.Add(PowerUpMaterialStatus.ALERT_MAX_COMBO_SKILL);
                }
            }

            // 最大スキルレベルアップ確率であることを知らせるアラート
            // 既に最大の場合は少し挙動が異なる
            if (beforeSkillRate >= 1.0f && currentSkillRate > beforeSkillRate)
            {
                // A rate warning needs the rate to have been 1.0 or more before this material and
                // to rise further with it. For example, before 1.0 and current 1.2 warns, while
                // before 0.8 and current 1.2 does not.
                if (isSameSkill || isSkillFairy)
                {
                    statuses.Add(PowerUpMaterialStatus.ALERT_MAX_SKILL_RATE);
                }
            }

            // 最大コンボスキルレベルアップ確率であることを知らせるアラート
            // 既に最大の場合は少し挙動が異なる
            if (beforeComboSkillRate >= 1.0f && currentComboSkillRate > beforeComboSkillRate)
            {
                if (isSameComboSkill || isComboSkillFairy)
                {
                    statuses.Add(PowerUpMaterialStatus.ALERT_MAX_COMBO_SKILL_RATE);
                }
            }
            return statuses;
        }

        /// <summary>
        /// nullスキルか
        /// </summary>
        public static bool IsNullSkill(ISkillDef skill)
        {
            // Only a NullSkillDef instance counts here; callers check for a null reference
            // separately.
            return skill is NullSkillDef;
        }

        /// <summary>
        /// スキルのnullチェックを行い、スキルが同じかを返す
        /// </summary>
        public static bool IsNotNullAndSameSkill(ISkillDef skill_1, ISkillDef skill_2)
        {
            // 片方がnullスキルなら弾く
            if (skill_1 == null || IsNullSkill(skill_1))
            {
                // Both sides must be real skills before their ids are compared.
                return false;
            }

            // もう片方がnullスキルなら弾く
            if (skill_2 == null || IsNullSkill(skill_2))
            {
                return false;
            }

            // nullじゃないなら、IDで判断する
            return skill_1.Id == skill_2.Id;
        }

        /// <summary>
        /// ゴールド不足か
        /// </summary>
        public static bool IsShortGold(
            ImmutablePowerUpCheckModel check,
            ImmutableCardModel powerUpCard,
            List<ImmutableCardModel> materials)
        {
            // A shortfall of zero, where gold exactly equals the cost, is not short.
            return (ShortGold(check, powerUpCard, materials) > 0);
        }

        /// <summary>
        /// 不足してるゴールド値
        /// </summary>
        public static long ShortGold(ImmutablePowerUpCheckModel check,
            ImmutableCardModel powerUpCard,
            List<ImmutableCardModel> materials)
        {
            // The result is negative when the user has spare gold. For example, a need of 1000
            // with 1200 gold gives -200.
            var needGold = check.CalculateNeedGold(powerUpCard, (materials.Count + 1)); // ＋１はチェック時点の素材カード
            return needGold - UserManager.Instance.User.Gold;
        }

        /// <summary>
        /// 選択素材上限に達したか
        /// </summary>
        public static bool IsMaxSelected(List<ImmutableCardModel> materials)
        {
            // True at 8 or more materials, which blocks adding a ninth.
            return materials.Count >= MAX_MATERIAL_CARDS;
        }

        /// <summary>
        /// スキル進化フェアリーかどうか
        /// </summary>
        public static bool ValidateSkillFairy(ICard powerUpCard, ICard material)
        {
            // 空は選択できない
            if(IsNullSkill(powerUpCard.Skill_Primary))
            {
                return false;
            }

            // The material is a fairy for this slot when its extension info yields a positive
            // value.
            return GetSkillFairyLevelUpRate(powerUpCard, material) > 0;
        }

        /// <summary>
        /// コンボスキル進化フェアリーかどうか
        /// </summary>
        public static bool ValidateComboSkillFairy(ICard powerUpCard, ICard material)
        {
            // 空は選択できない
            if(IsNullSkill(powerUpCard.Skill_Secondary))
            {
                return false;
            }

            return GetComboSkillFairyLevelUpRate(powerUpCard, material) > 0;
        }

        /// <summary>
        /// 進化するスキルフェアリーのスキルLv上昇量を取得する
        /// </summary>
        public static float GetSkillFairyLevelUpRate(ICard powerUpCard, ICard material)
        {
            // The material's primary skill is examined for SKILL extensions, and its secondary
            // skill is examined for COMBO extensions.
            return GetSkillFairyLevelUpRate(powerUpCard, material.Skill_Primary, ExtentionTarget.SKILL);
        }

        /// <summary>
        /// 進化するスキルフェアリーのコンボスキルLv上昇量を取得する
        /// </summary>
        public static float GetComboSkillFairyLevelUpRate(ICard powerUpCard, ICard material)
        {
            return GetSkillFairyLevelUpRate(powerUpCard, material.Skill_Secondary, ExtentionTarget.COMBO);
        }

        /// <summary>
        /// パフォがリスト、つまりスキル進化対象になるかを判定する
        /// </summary>
        public static bool IsSkillFairyCard(ICard card)
        {
            // True if either skill has available extension info, regardless of target slot or
            // tribe. This is broader than ValidateSkillFairy.
            if(SkillExtendUtils.GetExtentionInfo(card.Skill_Primary).IsAvarable)
            {
                return true;
            }

            if(SkillExtendUtils.GetExtentionInfo(card.Skill_Secondary).IsAvarable)
            {
                return true;
            }

            // それ以外
            return false;
        }

        /// <summary>
        /// スキルレベルアップカードスロットが有効かの判定を行う。
        /// </summary>
        /// <param name="baseCard">パワーアップ対象カード</param>
        /// <param name="materialCard">素材カード</param>
        public static bool IsValidSkillLevelUpMaterial(ICard baseCard, ICard materialCard)
        {
            // スキルが同じならOK
            bool isSameSkill = IsNotNullAndSameSkill(baseCard.Skill_Primary, materialCard.Skill_Primary);
            // A same-id match is accepted before any fairy check.
            if(isSameSkill)
            {
                return true;
            }

            // フェアリーカードならOK
            return ValidateSkillFairy(baseCard, materialCard);
        }

        /// <summary>
        /// コンボスキルレベルアップカードスロットが有効かの判定を行う。
        /// </summary>
        /// <param name="baseCard">パワーアップ対象カード</param>
        /// <param name="materialCard">素材カード</param>
        public static bool IsValidComboSkillLevelUpMaterial(ICard baseCard, ICard materialCard)
        {
            // スキルが同じならOK
            bool isSameSkill = IsNotNullAndSameSkill(baseCard.Skill_Secondary, materialCard.Skill_Secondary);
            if(isSameSkill)
            {
                return true;
            }

            // フェアリーカードならOK
            return ValidateComboSkillFairy(baseCard, materialCard);
        }

        /// <summary>
        /// デッキバリデータ
        /// </summary>
        public DeckValidator DeckValidator
        {
            get; private set;
        }

        /// <summary>
        /// 素材が有効か
        /// </summary>
        public CardDisableReason ValidateMaterials(
            ImmutablePowerUpCheckModel check,
            ImmutableCardModel powerUpCard,
            List<ImmutableCardModel> materials,
            ImmutableCardModel newMaterial)
        {
            // Created on first use and kept, so later calls reuse the same validator, whose state
            // Update overwrites.
            if (mMaterialValidtor == null)
            {
                mMaterialValidtor = new PowerUpMaterialValidator();
            }

            var reason = mMaterialValidtor.Validate(DeckValidator, check, powerUpCard, materials, newMaterial);
            return reason;
        }

        public string GetValidationUselessMessage(
            ImmutablePowerUpCheckModel check,
            ImmutableCardModel powerUpCard,
            List<ImmutableCardModel> materials,
            ImmutableCardModel newMaterial)
        {
            if (mMaterialValidtor == null)
            {
                mMaterialValidtor = new PowerUpMaterialValidator();
            }

            // Returns an empty string when the material has no useless reasons.
            var message = mMaterialValidtor.GetDisableUselessMessage(DeckValidator, check, powerUpCard, materials, newMaterial);
            return message;
        }

        /// <summary>
        /// スキル進化フェアリーによるLv上昇量を取得する
        /// </summary>
        private static float GetSkillFairyLevelUpRate(ICard powerUpCard, ISkillDef skill, ExtentionTarget target)
        {
            // ベースカードのスキル
            if(target == ExtentionTarget.SKILL &&
                IsNullSkill(powerUpCard.Skill_Primary))
            {
                // Returns 0 when the base card lacks a skill in the requested slot.
                return 0.0f;
            }

            // ベースカードのコンボスキル
            if(target == ExtentionTarget.COMBO &&
                IsNullSkill(powerUpCard.Skill_Secondary))
            {
                return 0.0f;
            }

            // 素材カードのスキル
            ExtentionInfo extendInfo = SkillExtendUtils.GetExtentionInfo(skill);

            // スキル拡張対象じゃない
            if(!extendInfo.IsAvarable)
            {
                // Each filter returns 0: extension not available, aimed at the other slot, or
                // limited to a tribe other than the base card's. Tribe.ALL matches any card.
                return 0.0f;
            }

            // 拡張対象のスキル種別じゃない
            if(extendInfo.Target != target)
            {
                return 0.0f;
            }

            // 拡張は特定種族対象
            if(extendInfo.Tribe != Tribe.ALL &&
                extendInfo.Tribe != powerUpCard.Tribe)
            {
                return 0.0f;
            }

            // This positive value is what ValidateSkillFairy and ValidateComboSkillFairy compare
            // against zero.
            return extendInfo.Value;
        }
    }
}
