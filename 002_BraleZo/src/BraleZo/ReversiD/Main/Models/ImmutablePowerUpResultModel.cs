/*
 * Reads a power-up result response into before/after pairs for the base card's EXP, level, gauge,
 * gold, HP, attack, plus values, skill levels, skill effect values and card counts, together with
 * the resulting card. The constructor runs Parse once, and every property is set only there. The
 * level-up flags compare a pair's After with its Before, so they rely on Parse having filled those
 * pairs. Scalar values fall back to the defaults passed to the parse helpers when their keys are
 * missing.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// 錬成結果モデル
    /// </summary>
    public class ImmutablePowerUpResultModel : AppModel
    {
        public ImmutablePowerUpResultModel(JSONNode node)
        {
            Parse(node);
        }

        /// <summary>
        /// ベースカードのuqId
        /// </summary>
        public string BaseUqId { get; private set; }

        /// <summary>
        /// 強化の成功度合い
        /// </summary>
        public PowerUpDegree SuccessDegree { get; private set; }

        /// <summary>
        /// 成功係数
        /// </summary>
        public float Coefficient { get; private set; }

        /// <summary>
        /// レベルアップに必要なEXP
        /// </summary>
        public long NextLevelEXP { get; private set; }

        /// <summary>
        /// 現在のレベルに必要な経験値
        /// </summary>
        public long CurrentLevelEXP { get; private set; }

        /// <summary>
        /// 強化前後の経験値
        /// </summary>
        public ImmutableBeforeAfterModel<long> EXP { get; private set; }

        /// <summary>
        /// 強化前後のレベル
        /// </summary>
        public ImmutableBeforeAfterModel<int> Level { get; private set; }

        /// <summary>
        /// 強化前後の経験値ゲージ
        /// </summary>
        public ImmutableBeforeAfterModel<float> EXPProgress { get; private set; }

        /// <summary>
        /// 強化前後のスキル1のレベル
        /// </summary>
        public ImmutableBeforeAfterModel<int> PrimarySkillLevel { get; private set; }

        /// <summary>
        /// 強化前後のスキル2のレベル
        /// </summary>
        public ImmutableBeforeAfterModel<int> SecondarySkillLevel { get; private set; }

        /// <summary>
        /// 強化前後のスキル1の効果量
        /// </summary>
        public ImmutableBeforeAfterModel<JSONNode> PrimarySkillEffectValue { get; private set; }

        /// <summary>
        /// 強化前後のスキル2の効果量
        /// </summary>
        public ImmutableBeforeAfterModel<JSONNode> SecondarySkillEffectValue { get; private set; }

        /// <summary>
        /// 強化前後のゴールド
        /// </summary>
        public ImmutableBeforeAfterModel<long> Gold { get; private set; }

        /// <summary>
        /// 強化前後のHP
        /// </summary>
        public ImmutableBeforeAfterModel<int> HP { get; private set; }

        /// <summary>
        /// 強化前後の剛力＋
        /// </summary>
        public ImmutableBeforeAfterModel<int> HPPlus { get; private set; }

        /// <summary>
        /// 強化前後の攻撃力
        /// </summary>
        public ImmutableBeforeAfterModel<int> ATK { get; private set; }

        /// <summary>
        /// 強化前後の攻撃＋
        /// </summary>
        public ImmutableBeforeAfterModel<int> ATKPlus { get; private set; }

        /// <summary>
        /// 強化前後の通常カード数
        /// </summary>
        public ImmutableBeforeAfterModel<int> CurrentNormalCard { get; private set; }

        /// <summary>
        /// 強化前後の進化素材数
        /// </summary>
        public ImmutableBeforeAfterModel<int> CurrentReinforceCard { get; private set; }

        /// <summary>
        /// レベルアップしたかどうか
        /// </summary>
        public bool IsCardLevelUp
        {
            // True only on a strict increase; equal before and after values give false.
            get { return Level.After > Level.Before; }
        }

        /// <summary>
        /// スキル1がレベルアップしたかどうか
        /// </summary>
        public bool IsPrimarySkillLevelUp
        {
            // True only when the primary skill level rose. An unchanged level gives false, even if
            // the effect value pair differs.
            get { return PrimarySkillLevel.After > PrimarySkillLevel.Before; }
        }

        /// <summary>
        /// スキル2がレベルアップしたかどうか
        /// </summary>
        public bool IsSecondarySkillLevelUp
        {
            // True only when the secondary skill level rose.
            get { return SecondarySkillLevel.After > SecondarySkillLevel.Before; }
        }

        /// <summary>
        /// リリアキャンペーンの獲得情報
        /// </summary>
        public ImmutableLiliaRewardModel LiliaReward { get; private set; }

        /// <summary>
        /// 強化後のカード情報
        /// </summary>
        public MutableCardModel CardAfter { get; private set; }

        /// <summary>
        /// Parse
        /// </summary>
        protected void Parse(JSONNode node)
        {
            // A missing base card id becomes an empty string rather than null.
            BaseUqId = ParseJSONValue(node, "base_card_uqid", string.Empty);
            // NORMAL is passed as the fallback success degree.
            SuccessDegree = ParseEnum(node, "success_degree", PowerUpDegree.NORMAL);
            // The success coefficient falls back to 1.0f, and both EXP thresholds fall back to 0.
            Coefficient = ParseJSONValue(node, "success_coefficient", 1.0f);
            NextLevelEXP = ParseJSONValue(node, "next_level_exp", 0L);
            CurrentLevelEXP = ParseJSONValue(node, "curr_level_exp", 0L);
            // Each pair is given the whole node, a key stem and a default, and the stem's spelling
            // must match the response keys.
            EXP = new ImmutableBeforeAfterModel<long>(node, "exp", 0L);
            Level = new ImmutableBeforeAfterModel<int>(node, "level", 0);
            EXPProgress = new ImmutableBeforeAfterModel<float>(node, "exp_progress", 0f);
            Gold = new ImmutableBeforeAfterModel<long>(node, "gold", 0L);
            HP = new ImmutableBeforeAfterModel<int>(node, "hp", 0);
            HPPlus = new ImmutableBeforeAfterModel<int>(node, "hp_plus", 0);
            ATK = new ImmutableBeforeAfterModel<int>(node, "attack", 0);
            ATKPlus = new ImmutableBeforeAfterModel<int>(node, "attack_plus", 0);
            CurrentNormalCard = new ImmutableBeforeAfterModel<int>(node, "curr_normal_card", 0);
            CurrentReinforceCard = new ImmutableBeforeAfterModel<int>(node, "curr_reinforce_card", 0);
            PrimarySkillLevel = new ImmutableBeforeAfterModel<int>(node, "skill1_level", 0);
            SecondarySkillLevel = new ImmutableBeforeAfterModel<int>(node, "skill2_level", 0);
            // Skill effect values are passed as raw JSON nodes from two separate keys instead of a
            // key stem. They keep whatever shape the server sends.
            PrimarySkillEffectValue = new ImmutableBeforeAfterModel<JSONNode>(node["skill1_value_before"], node["skill1_value_after"]);
            SecondarySkillEffectValue = new ImmutableBeforeAfterModel<JSONNode>(node["skill2_value_before"], node["skill2_value_after"]);
            // The campaign reward is built through CreateIfExists from the campaign node and the
            // literal id string.
            LiliaReward = ImmutableLiliaRewardModel.CreateIfExists("lilia_4", node["campaign"]);

            // Parsed last, from card_after, as a mutable card, so callers can update it further.
            CardAfter = new MutableCardModel(node["card_after"]);
        }
    }
}
