/*
 * Computes previews of a card power-up before it is sent, using rate tables from the server and
 * the cards passed in. The constructor stores the target card id and runs Parse, which fills the
 * multipliers (each defaulting to 1.0), the EXP table and the skill rate lists; all properties are
 * set only there. CalculateObtainEXPAfter is the core EXP step: the level, next-level EXP, gauge
 * and capped-EXP methods each call it and add the base card's current EXP. Gold cost, skill
 * success rates and HP/attack plus totals are computed separately from the card levels, the
 * materials' skills and the base card's caps.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// 錬成確認モデル
    /// >powerup/check
    /// >powerup/campaign/confirm
    /// </summary>
    public class ImmutablePowerUpCheckModel : AppModel
    {
        public ImmutablePowerUpCheckModel(string cardId, JSONNode node)
        {
            TargetCardId = cardId;
            Parse(node);
        }

        /// <summary>レベル上げ対象のカード</summary>
        public string TargetCardId { get; private set; }

        /// <summary>EXPテーブル</summary>
        public List<long> EXPTable { get; private set; }

        /// <summary>
        /// Reads the last EXP table entry as the highest EXP a card can hold; when exp_table was
        /// absent the table is empty and this indexer throws.
        /// </summary>
        public long MaxEXP
        {
            get { return EXPTable[EXPTable.Count - 1]; }
        }

        /// <summary>素材EXP乗数</summary>
        public double EXPMultiplyRate { get; private set; }

        /// <summary>イベントEXP乗数</summary>
        public double EventEXPRate { get; private set; }

        /// <summary>最大レベル素材のEXP乗数</summary>
        public double EXPMaxLevelRate { get; private set; }

        /// <summary>属性一致時EXP乗数</summary>
        public double EXPElementBonusRate { get; private set; }

        /// <summary>イベントゴールド乗数</summary>
        public double EventGoldRate { get; private set; }

        /// <summary>スキル1レベルアップベース値</summary>
        public List<double> PrimarySkillLevelUpBaseRate { get; private set; }

        /// <summary>スキル1レベルアップ加算値</summary>
        public List<double> PrimarySkillLevelUpAddRate { get; private set; }

        /// <summary>スキル2レベルアップベース値</summary>
        public List<double> SecondarySkillLevelUpBaseRate { get; private set; }

        /// <summary>スキル2レベルアップ加算値</summary>
        public List<double> SecondarySkillLevelUpAddRate { get; private set; }

        /// <summary>
        /// 強化を行う際に必要なゴールドを計算する
        /// </summary>
        /// <param name="card">ベースカード</param>
        /// <param name="numOfMaterials">素材の枚数</param>
        /// <returns></returns>
        public long CalculateNeedGold(ImmutableCardModel card, int numOfMaterials)
        {
            var cardLv = card.Level;
            var cost = card.CoefficientNeedPowerUpGold;
            // Example: level 5, one material, coefficient 1.25, EventGoldRate 0.5 gives 100 × 5 ×
            // 1 × 1.25 × 0.5 = 312.5, which AwayFromZero rounds to 313 (ToEven would give 312).
            var gold = 100.0 * cardLv * numOfMaterials * cost * EventGoldRate;
            return (long)System.Math.Round(gold, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 資材を合成した場合の次のレベルアップに必要なEXPを計算する
        /// </summary>
        /// <param name="card"></param>
        /// <param name="materials"></param>
        /// <returns></returns>
        public long CalculateNextLevelEXPAfter(ImmutableCardModel card, List<ImmutableCardModel> materials)
        {
            // 合成後のレベルを算出
            var levelAfter = CalculateAtainLevelAfter(card, materials);

            // EXPテーブルから次のレベルアップに必要なEXPを算出
            // MAXレベルの場合は 0 とする
            var exp = 0L;
            // CalculateAtainLevelAfter returns how many table entries the EXP has reached, so
            // EXPTable[level] is the next threshold; a level equal to Count means every entry is
            // reached, no threshold is left and exp stays 0.
            if (levelAfter >= EXPTable.Count)
            {
                Debug.LogWarning("Level atained max level in this power up.\n");
            }
            else
            {
                // Example: table [0, 100, 300], card EXP 50, materials worth 100 give level 2,
                // threshold EXPTable[2] = 300 and a result of 300 − 150 = 150; at max level exp is
                // 0, so the Max clamp returns 0.
                exp = EXPTable[levelAfter];
            }

            // 合成後のEXPを算出
            var expAfter = CalculateObtainEXPAfter(card, materials) + card.EXP;

            // テーブルのEXPから現経験値を差し引くことで必要なEXPを算出
            return Math.Max(0L, exp - expAfter);
        }

        /// <summary>
        /// 資材を合成して到達するレベルを計算する
        /// </summary>
        /// <param name="card"></param>
        /// <param name="materials"></param>
        /// <returns></returns>
        public int CalculateAtainLevelAfter(ImmutableCardModel card, List<ImmutableCardModel> materials)
        {
            // 計算上の合成後EXPを算出
            var exp = card.EXP + CalculateObtainEXPAfter(card, materials);

            // Counts the entries that are at or below the EXP, and stops at the first one above
            // it. A threshold equal to the EXP counts as reached.
            var levelAfter = 0;
            foreach (var tableExp in EXPTable)
            {
                if (tableExp > exp)
                {
                    break;
                }

                // Example: table [0, 100, 300, 600] and EXP 300 match the entries 0, 100 and 300
                // and stop at 600, so the level is 3. An empty table always gives 0.
                ++levelAfter;
            }

            // 計算結果がベースカードの現レベルよりも小さい場合はエラーを出力する
            if (levelAfter < card.Level)
            {
                // This only logs. The computed level is still returned even when it is below the
                // card's current level.
                Debug.LogError("Level is invalid.\n");
            }

            return levelAfter;
        }

        /// <summary>
        /// 資材を合成した場合の経験値ゲージの割合を計算する
        /// </summary>
        /// <param name="card"></param>
        /// <param name="materials"></param>
        /// <returns></returns>
        public float CalculateEXPProgressAfter(ImmutableCardModel card, List<ImmutableCardModel> materials)
        {
            // 獲得経験値を算出
            long obtainExp = CalculateObtainEXPAfter(card, materials);
            // With no gained EXP the card's own gauge is returned unchanged. This covers empty
            // materials and sums that round to 0.
            if (obtainExp <= 0)
            {
                return card.EXPProgress;
            }

            // 現レベルMAXのEXPを獲得するために必要なEXPを算出
            var amount1 = (float)(card.EXP + card.NextLevelEXP - card.CurrentLevelEXP);
            // amount1 = card.EXP + NextLevelEXP − CurrentLevelEXP is the divisor of the gauge;
            // zero or less is treated as max level, which also keeps the division below from
            // dividing by zero.
            if (amount1 <= 0)
            {
                // MAXレベルの場合はベースカードの経験値ゲージをそのまま返す
                Debug.LogWarning("Amount_1 is zero.This card is max level.\n");
                return card.EXPProgress;
            }

            // 合成後の現レベルの最低EXPを0とした時の獲得したEXPを算出
            var amount2 = (float)(card.EXP + obtainExp - card.CurrentLevelEXP);
            // Clamped so the gauge never falls below 0. Example: EXP 150, CurrentLevelEXP 100,
            // NextLevelEXP 150 give amount1 200; a gain of 60 gives amount2 110, so 55 is returned
            // on a 0–100 scale, and any gain past amount1 pins it at 100.
            amount2 = Math.Max(0.0f, amount2);

            // 割合を算出して返す
            return Math.Min(100, amount2 / amount1 * 100);
        }

        /// <summary>
        /// 資材を合成した場合の経験値を取得する
        /// </summary>
        /// <param name="card"></param>
        /// <param name="materials"></param>
        /// <returns></returns>
        public long CalculateObtainEXPAfter(ImmutableCardModel card, List<ImmutableCardModel> materials)
        {
            // Sums the EXP of the materials as a double. EventEXPRate is applied once to the
            // total, and rounding happens there rather than per material, so an empty list gives
            // 0.
            var exp = 0.0;
            // For each material, a positive SpecialEXP replaces the normal formula, and only the
            // same-tribe bonus is applied to it.
            foreach (var material in materials)
            {
                // 属性の一致の確認
                var sameTribe = material.Tribe == card.Tribe;

                // 素材カードの合成経験値を取得
                if (material.SpecialEXP > 0)
                {
                    // 経験値制限キャンペーンの対象カードの場合は別途経験値を付与する
                    exp += material.SpecialEXP * (sameTribe ? EXPElementBonusRate : 1.0);
                }
                else
                {
                    // Example: BaseEXP 100, EXP 200, EXPMultiplyRate 0.5, a max-level material at
                    // rate 1.5 and the same tribe at 1.25 give (100 + 100) × 1.5 × 1.25 = 375.
                    exp += (material.BaseEXP + material.EXP * EXPMultiplyRate)
                            * (material.IsMaxLevel ? EXPMaxLevelRate : 1.0)
                            * (sameTribe ? EXPElementBonusRate : 1.0);
                }

            }

            // 臨時の経験値乗数を適用する
            return (long)System.Math.Round(exp * EventEXPRate, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 資材を合成した場合に理論上最大まで獲得することのできる経験値を取得する(余ったEXPは考慮しない)
        /// </summary>
        /// <param name="card"></param>
        /// <param name="materials"></param>
        /// <returns></returns>
        public long CalculateActualObtainEXPAfter(ImmutableCardModel card, List<ImmutableCardModel> materials)
        {
            // 獲得経験値を算出
            var exp = CalculateObtainEXPAfter(card, materials);

            // ベースカードの最大経験値以下にする
            var expAfter = exp + card.EXP;
            // Caps the gain so that card EXP plus gain never exceeds MaxEXP. Example: MaxEXP 1000,
            // card EXP 900 and a computed gain of 250 return 100, while a gain of 50 is returned
            // unchanged.
            if (expAfter > MaxEXP)
            {
                return MaxEXP - card.EXP;
            }

            return exp;
        }

        /// <summary>
        /// 資材の中にA以下のカードが含まれているか確認する
        /// </summary>
        /// <param name="materials"></param>
        /// <returns></returns>
        public bool ContainARankNormalCards(List<ImmutableCardModel> materials)
        {
            foreach (var material in materials)
            {
                // A material counts when its RarityType is greater than or equal to A_RANK in the
                // enum order and its card type differs from StaticData's reinforce type. The first
                // such material returns true.
                if (material.RarityType >= RarityType.A_RANK
                        && material.CardType != StaticData.Instance.ReinforceCardType)
                {
                    return true;
                }
            }

            // Reached for an empty list, or when no material meets both conditions.
            return false;
        }

        /// <summary>
        /// スキル1の成功率を算出する
        /// 算出できずスキルがない場合は-1を返す
        /// </summary>
        /// <param name="baseCard"></param>
        /// <param name="materials"></param>
        /// <returns></returns>
        public double CalculatePrimarySkillLevelUpRate(ImmutableCardModel baseCard, List<ImmutableCardModel> materials)
        {
            // スキルが空値ならレベルアップできない
            if (baseCard.Skill_Primary == NullSkillDef.Instance ||
                    baseCard.Skill_Primary == null)
            {
                // −1 means there is no skill or it is already at max level, which differs from 0,
                // meaning no material raises it.
                return -1;
            }

            // MAXレベルのスキル1はレベルアップできない
            if (baseCard.Skill_Primary.IsMaxLevel)
            {
                return -1;
            }

            // 同じカードか確認
            double rate = 0.0;
            // A material with the same primary skill id adds the add-rate entry at its skill level
            // − 1, so level 1 reads index 0. Every material, matching or not, also adds the skill
            // fairy helper's rate.
            foreach (var material in materials)
            {
                // 同じカードなら加算
                if (material.SkillID_Primary == baseCard.SkillID_Primary)
                {
                    rate += PrimarySkillLevelUpAddRate[material.SkillLevel_Primary - 1];
                }

                // スキル進化フェアリーが混じっているならば加算
                rate += Helpers.PowerUpValidator.GetSkillFairyLevelUpRate(baseCard, material);
            }

            // 加算値が0であれば確率は0とする
            if (rate == 0.0)
            {
                // The base rate is added only when some material contributed. This keeps a
                // base-only rate from appearing when nothing raises the skill.
                return 0.0;
            }

            // ベースレートを加算して返す
            rate += PrimarySkillLevelUpBaseRate[baseCard.SkillLevel_Primary];
            return rate;
        }

        /// <summary>
        /// スキル2の成功率を算出する
        /// 算出できずスキルがない場合は-1を返す
        /// </summary>
        /// <param name="baseCard"></param>
        /// <param name="materials"></param>
        /// <returns></returns>
        public double CalculateSecondarySkillLevelUpRate(ImmutableCardModel baseCard, List<ImmutableCardModel> materials)
        {
            // スキルが空値ならレベルアップできない
            if (baseCard.Skill_Secondary == NullSkillDef.Instance ||
                    baseCard.Skill_Secondary == null)
            {
                // Follows the same steps as the primary calculation, but uses the secondary skill,
                // the secondary rate lists and the combo skill fairy helper.
                return -1;
            }

            // MAXレベルならレベルアップできない
            if (baseCard.Skill_Secondary.IsMaxLevel)
            {
                return -1;
            }

            // 同じカードか確認
            double rate = 0.0;
            foreach (var material in materials)
            {
                // 同じカードなら加算
                if (material.SkillID_Secondary == baseCard.SkillID_Secondary)
                {
                    // The add-rate entry is read at the material's secondary skill level − 1,
                    // while the base rate below is read at the base card's level itself.
                    rate += SecondarySkillLevelUpAddRate[material.SkillLevel_Secondary - 1];
                }

                // スキルコンボ進化フェアリーが混じっているならば加算
                rate += Helpers.PowerUpValidator.GetComboSkillFairyLevelUpRate(baseCard, material);
            }

            // 加算値が0であれば確率は0とする
            if (rate == 0.0)
            {
                // A total of 0 returns 0 without the base rate, so a skill that no material raises
                // shows 0, not the base value.
                return 0.0;
            }

            // ベースレートを加算して返す
            rate += SecondarySkillLevelUpBaseRate[baseCard.SkillLevel_Secondary];
            return rate;
        }

    /// <summary>
    /// 剛力＋の合計を取得する
    /// </summary>
    public int CalculateHPPlus(List<ImmutableCardModel> materials)
    {
         // Adds the HP plus of both skills of every material. A skill that is not STATUSUP, or has
         // no HP marker in its id, adds 0, and an empty list gives 0.
         return materials.Sum(card => GetHPPlusBySkill(card.Skill_Primary)) +
                 materials.Sum(card => GetHPPlusBySkill(card.Skill_Secondary));
    }

    /// <summary>
    /// 剛力＋を取得する
    /// </summary>
    /// <param name="material"></param>
    /// <returns></returns>
    public int CalculateHPPlus(ImmutableCardModel material)
    {
        // Wraps the single card in a one-element list, so it goes through the same two-skill
        // summation.
        var materials = new List<ImmutableCardModel>();

        materials.Add(material);

        return CalculateHPPlus(materials);
    }

    /// <summary>
    /// 攻撃＋の合計を取得する
    /// </summary>
    public int CalculateATKPlus(List<ImmutableCardModel> materials)
    {
        return materials.Sum(card => GetAttackPlusBySkill(card.Skill_Primary)) +
                materials.Sum(card => GetAttackPlusBySkill(card.Skill_Secondary));
    }

    /// <summary>
    /// 攻＋を取得する
    /// </summary>
    /// <param name="material"></param>
    /// <returns></returns>
    public int CalculateATKPlus(ImmutableCardModel material)
    {
        var materials = new List<ImmutableCardModel>();

        materials.Add(material);

        return CalculateATKPlus(materials);
    }

    /// <summary>
    /// 剛力＋の増分を取得する
    /// </summary>
    public int CalculateAvailableHPPlus(ImmutableCardModel baseCard, List<ImmutableCardModel> materials)
    {
        var result = CalculateHPPlus(materials);

        // Clamps the total between 0 and the base card's remaining room. Example: MaxHPPlus 99,
        // HPPlus 90 and a materials total of 15 give 9.
        return Mathf.Clamp(result, 0, baseCard.MaxHPPlus - baseCard.HPPlus);
    }

    /// <summary>
    /// 攻撃＋の増分を取得する
    /// </summary>
    public int CalculateAvailableATKPlus(ImmutableCardModel baseCard, List<ImmutableCardModel> materials)
    {
        // Works like the HP version, but uses the attack plus total and the base card's
        // MaxAttackPlus − AttackPlus room.
        var result = CalculateATKPlus(materials);

        return Mathf.Clamp(result, 0, baseCard.MaxAttackPlus - baseCard.AttackPlus);
    }

    /// <summary>
    /// 剛力＋を増やせるかどうか
    /// </summary>
    public bool AddablePlusHP(ImmutableCardModel baseCard, List<ImmutableCardModel> materials)
    {
        // すでにMAX値に到達しているなら、増やさない
        var remain = baseCard.MaxHPPlus - baseCard.HPPlus;
        // A card already at or above its HP plus cap returns false before the materials are
        // checked.
        if (remain <= 0)
        {
            return false;
        }

        // 剛力＋の増分を計算する
        var available = CalculateAvailableHPPlus(baseCard, materials);
        // Returns false when the materials would fill or exceed the remaining room. Example:
        // remain 9 and available 9 give false, while available 4 gives true.
        if (remain - available <= 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 攻撃＋を増やせるかどうか
    /// </summary>
    public bool AddablePlusATK(ImmutableCardModel baseCard, List<ImmutableCardModel> materials)
    {
        // すでにMAX値に到達しているなら、増やさない
        var remain = baseCard.MaxAttackPlus - baseCard.AttackPlus;
        // A card already at or above its attack plus cap returns false before the materials are
        // checked.
        if (remain <= 0)
        {
            return false;
        }

        // 攻撃＋の増分を計算する
        var available = CalculateAvailableATKPlus(baseCard, materials);
        // Returns false when the capped gain reaches the remaining room, and true only when room
        // is left afterward.
        if (remain - available <= 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// スキルにHP＋が含まれているか
    /// </summary>
    public bool HasHPlusSkill(ICard card)
    {
        // Uses the same per-skill lookup as the totals and is true when either skill yields a
        // positive value.
        return GetHPPlusBySkill(card.Skill_Primary) > 0 || GetHPPlusBySkill(card.Skill_Secondary) > 0;
    }

    /// <summary>
    /// スキルにATK＋が含まれているか
    /// </summary>
    public bool HasATKPlusSkill(ICard card)
    {
        // True when either skill yields a positive attack plus value through the attack lookup.
        return GetAttackPlusBySkill(card.Skill_Primary) > 0 || GetAttackPlusBySkill(card.Skill_Secondary) > 0;
    }

    private void Parse(JSONNode node)
    {
        // Each missing multiplier defaults to 1.0, which leaves the products in the EXP and gold
        // formulas unchanged.
        EXPMultiplyRate = ParseJSONValue(node, "exp_multiply_rate", 1.0);
        EventEXPRate = ParseJSONValue(node, "event_exp_rate", 1.0);
        EventGoldRate = ParseJSONValue(node, "event_gold_rate", 1.0);
        EXPMaxLevelRate = ParseJSONValue(node, "exp_max_level_rate", 1.0);
        EXPElementBonusRate = ParseJSONValue(node, "exp_element_bonus_rate", 1.0);
        EXPTable = new List<long>();
        // Entries are read with AsInt and widened to long. Without the key the table stays empty,
        // which MaxEXP and the level lookups depend on.
        if (ValidateJSONValue(node, "exp_table"))
        {
            foreach (JSONNode e in node["exp_table"].AsArray)
            {
                EXPTable.Add(e.AsInt);
            }
        }

        // All four lists are created before the key checks, so they are empty rather than null
        // when the server omits them.
        PrimarySkillLevelUpBaseRate = new List<double>();
        PrimarySkillLevelUpAddRate = new List<double>();
        SecondarySkillLevelUpBaseRate = new List<double>();
        SecondarySkillLevelUpAddRate = new List<double>();
        // The add-rate array is read inside the base-rate key's check, so both lists stay empty
        // when the base key is absent.
        if (ValidateJSONValue(node, "skill1_level_up_base_rate"))
        {
            foreach (JSONNode e in node["skill1_level_up_base_rate"].AsArray)
            {
                PrimarySkillLevelUpBaseRate.Add(e.AsDouble);
            }

            foreach (JSONNode e in node["skill1_level_up_add_rate"].AsArray)
            {
                PrimarySkillLevelUpAddRate.Add(e.AsDouble);
            }
        }

        if (ValidateJSONValue(node, "skill2_level_up_base_rate"))
        {
            foreach (JSONNode e in node["skill2_level_up_base_rate"].AsArray)
            {
                SecondarySkillLevelUpBaseRate.Add(e.AsDouble);
            }

            foreach (JSONNode e in node["skill2_level_up_add_rate"].AsArray)
            {
                SecondarySkillLevelUpAddRate.Add(e.AsDouble);
            }
        }
    }

    /// <summary>
    /// For STATUSUP skills whose id contains either HP id marker, returns the int parameter under
    /// the "absl" key, defaulting to 0. HAUP_ ids count toward both HP and attack.
    /// </summary>
    private int GetHPPlusBySkill(ISkillDef skill)
    {
        if (skill.Type == SkillType.STATUSUP)
        {
            if (skill.Id.Contains("HUP_") || skill.Id.Contains("HAUP_"))
            {
                return SkillParamParser.Parse<int>("absl", skill.Param, 0);
            }
        }

        return 0;
    }

    /// <summary>
    /// Works like the HP lookup, but matches the AUP_ or HAUP_ id markers.
    /// </summary>
    private int GetAttackPlusBySkill(ISkillDef skill)
    {
        if (skill.Type == SkillType.STATUSUP)
        {
            if (skill.Id.Contains("AUP_") || skill.Id.Contains("HAUP_"))
            {
                return SkillParamParser.Parse<int>("absl", skill.Param, 0);
            }
        }

        return 0;
    }
  }
}
