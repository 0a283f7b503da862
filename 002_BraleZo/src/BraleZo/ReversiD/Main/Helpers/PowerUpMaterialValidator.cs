/*
 * Per-material final check for the power-up screen: decides whether one more card may join the
 * material list and, when adding it would be pointless, which reasons to show. Each public entry
 * point first calls Update, which caches the inputs and derives level, skill-rate and plus-value
 * flags through the check model. The individual Validate methods and GetDisableUselessReasons then
 * read only those cached fields, so calling them without a fresh Update uses the previous inputs.
 * Validate runs the checks in a fixed order and returns the first failure.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// 最終チェックを行うクラス
    /// 
    /// Validatorを集約しているため、小分けにしている
    /// </summary>
    public class PowerUpMaterialValidator
    {
        /// <summary>
        /// 不要パワーアップ時の無効理由
        /// 
        /// ※ここでは全てのカードで処理
        /// </summary>
        public enum DisableUselessReason
        {
            LV_MAX,
            SKILL_LV_MAX,
            SKILL_RATE_MAX,
            COMBO_SKILL_LV_MAX,
            COMBO_SKILL_RATE_MAX,
            PLUS_HP_MAX,
            PLUS_ATK_MAX,
        }

        /// <summary>
        /// Message line for each useless reason. GetDisableUselessMessage logs an error, rather
        /// than throwing, for any reason missing from this table.
        /// </summary>
        private static readonly Dictionary<DisableUselessReason, string> USELESS_REASON_MESSAGE_TABLE = new Dictionary<DisableUselessReason, string>()
        {
            {DisableUselessReason.LV_MAX,               "レベルがMAXです。"},
            {DisableUselessReason.SKILL_LV_MAX,         "スキルレベルがMAXです。"},
            {DisableUselessReason.SKILL_RATE_MAX,       "スキルレベルアップ確率が既に100%です。"},
            {DisableUselessReason.COMBO_SKILL_LV_MAX,   "コンボスキルレベルがMAXです。"},
            {DisableUselessReason.COMBO_SKILL_RATE_MAX, "コンボスキルレベルアップ確率が既に100%です。"},
            {DisableUselessReason.PLUS_HP_MAX,          "HPプラス値がMAXです。"},
            {DisableUselessReason.PLUS_ATK_MAX,         "ATKプラス値がMAXです。"},
        };

        /// <summary>
        /// Inputs from the last Update call. The Validate methods take no parameters and read these
        /// instead.
        /// </summary>
        private DeckValidator mDeckValidator;
        private ImmutablePowerUpCheckModel mCheck;
        private ImmutableCardModel mPowerUpCard;
        private List<ImmutableCardModel> mMaterials;
        private ImmutableCardModel mNewMaterial;

        /// <summary>
        /// Skill level-up rates after applying the current materials. A value of 1.0 or more is
        /// treated as full.
        /// </summary>
        private double mCurrentSkillLevelUpRate;
        private double mCurrentComboSkillLevelUpRate;
        /// <summary>
        /// True when the card is already at max level, or when the level reached with the current
        /// materials meets MaxLevel.
        /// </summary>
        private bool mWillIsMaxLevel;
        private bool mAddableHPPlus;
        private bool mAddableATKPlus;

        /// <summary>
        /// Whether the new material feeds the primary or combo skill, either by having the same
        /// skill id or by being a matching skill fairy.
        /// </summary>
        private bool mIsSkillLevelUpMaterial;
        private bool mIsComboSkillLevelUpMaterial;

        public PowerUpMaterialValidator()
        {
        }

        /// <summary>
        /// The first failing check decides the returned reason. For example, a protected card that
        /// is also in a deck reports PROTECTED, because ValidateProtect runs before ValidateDeck. A
        /// failing ValidateMax is reported as MAX_LEVEL.
        /// </summary>
        public CardDisableReason Validate(
            DeckValidator deckValidtor,
            ImmutablePowerUpCheckModel check,
            ImmutableCardModel powerUpCard,
            List<ImmutableCardModel> materials,
            ImmutableCardModel newMaterial)
        {
            // Must run before the checks, since every check reads only the cached fields.
            Update(deckValidtor, check, powerUpCard, materials, newMaterial);

            if (!ValidatePowerUpTarget())
            {
                return CardDisableReason.POWERUP_TARGET;
            }

            if (!ValidateMax())
            {
                return CardDisableReason.MAX_LEVEL;
            }

            if (!ValidateProtect())
            {
                return CardDisableReason.PROTECTED;
            }

            if (!ValidateDeck())
            {
                return CardDisableReason.DECK;
            }

            if (!ValidateLeader())
            {
                return CardDisableReason.LEADER;
            }

            if (!ValidateFavorite())
            {
                return CardDisableReason.FAVORITE;
            }

            if (!ValidateMaxSelected())
            {
                return CardDisableReason.MAX_SELECTED;
            }

            if (!ValidateGold())
            {
                return CardDisableReason.SHORT_GOLD;
            }

            if (!ValidateUseless())
            {
                return CardDisableReason.USELESS;
            }

            return CardDisableReason.OK;
        }

        /// <summary>
        /// Rebuilds the cached state like Validate does, then joins one line per useless reason in
        /// the order GetDisableUselessReasons adds them. Returns an empty string when the material
        /// is useful.
        /// </summary>
        public string GetDisableUselessMessage(
            DeckValidator deckValidtor,
            ImmutablePowerUpCheckModel check,
            ImmutableCardModel powerUpCard,
            List<ImmutableCardModel> materials,
            ImmutableCardModel newMaterial)
        {
            Update(deckValidtor, check, powerUpCard, materials, newMaterial);

            string message = string.Empty;
            var reasons = GetDisableUselessReasons();

            foreach (var reason in reasons)
            {
                if (USELESS_REASON_MESSAGE_TABLE.ContainsKey(reason))
                {
                    message += USELESS_REASON_MESSAGE_TABLE[reason] + "\n";
                }
                else
                {
                    Debug.LogError("Invalid reason = " + reason);
                }
            }

            return message;
        }

        /// <summary>
        /// The level, rate and plus flags are computed from the current materials without
        /// newMaterial. Only the two skill-slot flags look at newMaterial.
        /// </summary>
        private void Update(
            DeckValidator deckValidtor,
            ImmutablePowerUpCheckModel check,
            ImmutableCardModel powerUpCard,
            List<ImmutableCardModel> materials,
            ImmutableCardModel newMaterial)
        {
            mDeckValidator = deckValidtor;
            mCheck = check;
            mPowerUpCard = powerUpCard;
            mMaterials = materials;
            mNewMaterial = newMaterial;

            // Example: a card at level 40 of MaxLevel 50 whose materials would bring it to level
            // 50 gets mWillIsMaxLevel true, even though IsMaxLevel is false.
            int atainLevel_after = check.CalculateAtainLevelAfter(powerUpCard, materials);
            mWillIsMaxLevel = powerUpCard.IsMaxLevel || atainLevel_after >= powerUpCard.MaxLevel;

            mCurrentSkillLevelUpRate = check.CalculatePrimarySkillLevelUpRate(powerUpCard, materials);
            mCurrentComboSkillLevelUpRate = check.CalculateSecondarySkillLevelUpRate(powerUpCard, materials);

            // 1回以上選択する意味のあるスロットを計算する
            // ※ 最後がPLUSだとしても、スキル進化のため
            mIsSkillLevelUpMaterial = PowerUpValidator.IsValidSkillLevelUpMaterial(powerUpCard, newMaterial);
            mIsComboSkillLevelUpMaterial = PowerUpValidator.IsValidComboSkillLevelUpMaterial(powerUpCard, newMaterial);

            mAddableHPPlus = check.AddablePlusHP(powerUpCard, materials);
            mAddableATKPlus = check.AddablePlusATK(powerUpCard, materials);
        }

        /// <summary>
        /// Fails once the materials already hold MAX_MATERIAL_CARDS (8) cards, so a ninth cannot be
        /// added.
        /// </summary>
        public bool ValidateMaxSelected()
        {
            // 選択数が最大を超えている時は選択不可
            if (PowerUpValidator.IsMaxSelected(mMaterials))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares unique ids, so any object representing the same card as the power-up target is
        /// rejected.
        /// </summary>
        public bool ValidatePowerUpTarget()
        {
            // パワーアップと同じカードを無効に
            // ※ UQIDが同じなら、EXISTでも選択不可
            if (mPowerUpCard.UqId == mNewMaterial.UqId)
            {
                return false;
            }

            return true;
        }

        public bool ValidateProtect()
        {
            // 未確認パフォの時
            if (mNewMaterial.IsProtect)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tests deck formability with the candidate added to a copy of the materials, so
        /// mMaterials itself is left unchanged.
        /// </summary>
        public bool ValidateDeck()
        {
            // 素材込みでチェック
            List<ImmutableCardModel> temp = new List<ImmutableCardModel>(mMaterials);
            temp.Add(mNewMaterial);

            if (!mDeckValidator.IsCreatableNormalDeck(temp))
            {
                return false;
            }

            return true;
        }

        public bool ValidateLeader()
        {
            // Rejects the material whenever the deck validator reports it as a leader card in use.
            if (mDeckValidator.IsUsingLeaderCard(mNewMaterial))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool ValidateFavorite()
        {
            // Rejects any card found in the current user's favorite list.
            if (UserManager.Instance.User.Favorite.IsExist(mNewMaterial))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool ValidateGold()
        {
            // 足りない場合は選択不可
            if (PowerUpValidator.IsShortGold(mCheck, mPowerUpCard, mMaterials))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 選択することでカードのレベル、特殊スキルが成長するかチェック。
        /// 
        /// 成長するならtrue
        /// </summary>
        public bool ValidateMax()
        {
            // レベルが最大にならなければ
            if (!mWillIsMaxLevel)
            {
                // Any remaining level growth makes the material worthwhile, so the later checks
                // are skipped.
                return true;
            }

            // スキルのLVが満タンじゃなければ
            if (!PowerUpValidator.IsMaxLevelSkill(mPowerUpCard.Skill_Primary) && mCurrentSkillLevelUpRate < 1.0f)
            {
                return true;
            }

            // コンボスキルのLVが満タンじゃなければ
            if (!PowerUpValidator.IsMaxLevelSkill(mPowerUpCard.Skill_Secondary) && mCurrentComboSkillLevelUpRate < 1.0f)
            {
                return true;
            }

            // HPPLUSが加算できれば
            if (mAddableHPPlus)
            {
                return true;
            }

            // ATKPLUSが加算できれば
            if (mAddableATKPlus)
            {
                return true;
            }

            // Reached only when the level will be max, each skill is either maxed or at a full
            // rate, and neither plus value can be added.
            return false;
        }

        public bool ValidateUseless()
        {
            // 何かしらの理由があるなら不要
            var reasons = GetDisableUselessReasons();
            // The material is useful only when no useless reason applies.
            return (reasons.Count == 0);
        }

        public List<DisableUselessReason> GetDisableUselessReasons()
        {
            // Every reason requires that the level will be max. Each one names the growth path
            // that is exhausted while the other paths this material could feed are also
            // unavailable.
            var reasons = new List<DisableUselessReason>();
            bool primaryIsMax = PowerUpValidator.IsMaxLevelSkill(mPowerUpCard.Skill_Primary);
            bool secondaryIsMax = PowerUpValidator.IsMaxLevelSkill(mPowerUpCard.Skill_Secondary);
            // A skill slot is useless when this material matches the skill but its rate is already
            // 1.0 or more, or the skill is maxed.
            bool skillLevelUpIsUseless = mIsSkillLevelUpMaterial && (mCurrentSkillLevelUpRate >= 1.0f || primaryIsMax);
            bool comboSkillLevelUpIsUseless = mIsComboSkillLevelUpMaterial && (mCurrentComboSkillLevelUpRate >= 1.0f || secondaryIsMax);

            bool hasHPlusSkill = mCheck.HasHPlusSkill(mNewMaterial);
            bool hasAtkPlusSkill = mCheck.HasATKPlusSkill(mNewMaterial);
            bool isHasPlus = (hasHPlusSkill || hasAtkPlusSkill);

            // True when the material gives that skill nothing, either because it does not match
            // the skill or because it matches a full one.
            bool isSkillNotSlot = !mIsSkillLevelUpMaterial || skillLevelUpIsUseless;
            bool isComboNotSlot = !mIsComboSkillLevelUpMaterial || comboSkillLevelUpIsUseless;

            // どんなカードを選んでもLvが上がらないなら↓の理由扱い
            if (mWillIsMaxLevel && !isHasPlus)
            {
                // LV_MAX requires that the level will be max, that the material has no plus skill,
                // and that neither skill slot helps.
                if (isSkillNotSlot)
                {
                    if (isComboNotSlot)
                    {
                        reasons.Add(DisableUselessReason.LV_MAX);
                    }
                }
            }

            // Lvは上がるが、スキルLvアップスロットで、スキルLvといずれかの確率が満タンなら↓の理由扱い
            // 先に満タンのスキルを行うべき(チュートリアル回避)
            if (primaryIsMax && mIsSkillLevelUpMaterial)
            {
                // When the primary skill is maxed and this material feeds it,
                // skillLevelUpIsUseless is true and so is isSkillNotSlot. LV_MAX is then added as
                // well, and SKILL_RATE_MAX also appears if the rate is full too.
                if (mWillIsMaxLevel && !isHasPlus)
                {
                    if (isComboNotSlot)
                    {
                        reasons.Add(DisableUselessReason.SKILL_LV_MAX);
                    }
                }
            }

            // Lvは上がるが、スキルLvアップスロットで、スキルLvアップ確率が満タンなら↓の理由扱い
            // 先に満タンのスキルを行うべき(チュートリアル回避)
            if (mCurrentSkillLevelUpRate >= 1.0f && mIsSkillLevelUpMaterial)
            {
                if (mWillIsMaxLevel && !isHasPlus)
                {
                    if (isComboNotSlot)
                    {
                        reasons.Add(DisableUselessReason.SKILL_RATE_MAX);
                    }
                }
            }

            // Lvは上がるが、コンボスキルLvアップスロットで、コンボスキルLvいずれかの確率が満タンなら↓の理由扱い
            // 先に満タンのスキルを行うべき(チュートリアル回避)
            if (secondaryIsMax && mIsComboSkillLevelUpMaterial)
            {
                if (mWillIsMaxLevel && !isHasPlus)
                {
                    if (isSkillNotSlot)
                    {
                        reasons.Add(DisableUselessReason.COMBO_SKILL_LV_MAX);
                    }
                }
            }

            // Lvは上がるが、コンボスキルLvアップスロットで、コンボスキルLvアップ確率が満タンなら↓の理由扱い
            // 先に満タンのスキルを行うべき(チュートリアル回避)
            if (mCurrentComboSkillLevelUpRate >= 1.0f && mIsComboSkillLevelUpMaterial)
            {
                if (mWillIsMaxLevel && !isHasPlus)
                {
                    if (isSkillNotSlot)
                    {
                        reasons.Add(DisableUselessReason.COMBO_SKILL_RATE_MAX);
                    }
                }
            }

            // Lvは上がるが、HP＋で、HPプラス値が満タンなら↓の理由扱い
            if (!mAddableHPPlus)
            {
                // PLUS_HP_MAX applies when the material carries HP plus but HP cannot be added,
                // and it either has no ATK plus or ATK cannot be added either. Unlike the skill
                // reasons, it does not require the material to lack plus skills.
                if (hasHPlusSkill &&
                    (!hasAtkPlusSkill ||
                    (hasAtkPlusSkill && !mAddableATKPlus)))
                {
                    if (mWillIsMaxLevel)
                    {
                        if (isSkillNotSlot)
                        {
                            if (isComboNotSlot)
                            {
                                reasons.Add(DisableUselessReason.PLUS_HP_MAX);
                            }
                        }
                    }
                }
            }

            // Lvは上がるが、ATK＋で、ATKプラスが満タンなら↓の理由扱い
            if (!mAddableATKPlus)
            {
                // This mirrors the HP case. A material with both plus skills, where neither value
                // can be added, gets both PLUS_HP_MAX and PLUS_ATK_MAX.
                if (hasAtkPlusSkill &&
                    (!hasHPlusSkill ||
                    (hasHPlusSkill && !mAddableHPPlus)))
                {
                    if (mWillIsMaxLevel)
                    {
                        if (isSkillNotSlot)
                        {
                            if (isComboNotSlot)
                            {
                                reasons.Add(DisableUselessReason.PLUS_ATK_MAX);
                            }
                        }
                    }
                }
            }

            // An empty list means the material is useful. ValidateUseless and the message builder
            // both rely on that.
            return reasons;
        }
    }
}
